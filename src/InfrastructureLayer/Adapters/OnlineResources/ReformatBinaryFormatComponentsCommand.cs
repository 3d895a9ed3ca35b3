/*
 * Carries the macro and device component file lists that the reformat processor converts.
 */
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public class ReformatBinaryFormatComponentsCommand
    {
        public string[] MacroComponentFiles { get; }
        public string[] DeviceComponentFiles { get; }

        public ReformatBinaryFormatComponentsCommand(IEnumerable<string> macroComponentFiles,
            IEnumerable<string> deviceComponentFiles)
        {
            // The inputs are enumerated once here and held as arrays.
            MacroComponentFiles = macroComponentFiles.ToArray();
            DeviceComponentFiles = deviceComponentFiles.ToArray();
        }
    }
}
