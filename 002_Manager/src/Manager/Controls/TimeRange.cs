using System;
using System.Windows.Media;

namespace Manager.Controls
{
    /// <summary>
    ///     Time range for the schedule editor.
    /// </summary>
    public class TimeRange
    {
        /// <summary>
        /// Both bounds must be zero or more and start must not exceed end. Equal bounds are allowed
        /// and give a zero span. Example: (3600, 5400) gives Start 01:00:00, End 01:30:00 and Span
        /// 00:30:00.
        /// </summary>
        public TimeRange(int startSecond, int endSecond)
        {
            if (startSecond < 0)
            {
                throw new ArgumentException(nameof(startSecond));
            }

            if (endSecond < 0)
            {
                throw new ArgumentException(nameof(endSecond));
            }

            if (startSecond > endSecond)
            {
                throw new ArgumentException(nameof(startSecond));
            }

            StartSecond = startSecond;
            EndSecond = endSecond;
        }

        public Brush Color { get; set; }

        /// <summary>
        ///     Gets the start second.
        /// </summary>
        public int StartSecond { get; }

        /// <summary>
        ///     Gets the end second.
        /// </summary>
        public int EndSecond { get; }

        /// <summary>
        ///     Gets the span.
        /// </summary>
        public TimeSpan Span => TimeSpan.FromSeconds(EndSecond - StartSecond);

        /// <summary>
        ///     Gets the start.
        /// </summary>
        public TimeSpan Start => TimeSpan.FromSeconds(StartSecond);

        /// <summary>
        ///     Gets the end.
        /// </summary>
        public TimeSpan End => TimeSpan.FromSeconds(EndSecond);

        public override string ToString()
        {
            // Example: "01:00:00-01:30:00 Total 00:30:00".
            return string.Format("{0}-{1} Total {2}", Start, End, Span);
        }
    }
}
