/*
 * Configures status-panel indicators from a device description. It sets the maximum of each
 * progress indicator from the architecture's stack depth, variable and block limits, and storage
 * sizes. It shows the stack panel only for a non-negative depth. It shows the retain and
 * system-retain panels only when the architecture lists those storages.
 */
namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

using Owen.ProgrammableRelay;
using Interfaces;

internal sealed class InitializeIndicatorsService : IInitializeIndicatorsService
{
    public void InitializeByDeviceDescription(DeviceDescription description, IStatusPanelIndicatorsPresenter presenter)
    {
        var architecture = description.Architecture;
        // A negative depth means no stack: the panel is hidden and its maximum is left unset. A
        // depth of 0 still shows the panel, with a maximum of 0.
        var isVisibleStackPanel = architecture.StackDepth >= 0;
        if (isVisibleStackPanel)
        {
            presenter.SetMaxValueProgress(TypeStatusPanel.Stack, architecture.StackDepth);
        }
        presenter.ChangeStatusPanelVisibled(TypeStatusPanel.Stack, VisibledStatusPanel.Stack, isVisibleStackPanel);

        presenter.SetMaxValueProgress(TypeStatusPanel.Variable, architecture.MaxCountVariable);
        presenter.SetMaxValueProgress(TypeStatusPanel.FunctionalBlock, architecture.MaxCountFB);
        var isVisibleRetainPanel = false;
        var isVisibleSystemRetainPanel = false;
        // Each storage entry sets the maximum for its panel, and a later entry of the same type
        // overwrites an earlier one. Storage types not listed below are ignored.
        foreach (var storage in architecture.StorageDescriptions)
        {
            switch (storage.StorageType)
            {
                case StorageType.Rom:
                    presenter.SetMaxValueProgress(TypeStatusPanel.Rom, storage.Size);
                    break;

                case StorageType.Ram:
                    // A negative RAM size falls back to the device family's MaxRamSize; for
                    // example, -1 uses that family limit.
                    presenter.SetMaxValueProgress(TypeStatusPanel.Ram, storage.Size < 0 ? description.DeviceFamily.MaxRamSize : storage.Size);
                    break;

                case StorageType.Retain:
                    isVisibleRetainPanel = true;
                    presenter.SetMaxValueProgress(TypeStatusPanel.Retain, storage.Size);
                    break;

                case StorageType.SystemRetain:
                    isVisibleSystemRetainPanel = true;
                    presenter.SetMaxValueProgress(TypeStatusPanel.SystemRetain, storage.Size);
                    break;

                case StorageType.SystemRam:
                    presenter.SetMaxValueProgress(TypeStatusPanel.SystemRam, storage.Size);
                    break;

                case StorageType.VisualizationRam:
                    presenter.SetMaxValueProgress(TypeStatusPanel.VisualizationRam, storage.Size);
                    break;
            }
        }

        // Visibility is applied after the loop because presence is known only once every storage
        // has been seen.
        presenter.ChangeStatusPanelVisibled(TypeStatusPanel.Retain, VisibledStatusPanel.Retain, isVisibleRetainPanel);
        presenter.ChangeStatusPanelVisibled(TypeStatusPanel.SystemRetain, VisibledStatusPanel.SystemRetain, isVisibleSystemRetainPanel);
    }
}
