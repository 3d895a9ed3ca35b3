/*
 * Asynchronously loads device add-ons from a MEF CompositionContainer with an owner window,
 * yielding NCommand items.
 */
using Nevron.UI.WinForm.Controls;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IAddOnsInstaller
    {
        Task<IEnumerable<NCommand>> LoadDeviceAddOns(CompositionContainer compositionContainer, IWin32Window owner);
    }
}
