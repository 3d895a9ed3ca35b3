namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;

using System.Linq;

using Owen.General;

/// <summary>
///  Спецификация удовлетворяет любую переменную,
///  которая содержит внешние ссылки на нее
/// </summary>
public sealed class VariableWithAnyExternalReferences : ISpecification<BaseVariableInfo>
{
    /// <summary>
    /// A variable with no references, or with only internal ones, does not match.
    /// </summary>
    public bool IsSatisfied(BaseVariableInfo entity) =>
        entity.GetReferences().Any(item => item.IsExternal());
}
