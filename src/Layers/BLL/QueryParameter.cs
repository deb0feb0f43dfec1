/*
 * Holds one set of report query filters as plain settable properties, with no logic or validation.
 * One property is a bool and all the others are strings, so a single instance can carry any mix of
 * date, time, duration, grouping and flag filters.
 */
namespace PelviNix.Layers.BLL
{
    /// <summary>
    /// No constructor sets defaults, so every string property starts as null and IsAniAli starts as
    /// false. Callers must assign each filter they rely on, and code reading the object has to
    /// allow for null.
    /// </summary>
    public class QueryParameter
    {
        
        public string SelectKey { get; set; }
        
        public string SelectYear { get; set; }
        
        public string SelectMonth { get; set; }
        
        public string SelectDay { get; set; }
        
        public string FromDate { get; set; }
        
        public string ToDate { get; set; }
        
        public string TimeStart { get; set; }
        
        public string TimeEnd { get; set; }
        
        public string TimeRange { get; set; }
        
        public string DurationStart { get; set; }
        
        public string DurationEnd { get; set; }
        
        public string Duration { get; set; }
        
        public string GroupKey { get; set; }
        
        public string GroupYear { get; set; }
        
        public string GroupMonth { get; set; }
        
        public string GroupDay { get; set; }
        
        public string OptionString { get; set; }
        
        public string CallStatusFlag { get; set; }
        
        public string LODFlag { get; set; }
        
        public string RatingLevel { get; set; }
        
        public string CallDirection { get; set; }
        
        public string CallAnswered { get; set; }
        
        public string BookMarkFlag { get; set; }
        
        /// <summary>
        /// This is the only bool property; when it is never set it reads as false.
        /// </summary>
        public bool IsAniAli { get; set; }
        
        public string TalkTime { get; set; }
        
        public string OptionGroupString { get; set; }
        
        public string OptionGroupExtString { get; set; }
        
        public string OptionExtString { get; set; }
       
    }
}
