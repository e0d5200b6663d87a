/*
 * Moves this object once, in Awake, to the world position of the object named CameraMainUI, so its
 * children keep their local offsets relative to that camera's starting position.
 */
using UnityEngine;

namespace Origin
{
    /// <summary>
    /// World Obj Anchor By UI Obj Root
    /// </summary>
    [AddComponentMenu("O/Utils/World Obj Anchor By UI Obj Root")]
    public class orWorldObjAnchorByUIObj_Root : MonoBehaviour
    {
        private GameObject m_MainUICamera = null;

        void Awake()
        {
            // GameObject.Find matches by name and returns an active object called CameraMainUI.
            m_MainUICamera = GameObject.Find("CameraMainUI");
            if (m_MainUICamera == null)
            {
                Debug.LogError("Error: orWorldObjAnchorByUIObj_Root.can't find [CameraMainUI] obj, name: " + (transform.parent != null ? transform.parent.name + "/" : "") + name);
                return;
            }
            transform.position = m_MainUICamera.transform.position;
        }
    }
}
