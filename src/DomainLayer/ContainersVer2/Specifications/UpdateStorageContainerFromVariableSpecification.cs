using System.Linq;
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    /// <summary>
    /// Спецификация для обновления параметра контейнера из стандартной переменной: a block of the scheme writes the
    /// variable while a container, a screen or the master feeds it as an additional input, so the container's
    /// parameter must take the written value too.
    /// </summary>
    public sealed class UpdateStorageContainerFromVariableSpecification : ISpecification<BaseVariableInfo>
    {
        private readonly AdditionalInputOfStandardVariableSpecification _additionalInputSpecification = new();

        public static UpdateStorageContainerFromVariableSpecification Instance { get; } = new();

        private UpdateStorageContainerFromVariableSpecification()
        {
        }

        public bool IsSatisfied(BaseVariableInfo variableInfo)
        {
            if (!(variableInfo is VariableInfo))
                return false;

            return variableInfo.GetReferences().Any(item => item.IsInternal() && item.ReferenceAction == ReferenceAction.Write)
                   && _additionalInputSpecification.IsSatisfied(variableInfo);
        }
    }
}
