/*
 * Describes one program variable as a container node: a node value string, address, type, name,
 * direction and an optional Modbus register, plus presentation flags and limits. Static factories
 * resolve an additional variable to its real variable through the ProgramCode, then build the node
 * value from a prefix and either the variable id or the register number. Default, minimum and
 * maximum values pass through a type-dependent formatter when set, so they are stored as formatted
 * strings or as null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    /// <summary>
    /// ModbusRegister stays -1 unless a network factory passes the register number.
    /// </summary>
    public sealed record NodeThatDescribeVariable(string NodeValue, int VariableAddress, VariableType VariableType, string? VariableName, bool IsInput, int ModbusRegister = -1)
    {
        /// <summary>
        /// A prefix joined to a variable id or a register number forms NodeValue; for example, id 7
        /// gives "VAR_IN7" and register 512 gives "NET_OUT512".
        /// </summary>
        internal const string StandardInputNodeValuePrefix = "VAR_IN";
        internal const string StandardOutputNodeValuePrefix = "VAR_OUT";
        internal const string NetworkInputNodeValuePrefix = "NET_IN";
        internal const string NetworkOutputNodeValuePrefix = "NET_OUT";
        internal const string InputNodeValuePrefix = "IN";
        internal const string OutputNodeValuePrefix = "OUT";

        /// <summary>
        /// The default value field is typed string because the formatter returns a string; the
        /// limit fields are typed object but hold the same formatted strings.
        /// </summary>
        private readonly string? _defaultValue;
        private readonly object? _minValue;
        private readonly object? _maxValue;

        public object? DefaultValue
        {
            get => _defaultValue;
            // These init accessors run after the primary constructor has set VariableType, so the
            // formatter sees the right type; a null value skips formatting and stays null.
            init => _defaultValue = value is not null ? ChangeValueMappingFormat(value, VariableType) : null;
        }

        public object? MinValue
        {
            get => _minValue;
            init => _minValue = value is not null ? ChangeValueMappingFormat(value, VariableType) : null;
        }

        public object? MaxValue
        {
            get => _maxValue;
            init => _maxValue = value is not null ? ChangeValueMappingFormat(value, VariableType) : null;
        }

        public bool IsReadonly { get; init; }
        public bool IsVisible { get; init; }
        public bool IsArchivable { get; init; }
        public MappingTypeEnum MappingType { get; init; }
        public int? StringIndex { get; init; }

        internal bool IsDefaultValueDefined()
        {
            return DefaultValue is not null;
        }

        /// <summary>
        /// Builds an input node named VAR_IN plus the real variable's id, with no default, no
        /// limits and no register.
        /// </summary>
        internal static NodeThatDescribeVariable FromAdditionalInputVariable(
            AdditionalInputVariable additionalVariable, ProgramCode program)
        {
            var variable = additionalVariable.GetRealVariable(program);

            return new(
                $"{StandardInputNodeValuePrefix}{variable.Id}",
                variable.Address,
                variable.Template.ValueType,
                additionalVariable.NameVariable,
                true);
        }

        internal static NodeThatDescribeVariable FromAdditionalNetworkInputVariable(
            AdditionalNetworkInputVariable networkVariable, MappingParameter data, ProgramCode program,
            int? stringIndex = null)
        {
            // Data is required here because the name, the limits and every flag are taken from it.
            if (data == null) throw new ArgumentNullException(nameof(data));

            var variable = networkVariable.GetRealVariable(program);

            // The register is converted to int once and used both in the node value and as
            // ModbusRegister; for example, register 40 gives "NET_IN40" and ModbusRegister 40.
            int modbusRegister = Convert.ToInt32(networkVariable.Register);
            // IsReadonly is the inverse of the mapping's IsEditable; the limits go through the
            // formatter, so a float limit is stored as exponential text.
            return new($"{NetworkInputNodeValuePrefix}{modbusRegister}", variable.Address,
                    variable.Template.ValueType, data.Name, true, modbusRegister)
                {
                    DefaultValue = networkVariable.DefaultValue.Value,
                    MinValue = data.MinValue,
                    MaxValue = data.MaxValue,
                    IsReadonly = !data.IsEditable,
                    IsVisible = data.IsVisible,
                    IsArchivable = data.IsArchivable,
                    MappingType = data.MappingType,
                    StringIndex = stringIndex
                };
        }

        /// <summary>
        /// Without mapping data, the name comes from the network variable itself and only the
        /// default value is set; the limits stay null and the flags stay false.
        /// </summary>
        internal static NodeThatDescribeVariable FromAdditionalNetworkInputVariable(
            AdditionalNetworkInputVariable networkVariable, ProgramCode program)
        {
            var variable = networkVariable.GetRealVariable(program);

            int modbusRegister = Convert.ToInt32(networkVariable.Register);
            return new($"{NetworkInputNodeValuePrefix}{modbusRegister}", variable.Address,
                    variable.Template.ValueType, networkVariable.NameVariable, true, modbusRegister)
                { DefaultValue = networkVariable.DefaultValue.Value };
        }

        /// <summary>
        /// With data null this builds the same shape as the data-less input overload, but with the
        /// NET_OUT prefix and IsInput false; with data it copies the name, limits and flags as the
        /// input factory does.
        /// </summary>
        internal static NodeThatDescribeVariable FromAdditionalNetworkOutputVariable(
            AdditionalNetworkOutputVariable networkVariable, ProgramCode program, MappingParameter? data = null,
            int? stringIndex = null)
        {
            var variable = networkVariable.GetRealVariable(program);
            int modbusRegister = Convert.ToInt32(networkVariable.Register);

            return data == null
                ? new($"{NetworkOutputNodeValuePrefix}{modbusRegister}", variable.Address, variable.Template.ValueType,
                    networkVariable.NameVariable, false, modbusRegister)
                    { DefaultValue = networkVariable.DefaultValue.Value }
                : new($"{NetworkOutputNodeValuePrefix}{modbusRegister}", variable.Address, variable.Template.ValueType,
                    data.Name, false, modbusRegister)
                {
                    DefaultValue = networkVariable.DefaultValue.Value,
                    MinValue = data.MinValue,
                    MaxValue = data.MaxValue,
                    IsReadonly = !data.IsEditable,
                    IsVisible = data.IsVisible,
                    IsArchivable = data.IsArchivable,
                    MappingType = data.MappingType,
                    StringIndex = stringIndex
                };
        }
        /// <summary>
        /// The real variable's template must have Output storage; any other storage throws
        /// InvalidOperationException.
        /// </summary>
        public static NodeThatDescribeVariable FromAdditionalOutputVariable(
            BaseAdditionalVariable outputVariable, ProgramCode program)
        {
            var variable = outputVariable.GetRealVariable(program);
            if (variable.Template.StorageType != StorageType.Output)
            {
                throw new InvalidOperationException();
            }

            return new(
                $"{StandardOutputNodeValuePrefix}{variable.Id}",
                variable.Address,
                variable.Template.ValueType,
                outputVariable.NameVariable,
                false);
        }

        /// <summary>
        /// Master-container nodes get no name and no register; a given default is still formatted
        /// by variableType.
        /// </summary>
        public static NodeThatDescribeVariable ForMasterContainer(
            string nodeValue, int variableAddress, VariableType variableType, bool isInput, object? defaultValue = null) =>
            new(nodeValue, variableAddress, variableType, null, isInput)
            {
                DefaultValue = defaultValue
            };

        /// <summary>
        /// For Float it accepts a string in invariant format or a boxed float, writes it in
        /// exponential form and strips the plus sign: 1.5 becomes "1.500000e+000" and then
        /// "1.500000e000", while 0.01 keeps its minus as "1.000000e-002". Any other object for
        /// Float, such as a double, throws NotSupportedException. For Boolean, zero maps to "0" and
        /// any other number to "1". The integer types use ToString, and every other type throws
        /// NotSupportedException.
        /// </summary>
        private static string ChangeValueMappingFormat(object defaultValue, VariableType variableType)
            => variableType switch
            {
                VariableType.Float => (defaultValue is string s
                    ? float.Parse(s, NumberStyles.Float, NumberFormatInfo.InvariantInfo)
                    : defaultValue is float f ? f : throw new NotSupportedException()).ToString("e", CultureInfo.InvariantCulture).Replace("+", string.Empty),
                VariableType.Integer32 or VariableType.Integer16 or VariableType.UInteger32 => defaultValue.ToString()!,
                VariableType.Boolean => Convert.ToInt32(defaultValue) == 0 ? "0" : "1",
                _ => throw new NotSupportedException()
            };
    }
}
