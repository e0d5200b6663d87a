using UnityEngine;

namespace Origin
{
    /// <summary>
    /// The drawn ink object; its body sits beside it in an FSBodyComponent.
    /// </summary>
    public class Ink : MonoBehaviour
    {
        public InkType m_Type = InkType.INVALID;

        public InkType GetInkType()
        {
            return m_Type;
        }

        public void AwakeBody()
        {
            GetComponent<FSBodyComponent>().PhysicsBody.Awake = true;
        }
    }
}
