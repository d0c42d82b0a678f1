/*
 * IDate frozen at the local clock time when it is constructed; it never advances afterwards.
 */
using System;

namespace GameState.Models.CurrentDate
{
    public class DailyDate : IDate
    {
        private DateTime _date;
        public DailyDate()
        {
            // Local time, so the day can differ from the UTC day.
            _date = DateTime.Now;
        }

        public int Year { get { return _date.Year; } }
        public int Month { get { return _date.Month; } }
        public int Day { get { return _date.Day; } }
    }
}
