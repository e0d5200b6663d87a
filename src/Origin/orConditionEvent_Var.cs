/*
 * Each SetBool writes the bool and then asks the event to check all its conditions, so the last
 * one set to true fires it.
 */
using UnityEngine;

namespace Origin
{
    /// <summary>
    /// A bool condition of one orConditionEvent.
    /// </summary>
    public class orConditionEvent_Var : MonoBehaviour
    {
        public orConditionEvent m_ConditionEvent;
        public bool m_Value = false;

        public void SetBool(bool value)
        {
            m_Value = value;
            // m_ConditionEvent must be set, or this throws.
            m_ConditionEvent.CheckConditions();
        }

        public orConditionEvent GetConditionEvent()
        {
            return m_ConditionEvent;
        }
    }
}
