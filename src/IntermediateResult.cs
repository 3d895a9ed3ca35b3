/*
 * Models points in time at which an intermediate result is due, either a fixed interval after a
 * millisecond timestamp or a calendar date, both read against an ITimeSource. CompareTo orders
 * results by GetOperationTime, which places both kinds on the source's millisecond clock so they
 * can be sorted together. ExistIntermediateResults reports whether the point falls within the next
 * time step and, if so, how many milliseconds remain until it.
 */
using System;

namespace ProgramRelayFBD
{
    public abstract class IntermediateResultBase : IComparable<IntermediateResultBase>
    {
        protected bool isControlPoint;
        protected ITimeSource sourceTime;

        protected IntermediateResultBase(ITimeSource sourceTime)
        {
            this.sourceTime = sourceTime;
        }

        public int CompareTo(IntermediateResultBase other)
        {
            var thisTime = GetOperationTime();
            var otherTime = other.GetOperationTime();

            return thisTime.CompareTo(otherTime);
        }

        internal abstract bool ExistIntermediateResults(uint timeStep, out uint time);
        internal abstract TimeSpan GetOperationTime();

        internal bool IsControlPoint { get => isControlPoint; set => isControlPoint = value; }
    }

    internal sealed class IntermediateResultInterval : IntermediateResultBase
    {
        private uint timeInterval;
        private uint timeStamp;

        public IntermediateResultInterval(uint timeInterval, uint timeStamp, bool isControlPoint, ITimeSource sourceTime)
            : base(sourceTime)
        {
            this.timeInterval = timeInterval;
            this.timeStamp = timeStamp;
            IsControlPoint = isControlPoint;
        }

        public uint TimeStamp => timeStamp;

        internal uint TimeInterval => timeInterval;

        internal override bool ExistIntermediateResults(uint timeStep, out uint time)
        {
            time = default(uint);
            var dateTimeNow = sourceTime.GetTime();
            // Due when the point lies within the coming step. Example: stamp 1000, interval 500,
            // now 1300, step 300 gives 600, not below 500, so it is due and time is 1000 + 500 -
            // 1300 = 200 ms; with step 100 it gives 400 and is not yet due.
            if (dateTimeNow + timeStep - timeStamp < timeInterval)
                return false;

            time = timeStamp + timeInterval - dateTimeNow;
            return true;
        }

        internal override TimeSpan GetOperationTime()
        {
            // The cast to double makes the sum in floating point, so a large stamp plus interval
            // does not wrap as uint.
            return TimeSpan.FromMilliseconds((double)timeStamp + timeInterval);
        }

        public override string ToString()
        {
            var nextPoint = timeStamp + timeInterval;
            return timeInterval.ToString() + " / " + nextPoint.ToString();
        }
    }

    internal sealed class IntermediateResultDate : IntermediateResultBase
    {
        private DateTime date;

        public IntermediateResultDate(DateTime date, ITimeSource sourceTime)
            : base(sourceTime)
        {
            this.date = date;
        }

        internal override TimeSpan GetOperationTime()
        {
            // Converts the date to the millisecond clock: its distance from the source date added
            // to the source's current time.
            return (date - sourceTime.GetDate()) + TimeSpan.FromMilliseconds(sourceTime.GetTime());
        }

        internal override bool ExistIntermediateResults(uint timeStep, out uint time)
        {
            time = default(uint);

            long ticks = sourceTime.GetDate().Ticks;
            TimeSpan sourceTicks = TimeSpan.FromTicks(ticks);
            TimeSpan sourceTicksWithStep = sourceTicks + TimeSpan.FromMilliseconds(timeStep);

            long dateTicks = date.Ticks;
            TimeSpan pointDate = TimeSpan.FromTicks(dateTicks);

            if (sourceTicksWithStep < pointDate)
                return false;

            // Adding 0.5 before the cast to uint rounds to the nearest millisecond: 250.6 ms gives
            // 251 and 250.4 gives 250.
            time = (uint)((pointDate - sourceTicks).TotalMilliseconds + 0.5);
            return true;
        }

        public override string ToString()
        {
            return date.ToString();
        }
    }

}
