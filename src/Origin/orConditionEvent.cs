using UnityEngine;

namespace Origin
{
    /// <summary>
    /// Fires once, writing "true" to m_Output, when all its conditions hold.
    /// </summary>
    public class orConditionEvent : MonoBehaviour
    {
        public orConditionEvent_Var[] m_Conditions = new orConditionEvent_Var[0];
        public orVar m_Output;
        private bool mIsFired = false;

        public void CheckConditions()
        {
            if (mIsFired)
            {
                return;
            }
            foreach (orConditionEvent_Var _condition in m_Conditions)
            {
                if (!_condition.m_Value)
                {
                    return;
                }
            }
            mIsFired = true;
            if (m_Output != null)
            {
                m_Output.SetValueWithEEX("true");
            }
        }

        /// <summary>
        /// Re-arms the event and its output; resetConditions sets its conditions back to false.
        /// </summary>
        public void ResetToInit(bool resetConditions)
        {
            mIsFired = false;
            if (m_Output != null)
            {
                m_Output.SetValueWithEEX("false");
            }
            if (resetConditions)
            {
                foreach (orConditionEvent_Var _condition in m_Conditions)
                {
                    _condition.m_Value = false;
                }
            }
        }
    }
}
