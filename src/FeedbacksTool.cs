/*
 * Holds one on/off flag that Start sets true and Stop sets false; Enabled exposes it.
 */
namespace ProgramRelayFBD
{
    internal sealed class FeedbacksTool
    {
        private bool enabled;

        public bool Enabled { get => enabled; set => enabled = value; }

        internal void Start()
        {
            enabled = true;
        }

        internal void Stop()
        {
            enabled = false;
        }
    }
}
