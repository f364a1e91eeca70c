namespace UI.Dates
{
    /// <summary>
    /// A time of day.
    /// </summary>
    public class TimerData
    {
        public int Hour;
        public int Minute;
    }
}
