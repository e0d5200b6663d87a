/*
 * Copies mouse state into orVar variables in every Update and every FixedUpdate. Each axis of the
 * screen position is written as a string into the matching array slot, and so is each axis of that
 * position converted to world space through Camera.main and, when one is set, through
 * m_CustomCamera. Left and right button transitions are written as "up" or "down" through
 * SetValueWithEEX. Any slot or key variable left null is skipped.
 */
using UnityEngine;

namespace Origin
{
    /// <summary>
    ///  鼠标输入状态
    /// </summary>
    [AddComponentMenu("O/FrameWork/Input/MouseState To Var")]
    public class orMouseStateToVar : MonoBehaviour
    {
        public orVar m_LeftKeyState;
        public orVar m_RightKeyState;

        /// <summary>
        /// Slots 0, 1 and 2 receive x, y and z; Input.mousePosition has a z of 0, so slot 2 gets
        /// "0".
        /// </summary>
        public orVar[] m_ScreenPos = new orVar[3];
        public orVar[] m_WorldPos = new orVar[3];

        public string m__________________ = "Custom Camera State";
        public orVar[] m_WorldPos_CustomCamera = new orVar[3];
        public Camera m_CustomCamera = null;

        void _UpdateToVar()
        {
            Vector3 pos_2d = Input.mousePosition;
            if (m_ScreenPos[0] != null)
            {
                m_ScreenPos[0].m_VarValue = pos_2d.x.ToString();
            }
            if (m_ScreenPos[1] != null)
            {
                m_ScreenPos[1].m_VarValue = pos_2d.y.ToString();
            }
            if (m_ScreenPos[2] != null)
            {
                m_ScreenPos[2].m_VarValue = pos_2d.z.ToString();
            }
            // Because the screen z is 0, the point is converted at zero distance in front of
            // Camera.main; from here pos_2d holds world coordinates.
            pos_2d = Camera.main.ScreenToWorldPoint(pos_2d);
            if (m_WorldPos[0] != null)
            {
                m_WorldPos[0].m_VarValue = pos_2d.x.ToString();
            }
            if (m_WorldPos[1] != null)
            {
                m_WorldPos[1].m_VarValue = pos_2d.y.ToString();
            }
            if (m_WorldPos[2] != null)
            {
                m_WorldPos[2].m_VarValue = pos_2d.z.ToString();
            }
            if (m_CustomCamera != null)
            {
                pos_2d = m_CustomCamera.ScreenToWorldPoint(Input.mousePosition);
                if (m_WorldPos_CustomCamera[0] != null)
                {
                    m_WorldPos_CustomCamera[0].m_VarValue = pos_2d.x.ToString();
                }
                if (m_WorldPos_CustomCamera[1] != null)
                {
                    m_WorldPos_CustomCamera[1].m_VarValue = pos_2d.y.ToString();
                }
                if (m_WorldPos_CustomCamera[2] != null)
                {
                    m_WorldPos_CustomCamera[2].m_VarValue = pos_2d.z.ToString();
                }
            }
            // A button variable is written only on a call where the button changes, and it keeps
            // "up" or "down" until the next change; if a release and a press both register in one
            // call, the later "down" write is what remains.
            if (m_LeftKeyState != null)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    m_LeftKeyState.SetValueWithEEX("up");
                }
                if (Input.GetMouseButtonDown(0))
                {
                    m_LeftKeyState.SetValueWithEEX("down");
                }
            }
            if (m_RightKeyState != null)
            {
                if (Input.GetMouseButtonUp(1))
                {
                    m_RightKeyState.SetValueWithEEX("up");
                }
                if (Input.GetMouseButtonDown(1))
                {
                    m_RightKeyState.SetValueWithEEX("down");
                }
            }
        }

        void Update()
        {
            _UpdateToVar();
        }
        void FixedUpdate()
        {
            _UpdateToVar();
        }
    }
}
