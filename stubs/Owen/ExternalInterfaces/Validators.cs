// Stand-in for the maker's network variable validators (Owen.ExternalInterfaces.Validators): a chain that checks addresses, bits, register ranges and Modbus functions.
using System.Globalization;
using Owen.ExternalInterfaces.Domain;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Resources = Owen.ExternalInterfaces.Properties.Resources;

namespace Owen.ExternalInterfaces.Validators
{
    /// <summary>What a check is asked about.</summary>
    public enum Rs485ValidatingParameter
    {
        Register,
        AddressRegister,
        Address,
        VariableAddress,
        VariableAddressCount,
        RegisterRange,
        MemoryRange,
        MemoryIntersections,
        Bit,
        AddressBit,
        ReadFunction,
        SupportedReadFunctions,
        WriteFunction,
        SupportedWriteFunctions
    }

    /// <summary>A request to a validator chain: the parameter to check.</summary>
    public sealed class Rs485Request
    {
        public Rs485Request(Rs485ValidatingParameter parameter)
        {
            Parameter = parameter;
        }

        public Rs485ValidatingParameter Parameter { get; }
    }

    /// <summary>
    /// One link of a chain of checks: it checks the parameters it knows and hands every request on to the next link,
    /// so a value is valid when every link that knows the parameter accepts it.
    /// </summary>
    public abstract class BaseValidator<T>
    {
        private readonly BaseValidator<T> _next;

        protected BaseValidator(BaseValidator<T> next)
        {
            _next = next;
        }

        /// <summary>Checks the value; a refusal is told to <paramref name="showError"/> with the reason.</summary>
        public bool IsValid(object value, T model, Rs485Request request, Action<string> showError = null)
        {
            if (Handles(request.Parameter) && !Check(value, model, request.Parameter, out var error))
            {
                showError?.Invoke(error);
                return false;
            }
            return _next?.IsValid(value, model, request, showError) ?? true;
        }

        protected abstract bool Handles(Rs485ValidatingParameter parameter);

        protected abstract bool Check(object value, T model, Rs485ValidatingParameter parameter, out string error);

        /// <summary>True for the value of a function enum that means the variable is not read, or not written.</summary>
        protected static bool IsNoFunction(string functionName) =>
            functionName == "NoFunction" || functionName == "None" || functionName == "Undefined";

