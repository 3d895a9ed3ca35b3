/*
 * Wraps a NetworkVariableInfo as an additional variable in static storage. Its name, retain flag,
 * default value and Modbus register are all read from the wrapped info. Each instance gets a fresh
 * Guid, and the network variable's UniqueId becomes the linked id, so clones stay tied to the same
 * network variable.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Helper;
using System;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    /// <summary>
    /// Сетевая переменная, которая может записывать значение
    /// в выходное сетевое поле.
    /// </summary>
    internal sealed class AdditionalNetworkOutputVariable : BaseAdditionalVariable
    {
        private readonly NetworkVariableInfo _networkVariable;

        /// <summary>
        /// Возвразает регистр Modbus.
        /// </summary>
        public uint Register => _networkVariable.AddressRegister;

        public AdditionalNetworkOutputVariable(NetworkVariableInfo networkVariable, VariableType variableType)
            : base(Guid.NewGuid(), networkVariable.UniqueId, variableType, StorageType.Static)
        {
            _networkVariable = networkVariable;
            DefaultValue = networkVariable.DefaultValue;
        }

        public override bool IsRetain
        {
            get { return _networkVariable.IsRetain; }
            // Retain status follows the wrapped network variable and cannot be changed here; any
            // assignment throws.
            set { throw new NotSupportedException(); }
        }

        protected override string GetNameVariable()
        {
            return _networkVariable.NameVariable;
        }

        public override BaseVariableInfo CloneWithNewId()
        {
            return new AdditionalNetworkOutputVariable(_networkVariable, VariableType);
        }

    }
}
