/*
 * Holds one call record: identifiers, user, group, channel and extension names, the call start
 * time and a duration. Both parameterized constructors fill the same fields and parse the
 * timestamp the same way. Only the second sets DayOfWeek, so records built with the first keep the
 * default, Sunday.
 */
using System;
using System.Globalization;

namespace PelviNix.Layers.BLL
{
    public class CallInfoDetail
    {
        public string Key { get; set; }
        public string CallID { get; set; }
        public string UserName { get; set; }
        public string GroupName { get; set; }
        public string ChannelName { get; set; }
        public string Extension { get; set; }
        public DateTime CallDate { get; set; }
        public long Duration { get; set; }
        public DayOfWeek DayOfWeek { get; set; }

        public CallInfoDetail()
        {
        }

        public CallInfoDetail(string key, string callID, string userName, string groupName, string channelName,
                              string extension, string callDateTime, long duration)
        {
            Key = key;
            CallID = callID;
            UserName = userName;
            GroupName = groupName;
            ChannelName = channelName;
            Extension = extension;
            // ParseExact accepts exactly fourteen digits in year, month, day, hour, minute, second
            // order with no separators, and gives a time of unspecified kind; any other shape
            // throws FormatException.
            CallDate = DateTime.ParseExact(callDateTime, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            Duration = duration;
        }

        public CallInfoDetail(string key, string callID, string userName, string groupName, string channelName,
                              string extension, string callDateTime, long duration, DayOfWeek dayOfWeek)
        {
            Key = key;
            CallID = callID;
            UserName = userName;
            GroupName = groupName;
            ChannelName = channelName;
            Extension = extension;
            CallDate = DateTime.ParseExact(callDateTime, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            Duration = duration;
            // The value is stored as given and is not checked against CallDate.
            DayOfWeek = dayOfWeek;
        }
    }
}
