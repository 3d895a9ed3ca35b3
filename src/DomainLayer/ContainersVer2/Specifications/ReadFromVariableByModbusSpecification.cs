using Owen.General;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    /// <summary>
    /// Спецификация, которая проверяет наличие выставленой функции чтения 
    /// </summary>
    internal sealed class ReadFromVariableByModbusSpecification : ISpecification<RemoteNetworkVariableInfo>
    {
        #region Methods of ISpecification<RemoteNetworkVariableInfo>

        /// <summary>
        /// Проверка выставлена ли функция чтения 
        /// </summary>
        public bool IsSatisfied(RemoteNetworkVariableInfo entity)
        {
            // Any read function other than None counts as set.
            return entity.VariableModel.ReadFunction != Owen.ProgrammableRelay.Rs485ReadFunction.None;
        }

        #endregion
    }
}