        /// <summary>A register or bit as a number: decimal text, 0x-prefixed hexadecimal text or any number.</summary>
        protected static bool TryGetNumber(object value, out long number)
        {
            number = 0;
            switch (value)
            {
                case null:
                    return false;
                case string text:
                    text = text.Trim();
                    return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                        ? long.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out number)
                        : long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
                case IConvertible convertible when !(value is Enum):
                    number = convertible.ToInt64(CultureInfo.InvariantCulture);
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>A range of Modbus registers of a device: the first register and how many there are.</summary>
    public sealed class ModbusRegisterRange
    {
        public ModbusRegisterRange(long firstRegister, long count)
        {
            FirstRegister = firstRegister;
            Count = count;
        }

        public long FirstRegister { get; }

        public long Count { get; }

        public bool Contains(long register, long registerCount) =>
            register >= FirstRegister && register + Math.Max(1, registerCount) <= FirstRegister + Count;
    }

    public static class ModbusRegisterRangeExtensions
    {
        /// <summary>The register ranges that the device's storage areas open to the network.</summary>
        public static IEnumerable<ModbusRegisterRange> GetModbusRegisterRanges(this IEnumerable<StorageDescription> storages) =>
            storages.SelectMany(item => item.modbusValues)
                .Select(item => new ModbusRegisterRange(long.Parse(item.AddressRegister, CultureInfo.InvariantCulture), item.Count))
                .ToList();
    }

    /// <summary>A register, with the registers the variable takes after it, lies within one of the given ranges.</summary>
    public sealed class ModbusRegisterRangeValidator : BaseValidator<IRs485VariableInfo>
    {
        private readonly ModbusRegisterRange[] _ranges;

        public ModbusRegisterRangeValidator(IEnumerable<ModbusRegisterRange> ranges, BaseValidator<IRs485VariableInfo> next = null) : base(next)
        {
            _ranges = ranges.ToArray();
        }

        public ModbusRegisterRangeValidator(long firstRegister, long count) : this(new[] { new ModbusRegisterRange(firstRegister, count) })
        {
        }

        protected override bool Handles(Rs485ValidatingParameter parameter) =>
            parameter == Rs485ValidatingParameter.Register || parameter == Rs485ValidatingParameter.AddressRegister
            || parameter == Rs485ValidatingParameter.Address || parameter == Rs485ValidatingParameter.RegisterRange
            || parameter == Rs485ValidatingParameter.MemoryRange || parameter == Rs485ValidatingParameter.VariableAddressCount;

        protected override bool Check(object value, IRs485VariableInfo model, Rs485ValidatingParameter parameter, out string error)
        {
            error = Resources.VariableAddressError;
            var count = model?.GetRegisterCount() ?? 1;
            return TryGetNumber(value, out var register) && (_ranges.Length == 0 || _ranges.Any(item => item.Contains(register, count)));
        }
    }

    /// <summary>
    /// A register is a Modbus address (0 to 65535), and the variable does not share registers with another variable of
    /// its device.
    /// </summary>
    public sealed class NetworkVariableAddressValidator : BaseValidator<IRs485VariableInfo>
    {
        public NetworkVariableAddressValidator(BaseValidator<IRs485VariableInfo> next) : base(next)
        {
        }

        protected override bool Handles(Rs485ValidatingParameter parameter) =>
            parameter == Rs485ValidatingParameter.Register || parameter == Rs485ValidatingParameter.AddressRegister
            || parameter == Rs485ValidatingParameter.VariableAddress || parameter == Rs485ValidatingParameter.MemoryIntersections;

        protected override bool Check(object value, IRs485VariableInfo model, Rs485ValidatingParameter parameter, out string error)
        {
            error = Resources.VariableAddressError;
            if (!TryGetNumber(value, out var register) || register < 0 || register > ushort.MaxValue)
            {
                return false;
            }
            if (model?.DeviceModelInfo == null)
            {
                return true;
            }
            var pointer = new NetworkVariableValuePointer((int)register, (int)model.Bit, model.GetRegisterCount());
            var other = model.DeviceModelInfo.GetDeviceVariables()
                .FirstOrDefault(item => item.VariableId != model.VariableId
                    && new NetworkVariableValuePointer((int)item.Register, (int)item.Bit, item.GetRegisterCount()).Intersects(pointer));
            if (other == null)
            {
                return true;
            }
            error = string.Format(Resources.RegisterAlreadyUsed, other.Name);
            return false;
        }
    }

    /// <summary>A bit number is within a register: 0 to 15.</summary>
    public sealed class NetworkVariableBitValidator : BaseValidator<IRs485VariableInfo>
    {
        public NetworkVariableBitValidator(BaseValidator<IRs485VariableInfo> next) : base(next)
        {
        }

        protected override bool Handles(Rs485ValidatingParameter parameter) =>
            parameter == Rs485ValidatingParameter.Bit || parameter == Rs485ValidatingParameter.AddressBit;

        protected override bool Check(object value, IRs485VariableInfo model, Rs485ValidatingParameter parameter, out string error)
        {
            error = string.Format(Resources.RangeError, 0, 15);
            return TryGetNumber(value, out var bit) && bit >= 0 && bit <= 15;
        }
    }

    /// <summary>The read function is one that the master can use for the variable's type.</summary>
    public sealed class NetworkVariableReadFunctionValidator : BaseValidator<IRs485VariableInfo>
    {
        private readonly NetworkVariableFunctionManager _functionManager;

        public NetworkVariableReadFunctionValidator(NetworkVariableFunctionManager functionManager, BaseValidator<IRs485VariableInfo> next = null) : base(next)
        {
            _functionManager = functionManager;
        }

        protected override bool Handles(Rs485ValidatingParameter parameter) =>
            parameter == Rs485ValidatingParameter.ReadFunction || parameter == Rs485ValidatingParameter.SupportedReadFunctions;

        protected override bool Check(object value, IRs485VariableInfo model, Rs485ValidatingParameter parameter, out string error)
        {
            error = Resources.ReadWriteFuncError;
            return value is Rs485ReadFunction function
                && (IsNoFunction(function.ToString()) || _functionManager.GetReadFunctions(model.Type).Contains(function));
        }
    }

    /// <summary>The write function is one that the master can use for the variable's type.</summary>
    public sealed class NetworkVariableWriteFunctionValidator : BaseValidator<IRs485VariableInfo>
    {
        private readonly NetworkVariableFunctionManager _functionManager;

        public NetworkVariableWriteFunctionValidator(NetworkVariableFunctionManager functionManager, BaseValidator<IRs485VariableInfo> next = null) : base(next)
        {
            _functionManager = functionManager;
        }

        protected override bool Handles(Rs485ValidatingParameter parameter) =>
            parameter == Rs485ValidatingParameter.WriteFunction || parameter == Rs485ValidatingParameter.SupportedWriteFunctions;

        protected override bool Check(object value, IRs485VariableInfo model, Rs485ValidatingParameter parameter, out string error)
        {
            error = Resources.ReadWriteFuncError;
            return value is Rs485WriteFunction function
                && (IsNoFunction(function.ToString()) || _functionManager.GetWriteFunctions(model.Type).Contains(function));
        }
    }
}
