using Owen.General;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    /// <summary>
    /// Спецификация, которая проверяет наличие выставленой функции записи
    /// </summary>
    internal sealed class WriteToVariableByModbusSpecification : ISpecification<RemoteNetworkVariableInfo>
    {
        #region Methods of ISpecification<RemoteNetworkVariableInfo>

        /// <summary>
        /// Проверка выставлена ли функция записи
        /// </summary>
        public bool IsSatisfied(RemoteNetworkVariableInfo entity)
        {
            // Any write function other than None counts as set.
            return entity.VariableModel.WriteFunction != Owen.ProgrammableRelay.Rs485WriteFunction.None;
        }

        #endregion
    }
}
