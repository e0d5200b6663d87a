using UnityEngine;

namespace Origin
{
    /// <summary>
    /// Told by InkComponent when an ink is drawn.
    /// </summary>
    public class orInkOperListner : MonoBehaviour
    {
        public orVar m_Output_InkType;

        public void DrawInkDone(orInkBall ball)
        {
            if (m_Output_InkType != null)
            {
                m_Output_InkType.SetValueWithEEX(ball.m_Type.ToString());
            }
        }
    }
}
