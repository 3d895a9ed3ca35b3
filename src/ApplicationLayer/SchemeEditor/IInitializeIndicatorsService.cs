/*
 * Sets up status panel indicators on a presenter from a device description.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

public interface IInitializeIndicatorsService
{
    void InitializeByDeviceDescription(DeviceDescription description, IStatusPanelIndicatorsPresenter presenter);
}
