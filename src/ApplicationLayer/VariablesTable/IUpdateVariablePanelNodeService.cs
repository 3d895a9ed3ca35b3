/*
 * Refreshes a variable panel node's image or text from a variable info.
 */
namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

public interface IUpdateVariablePanelNodeService
{
    void UpdateNodeImageByVariable(BaseVariableInfo variableInfo);
    void UpdateNodeTextByVariable(BaseVariableInfo variableInfo);
}
