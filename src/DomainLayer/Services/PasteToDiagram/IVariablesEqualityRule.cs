/*
 * Rule that compares two variables, with IsApplicable telling whether the rule covers that pair.
 */
namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
    internal interface IVariablesEqualityRule
    {
        bool Equals(BaseVariableInfo x, BaseVariableInfo y);
        bool IsApplicable(BaseVariableInfo x, BaseVariableInfo y);
    }
}
