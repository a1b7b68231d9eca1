using System;
using System.Collections.Generic;
using System.Linq;

namespace CoreLib
{
    /// <summary>
    /// Order and names of the days of the week.
    /// </summary>
    public static class DayOfWeekExtensions
    {
        /// <summary>
        /// Gets the seven days of the week, beginning with the given day.
        /// </summary>
        public static IEnumerable<DayOfWeek> OrdererdBy(this DayOfWeek firstDay)
        {
            return Enumerable.Range(0, 7).Select(i => (DayOfWeek)(((int)firstDay + i) % 7));
        }

        /// <summary>
        /// Gets the key of the day's localized name.
        /// </summary>
        public static string LocaliziationKey(this DayOfWeek day)
        {
            return "DAY_OF_WEEK_" + day.ToString().ToUpperInvariant();
        }
    }
}
