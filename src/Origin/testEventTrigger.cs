/*
 * Debug input that drives orConditionEvent_Var conditions. Holding the left or right mouse button
 * sets every Play or Stop condition to true on each frame it is held. Releasing Escape resets the
 * condition event of the first Play and the first Stop entry.
 */
using UnityEngine;

using Origin;

namespace Origin
{
public class testEventTrigger : MonoBehaviour {

    public orConditionEvent_Var[] m_EventConditions_Play;
    public orConditionEvent_Var[] m_EventConditions_Stop;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetMouseButton(0))
        {
            for (int i = 0; i < m_EventConditions_Play.Length; i++)
            {
                m_EventConditions_Play[i].SetBool(true);
            }
        }
        if (Input.GetMouseButton(1))
        {
            for (int i = 0; i < m_EventConditions_Stop.Length; i++)
            {
                m_EventConditions_Stop[i].SetBool(true);
            }
        }
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Only element 0 of each array is used for the reset, and an empty array skips it.
            if (m_EventConditions_Play.Length > 0)
            {
                m_EventConditions_Play[0].GetConditionEvent().ResetToInit(true);
            }
            if (m_EventConditions_Stop.Length > 0)
            {
                m_EventConditions_Stop[0].GetConditionEvent().ResetToInit(true);
            }
        }
	}
}
}
