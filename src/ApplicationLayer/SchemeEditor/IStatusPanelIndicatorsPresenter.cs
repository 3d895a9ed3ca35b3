/*
 * Status panel indicators: sets a progress maximum and visibility per panel type, and updates
 * integer counts for function blocks, variables, and usage of stack, retain, RAM, ROM, system RAM,
 * system retain and visualization memory.
 */
namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

public interface IStatusPanelIndicatorsPresenter
{
    void SetMaxValueProgress(TypeStatusPanel statusPanelType, int max);
    void ChangeStatusPanelVisibled(TypeStatusPanel statusPanelType, VisibledStatusPanel visibledStatus, bool visibled);
    void UpdateFunctionalBlockCount(int value);
    void UpdateVariableCount(int value);
    void UpdateStackValueUsed(int value);
    void UpdateRetainValueUsed(int value);
    void UpdateRamValueUsed(int value);
    void UpdateRomValueUsed(int value);
    void UpdateSystemRamValueUsed(int value);
    void UpdateSystemRetainValueUsed(int value);
    void UpdateVisualizationValueUsed(int value);
}
