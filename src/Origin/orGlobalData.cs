namespace Origin
{
    /// <summary>
    /// Settings of the game that outlive a scene.
    /// </summary>
    public class orGlobalData
    {
        public enum InputMode
        {
            Mouse,
            Pen,
            Finger,
        }

        private static string mCurInputDevice = "mouse";

        /// <summary>
        /// "mouse", "pen" or "finger", as the game's settings set it.
        /// </summary>
        public static string GetCurInputDevice()
        {
            return mCurInputDevice;
        }

        public static void SetCurInputDevice(string device)
        {
            mCurInputDevice = device;
        }
    }
}
