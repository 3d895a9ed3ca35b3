using Owen.DeviceContainersVer2;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Helper;
using System;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    /// <summary>
    /// Представляет собой дополнительную входную переменную: через неё контейнер передаёт значение
    /// в переменную программы.
    /// </summary>
    internal sealed class AdditionalInputVariable : BaseAdditionalVariable
    {
        /// <summary>
        /// Only the name and retain flag are read from the wrapped variable; the type is stored
        /// separately in the base class.
        /// </summary>
        private readonly BaseVariableInfo _variableInfo;

        /// <summary>
        /// Создаёт экземпляр класса, используя информацию о переменной.
        /// </summary>
        /// <param name="variableInfo">Информацию о переменной.</param>
        /// <param name="variableType">Тип переменной, определённый по параметру контейнера.</param>
        private AdditionalInputVariable(BaseVariableInfo variableInfo, VariableType variableType)
            : base(Guid.NewGuid(), variableInfo.UniqueId, variableType, StorageType.Retain)
        {
            _variableInfo = variableInfo;
        }

        /// <summary>
        /// Создаёт <see cref="AdditionalInputVariable"/> для стандартной переменной. The type is the one the
        /// container parameter asks for, which may differ from the type of the variable.
        /// </summary>
        public static AdditionalInputVariable FromStandardVariable(VariableInfo standardVariableInfo, VariableType variableType)
        {
            if (standardVariableInfo == null)
            {
                throw new ArgumentNullException(nameof(standardVariableInfo));
            }

            return new AdditionalInputVariable(standardVariableInfo, variableType);
        }

        /// <summary>
        /// Создаёт <see cref="AdditionalInputVariable"/>, используя информацию об удаленной переменной; the
        /// type is narrowed by the register count as for the outputs.
        /// </summary>
        public static AdditionalInputVariable FromRemoteVariable(RemoteNetworkVariableInfo remoteVariableInfo)
        {
            return new AdditionalInputVariable(remoteVariableInfo, GetTypeFromRemoteVariable(remoteVariableInfo));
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
            return new AdditionalInputVariable(_variableInfo, VariableType);
        }
    }
}
