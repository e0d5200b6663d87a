using UnityEngine;

namespace Origin
{
    /// <summary>
    /// Pen and finger: Unity turns touches into mouse input. The cursor sits at an offset from the
    /// touch so the hand does not cover it, mirrored for a left hand.
    /// </summary>
    public class InkOperatorTouch : InkOperator
    {
        public override Vector3 GetCursorWorldPos()
        {
            Vector3 _pos = base.GetCursorWorldPos();
            _pos.x += mIsRightHand ? mCursorOffset.x : -mCursorOffset.x;
            _pos.y += mCursorOffset.y;
            return _pos;
        }
    }
}
