namespace Origin
{
    /// <summary>
    /// The cursor is where the mouse is.
    /// </summary>
    public class InkOperatorMouse : InkOperator
    {
    }
}
