/*
 * IDate set to a chosen day that tests can move forward one day at a time, to simulate days
 * passing.
 */
using System;

namespace GameState.Models.CurrentDate
{
    public class MockDate : IDate
    {
        private DateTime _date;
        public MockDate(int year, int month, int day)
        {
            // Throws ArgumentOutOfRangeException for an impossible year, month or day.
            _date = new DateTime(year, month, day);
        }

        public int Year { get { return _date.Year; } }
        public int Month { get { return _date.Month; } }
        public int Day { get { return _date.Day; } }

        /// <summary>
        /// Simulates mock progress of date adding 1 for testing.
        /// </summary>
        public void AddDay()
        {
            // Carries over month and year ends as DateTime does.
            _date = _date.AddDays(1);
        }

        public DateTime GetDate()
        {
            // Returns a new midnight value rebuilt from the three parts.
            return new DateTime(Year, Month, Day);
        }
    }
}
