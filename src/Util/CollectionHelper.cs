/*
 * Packs a report type and its two axis names into a single three-string tuple, in that order.
 */
using System;

namespace PelviNix.Util
{
    public static class CollectionHelper
    {
        public static Tuple<string, string, string> GetTuple(string reportType, string xAxis, string yAxis)
        {
            return new Tuple<string, string, string>(reportType, xAxis, yAxis);
        }
    }
}
