/*
 * Recognizes the Modbus master container by its numeric Id alone. It is used through the shared
 * Instance, because the private constructor allows no other instances.
 */
using Owen.General;
using Owen.ProgrammableRelay.Containers;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    /// <summary>
    /// Спецификация, описывающая контейнер Главного Модбас.
    /// </summary>
    internal sealed class MasterModbusContainerSpecification : ISpecification<ContainerDescription>
    {
        #region Singleton Instance

        public static ISpecification<ContainerDescription> Instance { get; } = new MasterModbusContainerSpecification();

        #endregion Singleton Instance

        #region Constructors

        private MasterModbusContainerSpecification()
        { }

        #endregion Constructors

        #region ISpecification Members

        public bool IsSatisfied(ContainerDescription entity)
        {
            // Only the Id is compared. Any other field of the description is ignored, so a
            // different container with this Id would also match.
            return entity.Id == 4357;
        }

        #endregion ISpecification Members
    }
}
