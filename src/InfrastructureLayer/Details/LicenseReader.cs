/*
 * Builds one NLicense from a fixed key when the reader is created and returns that same instance
 * from every ReadLicense call.
 */
#region Using Directives

using Nevron;

#endregion

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    public class LicenseReader : lI1ll11I11
    {
        #region Fields

        private readonly NLicense _license = new NLicense("<nevron-license-key>");

        #endregion

        #region Methods

        public NLicense ReadLicense()
        {
            return _license;
        }

        #endregion
    }
}
