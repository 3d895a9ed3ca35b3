/*
 * Recognizes the global-variables manager container by its numeric Id alone. It is used through
 * the shared Instance, because the private constructor allows no other instances.
 */
using Owen.General;
using Owen.ProgrammableRelay.Containers;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    /// <summary>
    /// Спецификация, описывающая контейнер Менеджра глобальных переменных.
    /// </summary>
    internal sealed class UgmContainerSpecification : ISpecification<ContainerDescription>
    {
        #region Singleton Instance

        public static ISpecification<ContainerDescription> Instance { get; } = new UgmContainerSpecification();

        #endregion Singleton Instance

        #region Constructors

        private UgmContainerSpecification()
        { }

        #endregion Constructors

        #region ISpecification Members

        public bool IsSatisfied(ContainerDescription description)
        {
            // Only the Id is compared. Any other field of the description is ignored, so a
            // different container with this Id would also match.
            return description.Id == 4356;
        }

        #endregion ISpecification Members
    }
}
