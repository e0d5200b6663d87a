using UnityEngine;

namespace Origin
{
    /// <summary>
    /// The player; its body sits beside it in an FSBodyComponent.
    /// </summary>
    public class orPlayerControl2D : MonoBehaviour
    {
        /// <summary>
        /// Wakes the player's body so it reacts to a changed ink.
        /// </summary>
        public void Unfreeze()
        {
            GetComponent<FSBodyComponent>().PhysicsBody.Awake = true;
        }
    }
}
