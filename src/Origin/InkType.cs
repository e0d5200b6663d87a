namespace Origin
{
    // InkComponent.KillInkObj compares the values, so INVALID stays last.
    public enum InkType
    {
        LIGHT,
        HEAVY,
        TIMING,
        INVALID,
    }
}
