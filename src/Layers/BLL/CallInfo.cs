/*
 * Holds one aggregated call figure: a key, the date parts it belongs to, and its count, total and
 * average. Each constructor fills the fields it is given and derives CallDate from them, using the
 * 1st of the month whenever no day applies.
 */
using System;
using PelviNix.Util;

namespace PelviNix.Layers.BLL
{
    public class CallInfo
    {
        #region Properties

        public string Key { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        /// <summary>
        /// 0 marks a figure for a whole month; the constructors then place CallDate on day 1.
        /// </summary>
        public int Day { get; set; } //Optional
        public long Count { get; set; }
        public long Total { get; set; }
        public long Avg { get; set; }
        public int CallHour { get; set; }
        public DateTime CallDate { get; set; }
        public DayOfWeek DayOfWeek { get; set; }
        public string DayOfWeekString { get; set; }
        #endregion Properties

        #region Constructors
        public CallInfo()
        {
        }

        /// <summary>
        /// Day 0 gives CallDate on day 1 of the month (0 + 1). A month outside 1–12, or a day past
        /// the end of the month, makes DateTime throw ArgumentOutOfRangeException.
        /// </summary>
        public CallInfo(string key, int year, int month, int day, long count, long total, long avg)
        {
            this.Key = key;
            this.Year = year;
            this.Month = month;
            this.Day = day;
            this.Count = count;
            this.Total = total;
            this.Avg = avg;

            if (day != 0)
            {
                CallDate = new DateTime(year, month, day);
            }
            else
            {
                CallDate = new DateTime(year, month, day + 1);
            }
        }

        /// <summary>
        /// Same date rule as above; CallHour is stored separately and is not part of CallDate.
        /// </summary>
        public CallInfo(string key, int year, int month, int day, int callHour, long count, long total, long avg)
        {
            this.Key = key;
            this.Year = year;
            this.Month = month;
            this.Day = day;
            this.CallHour = callHour;
            this.Count = count;
            this.Total = total;
            this.Avg = avg;

            if (day != 0)
            {
                CallDate = new DateTime(year, month, day);
            }
            else
            {
                CallDate = new DateTime(year, month, day + 1);
            }
        }

        /// <summary>
        /// For figures by weekday: Day stays 0, and CallDate is the 1st of the month.
        /// </summary>
        public CallInfo(string key, int year, int month, DayOfWeek dayOfWeek, long count, long total, long avg)
        {
            this.Key = key;
            this.Year = year;
            this.Month = month;
            this.DayOfWeek = dayOfWeek;
            this.Count = count;
            this.Total = total;
            this.Avg = avg;
            CallDate = new DateTime(year, month, 1);
        }
        #endregion Constructors
    }
}
