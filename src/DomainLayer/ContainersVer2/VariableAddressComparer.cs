/*
 * Orders parameter descriptors or program variables, each paired with optional mapping data, by
 * mapping path, then by address, then with inputs ahead of the rest. Both comparisons follow the
 * same rules and differ only in where address and direction come from. For a variable these are
 * its Address and template storage type; for a parameter they are its VALUE attribute and its
 * property node.
 */
using System;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.Services;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using System.Collections.Generic;

#nullable enable

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    /// <summary>
    /// Предоставляет объект для сравнения параметров (<see cref="IModbusParametersContainerController.GetModbusAddressMap"/>)
    /// и переменных внутреннего устройства (<see cref="BasicDeviceProgramProperties.ProgramCode"/>)
    /// по полю виртуального адреса для последующей сортировки.
    /// </summary>
    /// <remarks>
    /// Экземляр класса является потокобезопасным.
    /// </remarks>
    internal sealed class VariableAddressComparer :
        IComparer<(ParameterDescriptor parameter, MappingParameter? data)>,
        IComparer<(BaseVariable variable, MappingParameter? data)>
    {
        /// <summary>
        /// Both properties expose the same class through different interfaces, so callers get the
        /// overload that matches their tuple type.
        /// </summary>
        public static IComparer<(ParameterDescriptor parameter, MappingParameter? data)> InstanceByParameter { get; }
            = new VariableAddressComparer();
        public static IComparer<(BaseVariable variable, MappingParameter? data)> InstanceByVariable { get; }
            = new VariableAddressComparer();

        /// <summary>
        /// The private constructor means instances exist only through the two static properties.
        /// </summary>
        private VariableAddressComparer()
        {
        }

        public int Compare((BaseVariable variable, MappingParameter? data) x, (BaseVariable variable, MappingParameter? data) y)
        {
            // A pair with both members null compares equal to anything.
            if ((x.variable is null && x.data is null) || (y.variable is null && y.data is null))
            {
                return 0;
            }

            // A null path compares below any non-null path, so unmapped items sort first; two null
            // paths are equal and fall through to the address.
            var compareByPath = string.Compare(x.data?.Path, y.data?.Path, StringComparison.CurrentCulture);

            int CompareByInputOrOutput()
            {
                bool isXVariableINOROUT = x.variable.Template.StorageType == StorageType.Input;
                bool isYVariableINOROUT = y.variable.Template.StorageType == StorageType.Input;
                if (isXVariableINOROUT && !isYVariableINOROUT)
                {
                    return -1;
                }
                else if (!isXVariableINOROUT && isYVariableINOROUT)
                {
                    return 1;
                }
                return 0;
            }

            // For example, equal paths with addresses 3 and 5 return a negative result; at equal
            // addresses an input returns -1 against a non-input, while two inputs or two
            // non-inputs return 0.
            return compareByPath is not 0 ? compareByPath :
                x.variable.Address.CompareTo(y.variable.Address) is not 0 and var addressComparisonResult ?
                    addressComparisonResult :
                CompareByInputOrOutput();
        }

        public int Compare((ParameterDescriptor parameter, MappingParameter? data) x, (ParameterDescriptor parameter, MappingParameter? data) y)
        {
            if ((x.parameter is null && x.data is null) || (y.parameter is null && y.data is null))
            {
                return 0;
            }

            var compareByPath = string.Compare(x.data?.Path, y.data?.Path, StringComparison.CurrentCulture);
            int CompareByInputOrOutput()
            {
                // Direction here comes from the parameter's property node rather than from a
                // storage type.
                bool isXParameter = PropertySection.IsInputParameter(x.parameter.PropertyNode);
                bool isYParameter = PropertySection.IsInputParameter(y.parameter.PropertyNode);
                if (isXParameter && !isYParameter)
                {
                    return -1;
                }
                else if (!isXParameter && isYParameter)
                {
                    return 1;
                }
                return 0;
            }

            // VALUE is parsed to int by ParseWithHexRecognitionAsInt before comparing, so
            // addresses order by number rather than as text.
            return compareByPath is not 0 ? compareByPath
                :
                x.parameter.Node.GetPropertyAttribute("VALUE").ParseWithHexRecognitionAsInt().CompareTo(
                        y.parameter.Node.GetPropertyAttribute("VALUE").ParseWithHexRecognitionAsInt()) is not 0 and var addressComparisonResult ?
                    addressComparisonResult
                    :
                    CompareByInputOrOutput();
        }
    }

}
