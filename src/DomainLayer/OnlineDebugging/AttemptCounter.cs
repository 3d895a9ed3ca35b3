/*
 * A bounded retry counter: TryIncrement raises the count while it stays below the limit and
 * reports whether it did, and Reset starts again from zero.
 */
namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class AttemptCounter
    {
        private readonly int _maxAttemptCount;
        private int _attemptCount;

        public AttemptCounter(int maxAttemptCount)
        {
            _maxAttemptCount = maxAttemptCount;
        }

        /// <summary>
        /// With a limit of 5, calls one to four return true, and the fifth returns false, leaving
        /// the count at 4. A limit of 1 or less never allows an increment.
        /// </summary>
        public bool TryIncrement()
        {
            var newCurrentAttemptCount = _attemptCount + 1;
            if (newCurrentAttemptCount >= _maxAttemptCount)
                return false;
            _attemptCount = newCurrentAttemptCount;
            return true;
        }

        public void Reset()
        {
            _attemptCount = 0;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"[Current={_attemptCount}]";
        }
    }
}
