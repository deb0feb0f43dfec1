using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PelviNix.Util
{
    public static class DateTimeHelper
    {
        public static readonly string DateOutputFormat = "MM-dd-yyyy";

        /// <summary>
        /// Gets the number of FullDays between two dates.
        /// </summary>
        /// <param name="highDate">The high date.</param>
        /// <param name="lowDate">The low date.</param>
        /// <returns>The number of FullDays between low date and high date</returns>
        public static int FullDaysBetween(DateTime highDate, DateTime lowDate)
        {
            // Time of day is dropped. Jan 1 23:00 to Jan 2 01:00 gives 1, and the result is
            // negative when highDate is earlier.
            return (int)highDate.Date.Subtract(lowDate.Date).TotalDays;
        }

        /// <summary>
        /// Gets the months between two dates.
        /// </summary>
        /// <param name="lowDate">The low date.</param>
        /// <param name="highDate">The high date.</param>
        /// <returns>The full months between highDate and lowDate.</returns>
        public static int MonthsBetween(DateTime lowDate, DateTime highDate)
        {
            // Counts calendar months and ignores the day. Jan 31 to Feb 1 gives 1; Jan 1 to Jan 31
            // gives 0.
            return (highDate.Year - lowDate.Year) * 12 + highDate.Month - lowDate.Month;
        }

        /// <summary>
        /// Formats the duration (stopWatch duration) to a string value.
        /// </summary>
        /// <param name="hours">Duration hours.</param>
        /// <param name="minutes">Duration minutes.</param>
        /// <param name="seconds">Duration seconds.</param>
        /// <returns>The duration as a formated string.</returns>
        public static string FormatDuration(int hours, int minutes, int seconds)
        {
            // Minutes are unpadded when hours is 0. (0,5,7) gives "5:07", and (1,5,7) gives
            // "01:05:07".
            return hours > 0
                       ? string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds)
                       : string.Format("{0}:{1:00}", minutes, seconds);
        }

        /// <summary>
        /// Formats the duration (stopWatch duration) to a string value.
        /// </summary>
        /// <param name="timeList">List with time 0-hours, 1-minutes, 2-seconds</param>
        /// <returns>The duration as a formated string.</returns>
        public static string FormatDuration(List<int> timeList)
        {
            // The list must hold at least three items, or indexing throws.
            return string.Format("{0:00}:{1:00}:{2:00}", timeList[0],
                        timeList[1], timeList[2]);
        }

        /// <summary>
        /// Returns a list of all dates in a year month combination.
        /// </summary>
        /// <param name="year">The year.</param>
        /// <param name="month">The month.</param>
        /// <returns>A numerical sequence of DateTime </returns>
        public static IEnumerable<DateTime> AllDatesInMonth(int year, int month)
        {
            // Runs on first enumeration, so an invalid month throws only then. February 2024
            // yields 29 dates.
            int days = DateTime.DaysInMonth(year, month);
            for (int day = 1; day <= days; day++)
            {
                yield return new DateTime(year, month, day);
            }
        }

        /// <summary>
        /// Returns all dates between the two given dates
        /// </summary>
        /// <param name="fromDate">From date.</param>
        /// <param name="toDate">To date.</param>
        /// <returns>A numerical sequence of DateTime </returns>
        public static IEnumerable<DateTime> GetDaysBetweenTwoDates(DateTime fromDate, DateTime toDate)
        {
            var day = fromDate.Date;
            // Both ends are inclusive and the results carry no time of day. The sequence is empty
            // when fromDate is after toDate.
            while (day.Date <= toDate.Date)
            {
                yield return day;
                day = day.AddDays(1);
            }
        }

        /// <summary>
        /// Returns a collection of the missing months in the source parameter
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="source">The source.</param>
        /// <returns>A collection of the months missing between the two dates</returns>
        public static IEnumerable<DateTime> GetMissingMonths(System.DateTime startDate, System.DateTime endDate, IEnumerable<System.DateTime> source)
        {
            // Every source date is moved to the first of its month so Except compares whole
            // months. Example: Jan to Apr against Feb 10, Feb 20 and Apr 3 gives Jan and Mar.
            var sourceValues = from x in source.ToList()
                               select new DateTime(x.Year, x.Month, 1);
            var disinctvalues = sourceValues.Distinct();

            return MonthsBetweenInclusive(startDate, endDate).Except(disinctvalues);
        }

        /// <summary>
        /// Returns all the months between the two dates given 
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <returns>The months between the two given dates</returns>
        public static IEnumerable<DateTime> MonthsBetweenInclusive(System.DateTime startDate, System.DateTime endDate)
        {
            // Results are first-of-month dates with both ends included. The sequence is empty when
            // startDate's month is after endDate's.
            var currentMonth = new DateTime(startDate.Year, startDate.Month, 1);
            var endMonth = new DateTime(endDate.Year, endDate.Month, 1);

            while (currentMonth <= endMonth)
            {
                yield return currentMonth;
                currentMonth = currentMonth.AddMonths(1);
            }
        }

        /// <summary>
        /// Returns a list of all months between the dates provdided 
        /// </summary>
        /// <param name="fromDate">From date.</param>
        /// <param name="toDate">To date.</param>
        /// <returns>The list of months between the two dates</returns>
        public static IEnumerable<DateTime> GetMonthsBetweenTwoDates(DateTime fromDate, DateTime toDate)
        {
            var firstDate = fromDate;
            // MaxValue makes the first date yield unless fromDate falls in December 9999.
            var lastDate = DateTime.MaxValue;
            // toDate is exclusive. Jan 15 to Mar 1 yields Jan 15 and Feb 1, and later dates keep
            // fromDate's time of day.
            while (firstDate < toDate)
            {

                if (lastDate.Month != firstDate.Month || lastDate.Year != firstDate.Year)
                {
                    lastDate = firstDate;
                    yield return lastDate;
                }
                firstDate = firstDate.AddDays(1);
            }
        }

        /// <summary>
        /// An IEnumerable of all the days of the week
        /// </summary>
        /// <value>The each day of the week.</value>
        public static IEnumerable<DayOfWeek> EachDayOfTheWeek
        {
            get
            {
                // The order is Sunday first, matching the DayOfWeek values 0 to 6.
                yield return DayOfWeek.Sunday;
                yield return DayOfWeek.Monday;
                yield return DayOfWeek.Tuesday;
                yield return DayOfWeek.Wednesday;
                yield return DayOfWeek.Thursday;
                yield return DayOfWeek.Friday;
                yield return DayOfWeek.Saturday;
            }
        }

        public static string GetDefaultFormatedTime(long durationInMilliseconds)
        {

            // Hours use long division before the value becomes decimal. Minutes and seconds are
            // cut by the int casts. Example: 3,723,500 ms gives "01:02:03".
            decimal d_Hours = durationInMilliseconds / 3600000;
            decimal d_RemainToHours = durationInMilliseconds % 3600000;
            decimal d_Minute = (d_RemainToHours / 60000);
            decimal d_RemainToMinute = d_RemainToHours % 60000;
            decimal d_Second = d_RemainToMinute / 1000;
            return string.Format("{0:00}:{1:00}:{2:00}", (int)d_Hours, (int)d_Minute, (int)d_Second);
        }

    }
}
