/*
 * Pins the object to a fixed viewport point of a camera, recomputing its world x and y in Awake
 * and in every Update while leaving its z unchanged.
 */
using UnityEngine;

namespace Origin
{
    /// <summary>
    /// Obj Anchor In Viewport
    /// </summary>
    [AddComponentMenu("O/Utils/Obj Anchor In ViewPort")]
    public class orObjAnchorInViewport : MonoBehaviour
    {
        public enum CameraType
        {
            MainCamera,
            CustomCamera,
        }
        public CameraType m_UICameraType = default(CameraType);
        public Camera m_CustomCamera = null;
        /// <summary>
        /// Viewport coordinates run from 0 to 1 across the camera view, so the default 0.5, 0.5 is
        /// the centre of the view.
        /// </summary>
        public Vector2 m_ViewportPos = new Vector2(0.5f, 0.5f);

        // Use this for initialization
        void Awake()
        {
            if (m_UICameraType == CameraType.MainCamera)
            {
                // MainCamera mode overwrites any assigned m_CustomCamera with Camera.main.
                m_CustomCamera = Camera.main;
            }
            else
            {
                if (m_CustomCamera == null)
                {
                    Debug.LogError("Error: orObjAnchorInViewport.m_CustomCamera == null, name: " + (transform.parent != null ? transform.parent.name + "/" : "") + name);
                    // The camera stays null here, so Update returns early and the object is never
                    // moved.
                    return;
                }
            }
            // Pos
            Vector3 pos_world = m_CustomCamera.ViewportToWorldPoint(m_ViewportPos);
            pos_world.z = transform.position.z;
            transform.position = pos_world;
        }

        void Update()
        {
            if (m_CustomCamera == null)
            {
                return;
            }
            Vector3 pos_world = m_CustomCamera.ViewportToWorldPoint(m_ViewportPos);
            pos_world.z = transform.position.z;
            transform.position = pos_world;
        }
    }
}
