namespace IceEngine.Utils
{
    public static class TimeUtil
    {
        /// <summary>
        /// Elapsed time as minutes:seconds with digits (up to 3) fraction digits, e.g. 65430 ms
        /// with 2 digits gives "01:05.43"; showHours puts the hours first ("00:01:05.43").
        /// </summary>
        public static string FormatMilliSecondsToString(int ms, int digits, bool showHours)
        {
            int minutes = ms / 60000;
            int seconds = ms / 1000 % 60;
            string text;
            if (showHours)
                text = string.Format("{0:00}:{1:00}:{2:00}", minutes / 60, minutes % 60, seconds);
            else
                text = string.Format("{0:00}:{1:00}", minutes, seconds);
            if (digits > 0)
                text += "." + (ms % 1000).ToString("000").Substring(0, digits);
            return text;
        }
    }
}
