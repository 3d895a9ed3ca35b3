using Owen.DeviceContainersVer2.ValueObjects;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{

    /// <summary>
    /// Спецификация описывающая проверку наличия имени параметра в модели дерева описания и его значения, используемого для заводских настроек.
    /// </summary>
    public sealed class DescriptionNodeValueWithParameterNameSpecification : ISpecification<DescriptionNodeValue>
    {
        #region Implementation of ISpecification<in DescriptionNodeValue>

        /// <summary>
        /// Проверка – имеет ли имя параметра коллекции свойств требуемое значение
        /// </summary>
        /// <param name="value">Проверяемый элемент.</param>
        /// <returns>
        /// <c>true</c> - имя содержит метку параметра
        /// <c>false</c> -  имя не содержит метку параметра
        /// </returns>
        public bool IsSatisfied(DescriptionNodeValue value)
        {
            return value.PropertyName.Contains("M0x8");
        }

        #endregion
    }
}
