using Owen.ProgrammableRelay;
using ProgramRelayFBD.Helper;
using System;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    /// <summary>
    /// Сетевая переменная, которая получает значение из входного сетевого поля контейнера.
    /// </summary>
    internal sealed class AdditionalNetworkInputVariable : BaseAdditionalVariable
    {
        /// <summary>
        /// Supplies the register, name, retain flag and default value, so this variable mirrors the
        /// network field it was built from.
        /// </summary>
        private readonly NetworkVariableInfo _networkVariable;

        /// <summary>
        /// Возвращает регистр Modbus.
        /// </summary>
        public uint Register => _networkVariable.AddressRegister;

        /// <summary>
        /// The new variable gets a fresh id and is linked to the network variable through its
        /// UniqueId; storage is always Retain.
        /// </summary>
        public AdditionalNetworkInputVariable(NetworkVariableInfo networkVariable, VariableType variableType)
            : base(Guid.NewGuid(), networkVariable.UniqueId, variableType, StorageType.Retain)
        {
            _networkVariable = networkVariable;
            DefaultValue = networkVariable.DefaultValue;
        }

        public override bool IsRetain
        {
            get { return _networkVariable.IsRetain; }
            set { throw new NotSupportedException(); }
        }

        protected override string GetNameVariable()
        {
            return _networkVariable.NameVariable;
        }

        public override BaseVariableInfo CloneWithNewId()
        {
            return new AdditionalNetworkInputVariable(_networkVariable, VariableType);
        }
    }
}
