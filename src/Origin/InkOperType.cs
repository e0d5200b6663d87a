/*
 * The ink operation InkOperator.Update reports for a frame.
 */
namespace Origin
{
    public enum InkOperType
    {
        IOT_NONE,
        IOT_DRAWING,
        IOT_DRAWING_FINISHED,
        IOT_DRAWING_CANCEL,
        IOT_ERASE,
    }
}
