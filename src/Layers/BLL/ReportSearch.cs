/*
 * Turns the XAxisData, GroupData and YAxisData enums into lists of their values, and reads the
 * display text of an enum value from its Description attribute, falling back to the member name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;


namespace PelviNix.Layers.BLL
{
    public class ReportSearch
    {
        #region Public methods

        public static List<XAxisData> GetXAxisData()
        {
            return EnumToList<XAxisData>();
        }

        public static List<GroupData> GetGroupData()
        {
            return EnumToList<GroupData>();
        }

        public static List<YAxisData> GetYAxisData()
        {
            return EnumToList<YAxisData>();
        }

        #endregion Public methods

        /// <summary>
        /// Throws ArgumentException for a T that is not an enum. Otherwise it returns every value
        /// in Enum.GetValues order.
        /// </summary>
        private static List<T> EnumToList<T>()
        {
            var enumType = typeof(T);

            // Can't use type constraints on value types, so have to do check like this
            if (enumType.BaseType != typeof(Enum))
            {
                throw new ArgumentException("It must be enumeration type.");
            }

            Array enumValArray = Enum.GetValues(enumType);

            // The capacity is set to the known number of values.
            var enumValList = new List<T>(enumValArray.Length);

            // Each value is unboxed as short, written as invariant digits and parsed back to T;
            // this holds for enums whose underlying type is short.
            enumValList.AddRange(
                from short val in enumValArray
                select (T)Enum.Parse(enumType, val.ToString(CultureInfo.InvariantCulture))
                );

            return enumValList;
        }

        /// <summary>
        /// Returns the first Description text, else the member name; a member marked
        /// [Description("By hour")] gives "By hour".
        /// </summary>
        public static string GetEnumDescription(Enum enumVal)
        {
            var memInfo = enumVal.GetType().GetField(enumVal.ToString());
            var attributes = (DescriptionAttribute[])memInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : enumVal.ToString();
        }
    }
}
