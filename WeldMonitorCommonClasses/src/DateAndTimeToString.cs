/*
 * Formats a DateTime as compact, sortable text for file names: a date-only form, and a date plus
 * time form joined by an underscore.
 */
using System;
using System.Globalization;

namespace WeldMonitorCommonClasses
{
    public class DateAndTimeToString
    {
        public static string GetDateStringForFileNaming(DateTime now)
        {
            var dateString = now.ToString("yyyyMMdd");

            return dateString;
        }

        public static string GetDateTimeStringForFileNaming(DateTime now)
        {
            var dateTimeString = now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);

            return dateTimeString;
        }
    }
}
