/*
 * Immutable pairing of a date and time with a float correction, both set once by the constructor
 * and exposed read-only.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels
{
    public sealed class DateTimeModelSnapshot
    {
        public System.DateTime DateTime { get; private set; }

        public float Correction { get; private set; }

        public DateTimeModelSnapshot(System.DateTime dateTime, float correction)
        {
            DateTime = dateTime;
            Correction = correction;
        }
    }
}
