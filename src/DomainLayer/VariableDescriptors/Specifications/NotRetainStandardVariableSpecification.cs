namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;

using Owen.General;

/// <summary>
///  Спецификация удовлетворятет любой переменной
///  которая не является стандартной или не является сохраняемой
/// </summary>
public sealed class NotRetainStandardVariableSpecification : ISpecification<BaseVariableInfo>
{
    public static ISpecification<BaseVariableInfo> Instance { get; } =
        new NotRetainStandardVariableSpecification();

    private NotRetainStandardVariableSpecification()
    {
    }

    public bool IsSatisfied(BaseVariableInfo entity)
    {
        // Any variable that is not a VariableInfo passes; a VariableInfo passes only when it is
        // not retained.
        return entity is not VariableInfo || entity.IsRetain is false;
    }
}
