/*
 * Gives scripts the player and the collision categories through one static instance. Awake sets
 * it, so Instance() is null before any orGameObjRef wakes, and the last one to wake replaces
 * earlier ones.
 */
using UnityEngine;

namespace Origin
{
    /// <summary>
    /// The scene's references to shared objects.
    /// </summary>
    public class orGameObjRef : MonoBehaviour
    {
        public orPlayerControl2D m_InkScenePlayer;
        public orCollisionGroupsDef m_CollisionGroupDef;
        private static orGameObjRef mInstance = null;

        void Awake()
        {
            mInstance = this;
        }

        public static orGameObjRef Instance()
        {
            return mInstance;
        }

        public orPlayerControl2D GetInkScenePlayer()
        {
            return m_InkScenePlayer;
        }

        public orCollisionGroupsDef GetCollisionGroupDef()
        {
            return m_CollisionGroupDef;
        }
    }
}
