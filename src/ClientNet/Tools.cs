namespace ClientNet
{
    public static class Tools
    {
        /// <summary>
        /// Seconds as "hh:mm:ss", the hours counting on past a day; a negative count shows as zero.
        /// </summary>
        public static string ConvertSecsToHours(long seconds)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }
            return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds % 3600 / 60, seconds % 60);
        }
    }
}
