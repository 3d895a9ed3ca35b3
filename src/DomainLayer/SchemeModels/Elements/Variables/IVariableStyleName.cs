/*
 * Supplies a style name string for a variable element.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables
{
    public interface IVariableStyleName
    {
        string GetVariableStyle();
    }
}
