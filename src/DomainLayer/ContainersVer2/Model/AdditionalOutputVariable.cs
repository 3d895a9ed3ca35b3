using Owen.DeviceContainersVer2;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Helper;
using System;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    /// <summary>
    /// Представляет собой дополнительную выходную переменную.
    /// </summary>
    internal sealed class AdditionalOutputVariable : BaseAdditionalVariable
    {
        /// <summary>
        /// Only the name and retain flag are read from the wrapped variable; the type is stored
        /// separately in the base class.
        /// </summary>
        private readonly BaseVariableInfo _variableInfo;

        /// <summary>
        /// Создаёт экземпляр класса, используя стандартную информацию о переменной.
        /// </summary>
        /// <param name="variableInfo">Информацию о переменной.</param>
        /// <param name="variableType">Тип переменной.</param>
        private AdditionalOutputVariable(BaseVariableInfo variableInfo, VariableType variableType)
            : base(Guid.NewGuid(), variableInfo.UniqueId, variableType, StorageType.Static)
        {
            _variableInfo = variableInfo;
        }

        /// <summary>
        /// <see cref="AdditionalOutputVariable"/> экземпляре класса.
        /// </summary>
        /// <param name="standardVariableInfo">Стандартная информация о переменной.</param>
        /// <returns>Экземпляр класса <see cref="AdditionalOutputVariable"/>.</returns>
        public static AdditionalOutputVariable FromStandardVariable(VariableInfo standardVariableInfo)
        {
            // The null check must come before the TypeVariable read in the call below.
            if (standardVariableInfo == null)
            {
                throw new ArgumentNullException(nameof(standardVariableInfo));
            }

            return new AdditionalOutputVariable(standardVariableInfo, standardVariableInfo.TypeVariable);
        }

        /// <summary>
        /// Создаёт <see cref="AdditionalOutputVariable"/> экземпляре класса,
        /// используя информацию об удаленной переменной.
        /// </summary>
        /// <param name="remoteVariableInfo">Информация об удаленной переменной.</param>
        /// <returns>Экземпляр класса <see cref="AdditionalOutputVariable"/>.</returns>
        public static AdditionalOutputVariable FromRemoteVariable(RemoteNetworkVariableInfo remoteVariableInfo)
        {
            // No null check here, so a null argument fails inside GetTypeFromRemoteVariable when
            // it reads TypeVariable. The type is narrowed by register count; for example, a double
            // integer held in one register becomes SignedInteger.
            return new AdditionalOutputVariable(remoteVariableInfo, GetTypeFromRemoteVariable(remoteVariableInfo));
        }

        public override bool IsRetain
        {
            get { return _variableInfo.IsRetain; }
            // The retain flag comes from the wrapped variable; setting it always throws.
            set { throw new NotSupportedException(); }
        }

        protected override string GetNameVariable()
        {
            return _variableInfo.NameVariable;
        }

        public override BaseVariableInfo CloneWithNewId()
        {
            // The clone gets a new Guid but keeps the same linked variable and the current type.
            return new AdditionalOutputVariable(_variableInfo, VariableType);
        }
    }
}
