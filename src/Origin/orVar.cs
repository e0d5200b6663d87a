using UnityEngine;

namespace Origin
{
    /// <summary>
    /// A named value of the scene, as a string.
    /// </summary>
    public class orVar : MonoBehaviour
    {
        public string m_VarValue = string.Empty;

        public void SetValueWithEEX(string value)
        {
            m_VarValue = value;
        }
    }
}
