using UnityEngine;

namespace Origin
{
    /// <summary>
    /// Turns the left button into ink operations; the device decides where the cursor is.
    /// </summary>
    public abstract class InkOperator
    {
        protected bool mIsRightHand = true;
        protected Vector2 mCursorOffset = Vector2.zero;

        public void SetRightHand(bool isRightHand)
        {
            mIsRightHand = isRightHand;
        }

        public void SetCursorOffset(Vector2 offset)
        {
            mCursorOffset = offset;
        }

        public bool IsEnable()
        {
            return true;
        }

        public virtual Vector3 GetCursorWorldPos()
        {
            return Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        /// <summary>
        /// Pressed this frame over an ink erases it; held draws; released finishes the line.
        /// </summary>
        public InkOperType Update(bool isCursorInInk)
        {
            if (Input.GetMouseButtonDown(0) && isCursorInInk)
            {
                return InkOperType.IOT_ERASE;
            }
            if (Input.GetMouseButton(0))
            {
                return InkOperType.IOT_DRAWING;
            }
            if (Input.GetMouseButtonUp(0))
            {
                return InkOperType.IOT_DRAWING_FINISHED;
            }
            return InkOperType.IOT_NONE;
        }
    }
}
