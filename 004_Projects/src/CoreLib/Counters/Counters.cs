using System;
using System.Diagnostics;
using System.Threading;
using SharedLib;

namespace CoreLib.Counters
{
    /// <summary>
    /// A counter that measures while it runs and refreshes its values at its frequency (in milliseconds).
    /// </summary>
    public abstract class CounterBase : PropertyChangedBase
    {
        private readonly double frequency;
        private readonly Stopwatch stopwatch = new Stopwatch();
        private Timer timer;

        protected CounterBase(double frequency)
        {
            this.frequency = frequency;
        }

        /// <summary>
        /// Gets the time the counter has run.
        /// </summary>
        public TimeSpan Elapsed => stopwatch.Elapsed;

        public void Start()
        {
            stopwatch.Restart();
            Resume();
        }

        public void Resume()
        {
            stopwatch.Start();
            timer?.Dispose();
            timer = new Timer(_ => OnTick(), null, TimeSpan.Zero, TimeSpan.FromMilliseconds(frequency));
        }

        public void Stop()
        {
            stopwatch.Stop();
            timer?.Dispose();
            timer = null;
            OnTick();
        }

        /// <summary>
        /// Refreshes the values.
        /// </summary>
        protected virtual void OnTick()
        {
            RaisePropertyChanged(nameof(Elapsed));
        }
    }

    /// <summary>
    /// Counts the time of an operation.
    /// </summary>
    public class TimeCounter : CounterBase
    {
        public TimeCounter(double frequency) : base(frequency)
        {
        }
    }

    /// <summary>
    /// Counts the bytes read and written, and the rate per second of those written.
    /// </summary>
    public class BandWidthCounter : CounterBase
    {
        private long read;
        private long written;

        public BandWidthCounter(double frequency) : base(frequency)
        {
        }

        public long TotalWritten => Interlocked.Read(ref written);

        public double WrittenPerSecond => Elapsed.TotalSeconds > 0 ? TotalWritten / Elapsed.TotalSeconds : 0;

        public void UpdateRead(long count) => Interlocked.Add(ref read, count);

        public void UpdateWritten(long count) => Interlocked.Add(ref written, count);

        protected override void OnTick()
        {
            base.OnTick();
            RaisePropertyChanged(nameof(WrittenPerSecond));
        }
    }
}
