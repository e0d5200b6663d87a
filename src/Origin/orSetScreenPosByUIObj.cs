/*
 * Keeps a world object lined up with a UI object: a UI camera turns the UI object's position into
 * viewport coordinates, Camera.main turns them back into world space, and the result replaces the
 * object's x, y or both. Awake resolves the UI camera and the UI object, each either by a fixed
 * scene path or from the assigned field, and sets mIsInited only when both are found. _Update runs
 * from both Update and FixedUpdate and also moves an attached Farseer body to the new position.
 */
using UnityEngine;
using FarseerPhysics.Dynamics;

namespace Origin
{
    /// <summary>
    /// Set Screen Pos By UI Obj
    /// </summary>
    [AddComponentMenu("O/Utils/Set Screen Pos By UI Obj")]
    public class orSetScreenPosByUIObj : MonoBehaviour
    {
        public enum Mode
        {
            Once,
            Update,
        }
        /// <summary>
        /// Once stops after the first successful placement; Update repositions on every call.
        /// </summary>
        public Mode m_Mode = default(Mode);

        public enum CameraType
        {
            Default,
            CustomCamera,
        }
        public CameraType m_UICameraType = default(CameraType);
        public Camera m_CustomUICamera = null;

        public enum BindObjType
        {
            Border_Left,
            Border_Right,
            SwitchLevel_Left,
            SwitchLevel_Right,
            CustomObj,
        }
        /// <summary>
        /// Every type except CustomObj replaces m_UIObj in Awake with an object found by path, so
        /// an assigned m_UIObj counts only for CustomObj.
        /// </summary>
        public BindObjType m_BindObjType = BindObjType.CustomObj;
        public GameObject m_UIObj = null;

        public bool m_IsUpdatePos_X = true;
        public bool m_IsUpdatePos_Y = true;

        private bool mIsInited = false;
        private Body mBody = null;

        void Awake()
        {
            // Body
            FSBodyComponent bodyComp = GetComponent<FSBodyComponent>();
            if (bodyComp != null)
            {
                mBody = bodyComp.PhysicsBody;
                // A static body is switched to kinematic before _Update starts writing its
                // Position.
                if (mBody.BodyType == BodyType.Static)
                {
                    mBody.BodyType = BodyType.Kinematic;
                }
            }
            if (m_UICameraType == CameraType.Default)
            {
                GameObject obj = GameObject.Find("(SysCall)BaseModule/(SysCall)MainUI(2D)/CameraMainUI");
                if (obj == null)
                {
                    Debug.LogError("Error: orSetScreenPosByUIObj.can't find[(SysCall)BaseModule/(SysCall)MainUI(2D)/CameraMainUI] , name: " + (transform.parent != null ? transform.parent.name + "/" : "") + name);
                    return;
                }
                // In Default mode any assigned m_CustomUICamera is replaced by the camera found at
                // this path.
                m_CustomUICamera = obj.GetComponent<Camera>();
            }
            if (m_CustomUICamera == null)
            {
                Debug.LogError("Error: orSetScreenPosByUIObj.m_CustomUICamera == null, name: " + (transform.parent != null ? transform.parent.name + "/" : "") + name);
                return;
            }
            switch (m_BindObjType)
            {
                case BindObjType.Border_Left:
                    {
                        m_UIObj = GameObject.Find("WorldObjAnchorByUIObj_Root/LeftBorder");
                    }
                    break;
                case BindObjType.Border_Right:
                    {
                        m_UIObj = GameObject.Find("WorldObjAnchorByUIObj_Root/RightBorder");
                    }
                    break;
                case BindObjType.SwitchLevel_Left:
                    {
                        m_UIObj = GameObject.Find("WorldObjAnchorByUIObj_Root/LeftLevel");
                    }
                    break;
                case BindObjType.SwitchLevel_Right:
                    {
                        m_UIObj = GameObject.Find("WorldObjAnchorByUIObj_Root/RightLevel");
                    }
                    break;
                case BindObjType.CustomObj:
                    {
                        if (m_UIObj == null)
                        {
                            Debug.LogError("Error: orSetScreenPosByUIObj.m_UIObj == null, name: " + (transform.parent != null ? transform.parent.name + "/" : "") + name);
                            return;
                        }
                    }
                    break;
                default:
                    {
                        Debug.LogError("Error: orSetScreenPosByUIObj.m_BindObjType is invalid, name: " + (transform.parent != null ? transform.parent.name + "/" : "") + name);
                        return;
                    }
            }
            // Catches a named anchor path that GameObject.Find did not resolve; mIsInited stays
            // false, so _Update does nothing.
            if (m_UIObj == null)
            {
                Debug.LogError("Error: orSetScreenPosByUIObj.Can't find[WorldObjAnchorByUIObj_Root/xxx] == null, name: " + (transform.parent != null ? transform.parent.name + "/" : "") + name);
                return;
            }
            mIsInited = true;
        }

        void FixedUpdate()
        {
            _Update();
        }
        void Update()
        {
            _Update();
        }

        private bool mIsUpdateOnce = false;
        /// <summary>
        /// Reused for every body update; only X and Y are copied into it from the transform.
        /// </summary>
        private Microsoft.Xna.Framework.FVector2 mBodyUpdatePos = Microsoft.Xna.Framework.FVector2.Zero;
        void _Update()
        {
            if (!mIsInited)
            {
                return;
            }
            if (m_Mode == Mode.Once && mIsUpdateOnce)
            {
                return;
            }
            // WorldToViewportPoint gives x and y from 0 to 1 and z as the distance from the UI
            // camera, and that z is reused as the depth in front of Camera.main. For example, a UI
            // object at the centre of the UI view gives 0.5, 0.5 and lands at the centre of the
            // main view at that depth.
            Vector3 pos_viewport = m_CustomUICamera.WorldToViewportPoint(m_UIObj.transform.position);
            Vector3 pos_world = Camera.main.ViewportToWorldPoint(pos_viewport);
            Vector3 old_pos = transform.position;
            if (m_IsUpdatePos_X)
            {
                old_pos.x = pos_world.x;
            }
            if (m_IsUpdatePos_Y)
            {
                old_pos.y = pos_world.y;
            }
            transform.position = old_pos;
            // Set after the transform move, so Once mode skips every later call, including the
            // FixedUpdate ones.
            mIsUpdateOnce = true;
            if (mBody != null)
            {
                mBodyUpdatePos.X = transform.position.x;
                mBodyUpdatePos.Y = transform.position.y;
                mBody.Position = mBodyUpdatePos;
            }
        }
    }
}
