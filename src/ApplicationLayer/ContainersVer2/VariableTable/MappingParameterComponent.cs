/*
 * Edits the mapping settings of a network variable (name, range, visibility, network editability,
 * archiving, mapping type, path and enumeration entries) and passes them to a presenter for
 * display. Each change method loads the stored mapping for the variable id. When none is stored,
 * it builds one from the variable descriptor through FromVariable, changes one field and stores
 * the whole object back through the repository. Range edits are checked against the variable's
 * default value and the data type's limits, and parse failures become one ApplicationException
 * carrying the range message. Enumeration entries are numbered consecutively from the stored
 * minimum, both when shown and when the view is refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable
{
    /// <summary>
    /// The presenter, repository, variable manager and code-page service are all supplied from
    /// outside; the component holds no state of its own between calls.
    /// </summary>
    public sealed class MappingParameterComponent : IMappingParameterComponent
    {
        private readonly IMappingParameterPresenter _presenter;
        private readonly IMappingParameterRepository _mappingParameterRepository;
        private readonly IVariableManager _variableManager;
        private readonly IValidateTextByCodePageService _validateTextByCodePage;

        internal MappingParameterComponent(IMappingParameterPresenter presenter,
            IMappingParameterRepository containerParameterDataRepository, IVariableManager variableManager,
            IValidateTextByCodePageService validateTextByCodePage)
        {
            _presenter = presenter;
            _mappingParameterRepository = containerParameterDataRepository;
            _variableManager = variableManager;
            _validateTextByCodePage = validateTextByCodePage;
        }

        /// <summary>
        /// Shows an empty panel when the variable id is unknown. Otherwise it shows the stored
        /// mapping, or a freshly built one that is displayed but not saved.
        /// </summary>
        public void ShowPropertiesByVariableUId(Guid variableUId)
        {
            var propertiesModel = _variableManager.GetVariableDescriptor(variableUId);
            if (propertiesModel == null)
            {
                _presenter.ShowEmptyPropeties();
                return;
            }

            var varType = propertiesModel.TypeVariable;

            var mappingParameter = _mappingParameterRepository.LoadByVariableUniqueId(variableUId) ??
                                FromVariable(variableUId, _variableManager);
            // Paths come from every stored mapping and are offered in depth-then-name order.
            var paths = SortPaths(_mappingParameterRepository.LoadUniqueParameterPaths());
            // CreateEnumValues is an iterator, so its NotSupportedException for non-network
            // descriptors only surfaces when the presenter enumerates the sequence.
            var enumValues = CreateEnumValues(mappingParameter, propertiesModel);
            _presenter.ShowMappingParameterProperties(mappingParameter, variableUId, varType, paths, enumValues);
        }

        /// <summary>
        /// Orders paths by segment count, deepest first, and then case-insensitively in the current
        /// culture within each depth. Example: "A\B\C", "b\x", "a\y", "Z" come out as "A\B\C",
        /// "a\y", "b\x", "Z".
        /// </summary>
        private static IEnumerable<string> SortPaths(IEnumerable<string> paths)
        {
            var groups = paths.GroupBy(path => path.Split('\\').Length).OrderByDescending(group => group.Key);
            foreach (var group in groups)
            {
                foreach (var str in group.OrderBy(str => str, StringComparer.CurrentCultureIgnoreCase))
                {
                    yield return str;
                }
            }
        }

        /// <summary>
        /// Renumbers entries from the stored minimum and ignores the incoming numbers.
        /// Convert.ToUInt16 turns a null MinValue into 0. Example: MinValue 5 and three entries
        /// give 5, 6, 7.
        /// </summary>
        private static IEnumerable<(ushort value, string enumValue)> RecalculateEnumValues(
            IList<(ushort value, string enumValue)> enumValues,
            MappingParameter mappingParameter)
        {
            var minValue = Convert.ToUInt16(mappingParameter.MinValue);

            for (ushort i = 0; i < enumValues.Count; i++)
            {
                yield return ((ushort)(i + minValue), enumValues[i].enumValue);
            }
        }

        /// <summary>
        /// The new name is also passed to FromVariable, so a freshly built mapping starts with it
        /// as well.
        /// </summary>
        public void ChangeName(string name, Guid variableUId)
        {
            var mappingParameter = _mappingParameterRepository.LoadByVariableUniqueId(variableUId) ??
                                   FromVariable(variableUId, _variableManager, name);

            mappingParameter.Name = name;
            _mappingParameterRepository.Store(variableUId, mappingParameter);
        }

        /// <summary>
        /// The lower limit comes from the data type, and the upper limit is the stored maximum if
        /// set, otherwise the data type's maximum. A blank string clears the minimum. A missing
        /// descriptor throws InvalidOperationException before anything is parsed.
        /// </summary>
        public void ChangeMinimum(string minimum, Guid variableUId, IVariableTypeFormatter formatter)
        {
            var parameterDTO = _mappingParameterRepository.LoadByVariableUniqueId(variableUId) ??
                             FromVariable(variableUId, _variableManager);

            var defaultValue = ((BaseVariableInfo)(_variableManager.GetVariableDescriptor(variableUId) ??
                                                   throw new InvalidOperationException())).DefaultValue.Value;
            var minValueByDataType = parameterDTO.GetMinValueByDataType();
            var maxValueByDataType = parameterDTO.MaxValue ?? parameterDTO.GetMaxValueByDataType();

            try
            {
                // Whitespace-only input counts as blank and stores null rather than failing to
                // parse.
                if (!string.IsNullOrWhiteSpace(minimum))
                {
                    var minParseValue = formatter.Parse(minimum, parameterDTO.DataType);
                    // The default value must not fall below the new minimum. Example: default 3
                    // and minimum "5" give 3.CompareTo(5) < 0, so the change is rejected.
                    if (IsMinValueMoreDefault(defaultValue, minParseValue))
                    {
                        throw new ApplicationException(Resources.VariableTable_DefaultValueLessMinimum);
                    }

                    // Example: for a data type range of 0..255 and no stored maximum, "300" fails
                    // here with the range message.
                    if (IsNotIntoValidRange(minParseValue, minValueByDataType, maxValueByDataType))
                    {
                        throw new ApplicationException(string.Format(
                            Owen.ExternalInterfaces.Properties.Resources.RangeError, minValueByDataType,
                            maxValueByDataType));
                    }

                    parameterDTO.MinValue = minParseValue;
                }
                else
                {
                    parameterDTO.MinValue = null;
                }

                // Store is reached only after every check passes; a rejected value leaves the
                // stored mapping unchanged.
                _mappingParameterRepository.Store(variableUId, parameterDTO);
                return;
            }
            catch (Exception e) when (e.GetBaseException() is FormatException or OverflowException)
            {
            }
            // Reached only through the catch, when parsing fails directly or through a wrapped
            // FormatException or OverflowException. The ApplicationExceptions thrown above are not
            // matched by the filter and propagate with their own messages.
            throw new ApplicationException(string.Format(
                Owen.ExternalInterfaces.Properties.Resources.RangeError, minValueByDataType,
                maxValueByDataType));
        }

        /// <summary>
        /// Mirrors ChangeMinimum. The upper limit comes from the data type, and the lower limit is
        /// the stored minimum if set. A missing descriptor yields a null default, which skips the
        /// default-value check instead of throwing.
        /// </summary>
        public void ChangeMaximum(string maximum, Guid variableUId, IVariableTypeFormatter formatter)
        {
            var parameterDTO = _mappingParameterRepository.LoadByVariableUniqueId(variableUId) ??
                               FromVariable(variableUId, _variableManager);

            var defaultValue = ((BaseVariableInfo)_variableManager.GetVariableDescriptor(variableUId))?.DefaultValue.Value;
            var minValueByDataType = parameterDTO.MinValue ?? parameterDTO.GetMinValueByDataType();
            var maxValueByDataType = parameterDTO.GetMaxValueByDataType();
            try
            {
                if (!string.IsNullOrWhiteSpace(maximum))
                {
                    var maxValue = formatter.Parse(maximum, parameterDTO.DataType);
                    // The default value must not exceed the new maximum. Example: default 10 and
                    // maximum "8" are rejected.
                    if (IsMaxValueLessDefault(defaultValue, maxValue))
                    {
                        throw new ApplicationException(Resources.VariableTable_DefaultValueMoreMaximum);
                    }

                    if (IsNotIntoValidRange(maxValue, minValueByDataType, maxValueByDataType))
                    {
                        throw new ApplicationException(
                            string.Format(Owen.ExternalInterfaces.Properties.Resources.RangeError,
                                minValueByDataType, maxValueByDataType));
                    }

                    parameterDTO.MaxValue = maxValue;
                }
                else
                {
                    parameterDTO.MaxValue = null;
                }

                _mappingParameterRepository.Store(variableUId, parameterDTO);
                return;
            }
            catch (Exception e) when (e.GetBaseException() is FormatException or OverflowException
                                            or NotSupportedException)
            {
            }
            throw new ApplicationException(string.Format(
                Owen.ExternalInterfaces.Properties.Resources.RangeError,
                minValueByDataType, maxValueByDataType));
        }

        /// <summary>
        /// True when the value lies outside min..max. A value that is not IComparable is never
        /// reported as out of range.
        /// </summary>
        private static bool IsNotIntoValidRange(object newValue, object min, object max)
        {
            return newValue is IComparable cmparable && (cmparable.CompareTo(min) < 0 || cmparable.CompareTo(max) > 0);
        }
        /// <summary>
        /// True only when a comparable default lies below min. A null default passes.
        /// </summary>
        private static bool IsMinValueMoreDefault(object? defaultValue, object min)
        {
            return defaultValue is IComparable cmparable && cmparable.CompareTo(min) < 0;
        }
        /// <summary>
        /// True only when both values are present and the default lies above max.
        /// </summary>
        private static bool IsMaxValueLessDefault(object? defaultValue, object? max)
        {
            return max is not null && defaultValue is IComparable cmp && cmp.CompareTo(max) > 0;
        }
        /// <summary>
        /// Only Visibility.Yes stores true; every other value stores false.
        /// </summary>
        public void ChangeVisible(Visibility visibility, Guid variableUId)
        {
            var parameterDTO = _mappingParameterRepository.LoadByVariableUniqueId(variableUId) ??
                            FromVariable(variableUId, _variableManager);
            parameterDTO.IsVisible = visibility == Visibility.Yes;
            _mappingParameterRepository.Store(variableUId, parameterDTO);
        }

        /// <summary>
        /// Only Editable.Yes stores true; every other value stores false.
        /// </summary>
        public void ChangeEditableByNetwork(Editable editable, Guid variableUId)
        {
            var parameterDTO = _mappingParameterRepository.LoadByVariableUniqueId(variableUId) ??
                            FromVariable(variableUId, _variableManager);
            parameterDTO.IsEditable = editable == Editable.Yes;
            _mappingParameterRepository.Store(variableUId, parameterDTO);
        }

        public void ChangeArchivable(bool archivable, Guid variableUId)
        {
            var parameterDTO = _mappingParameterRepository.LoadByVariableUniqueId(variableUId) ??
                               FromVariable(variableUId, _variableManager);
            parameterDTO.IsArchivable = archivable;
            _mappingParameterRepository.Store(variableUId, parameterDTO);
        }

        /// <summary>
        /// Returns the mapping type actually stored. This is the old type if the user declines the
        /// default-value dialog.
        /// </summary>
        public MappingTypeEnum ChangeMappingType(MappingTypeEnum mappingType, Guid variableUId,
            List<(ushort value, string enumValue)> enumValues, IVariableTypeFormatter formatter,
            IRefreshMappingParameterViewModel refreshViewModel)
        {
            var parameterDTO = _mappingParameterRepository.LoadByVariableUniqueId(variableUId) ??
                               FromVariable(variableUId, _variableManager);
            var oldMappingType = parameterDTO.MappingType;
            parameterDTO.MappingType = mappingType;
            // Enumeration is allowed only for Uint data. The new type is already set on the loaded
            // object when the exception is thrown, but it is not stored.
            if(mappingType == MappingTypeEnum.Enumeration)
            {
                if (parameterDTO.DataType != VariableType.Uint)
                {
                    throw new NotSupportedException();
                }
                var variableInfo = (BaseVariableInfo)_variableManager.GetVariableDescriptor(variableUId) ??
                                   throw new InvalidOperationException();
                var defaultValue = variableInfo.DefaultValue.Value;

                // With no entries supplied, the entries are rebuilt from the stored mapping, which
                // gives one placeholder entry when it stores none.
                if (enumValues.Count == 0)
                {
                    enumValues = CreateEnumValues(parameterDTO, variableInfo).ToList();
                }
                // The range is forced to 0..Count-1. Example: 4 entries give min 0 and max 3.
                var max = (uint)(enumValues.Count - 1);
                var min = 0u;
                // The default value must fit in 0..max. Example: 4 entries and default 5 give 5 >
                // 3, so the dialog asks to reset the default to 0.
                if (IsMaxValueLessDefault(defaultValue, max) || IsMinValueMoreDefault(defaultValue, min))
                {
                    var result = _presenter.ShowDefaultValueErrorDialog(variableInfo.NameVariable, min.ToString());
                    if (!result)
                    {
                        // Declining keeps the old mapping type and skips the range and entry
                        // updates, but the mapping is still stored and the view refreshed below.
                        parameterDTO.MappingType = oldMappingType;
                        goto Exit;
                    }
                }
                
                // The range is stored as values parsed by the formatter, in the same form
                // ChangeMinimum and ChangeMaximum produce.
                parameterDTO.MinValue = formatter.Parse(min.ToString(), VariableType.Uint);
                parameterDTO.MaxValue = formatter.Parse(max.ToString(), VariableType.Uint);
                // The default value is always reset to 0 when enumeration is applied, even if it
                // already fitted the range.
                if (!variableInfo.DefaultValue.SetValue(min))
                {
                    throw new InvalidOperationException();
                }
                // Only the entry texts are stored. Their numbers are derived from MinValue
                // whenever they are read back.
                parameterDTO.EnumValues = enumValues.Select(pair => pair.enumValue).ToList();
            }
            else
            {
                // Any mapping type other than enumeration discards stored entries.
                parameterDTO.EnumValues = new List<string>();
            }
            // Both the applied and the declined path end here. An absent minimum or maximum is
            // sent to the view as an empty string.
            Exit: 
                _mappingParameterRepository.Store(variableUId, parameterDTO);
                refreshViewModel.RefreshByMappingType(MappingParameterTranslator.From(parameterDTO.MappingType),
                    parameterDTO.MinValue?.ToString()?? string.Empty, 
                    parameterDTO.MaxValue?.ToString()?? string.Empty,
                    RecalculateEnumValues(enumValues, parameterDTO).ToList());
                return parameterDTO.MappingType;
        }
        /// <summary>
        /// Returns the normalised path so the caller can show what was stored.
        /// </summary>
        public string ChangePath(string path, Guid variableUId)
        {
            // Trailing backslashes and spaces are removed. Example: "A\B\ " becomes "A\B".
            path = path.TrimEnd('\\', ' ');
            var mappingParameter = _mappingParameterRepository.LoadByVariableUniqueId(variableUId) ??
                                   FromVariable(variableUId, _variableManager);
            mappingParameter.Path = path;
            _mappingParameterRepository.Store(variableUId, mappingParameter);
            return path;
        }

        /// <summary>
        /// Takes the range from the smallest and largest supplied numbers. Example: numbers 2, 3, 4
        /// store min 2 and max 4 and refresh the view with "2" and "4".
        /// </summary>
        public void ChangeEnumValues(IEnumerable<(ushort value, string enumValue)> enumValues,
            Guid variableGuid, IVariableTypeFormatter formatter, IRefreshMappingParameterViewModel refreshViewModel)
        {
            var parameterDTO = _mappingParameterRepository.LoadByVariableUniqueId(variableGuid) ??
                               FromVariable(variableGuid, _variableManager);
            // The edit is ignored unless the stored mapping type is enumeration.
            if(parameterDTO.MappingType != MappingTypeEnum.Enumeration)
            {
                return;
            }
            if (parameterDTO.DataType != VariableType.Uint)
            {
                throw new NotSupportedException();
            }
            // Materialised so the texts and numbers come from a single enumeration of the input.
            enumValues = enumValues.ToList();
            parameterDTO.EnumValues = enumValues.Select(pair => pair.enumValue).ToList();
            var values = enumValues.Select(pair => pair.value).ToList();
            // An empty sequence makes Min throw InvalidOperationException, so at least one entry
            // is required.
            var min = values.Min().ToString();
            var max = values.Max().ToString();

            parameterDTO.MinValue = formatter.Parse(min, parameterDTO.DataType);
            parameterDTO.MaxValue = formatter.Parse(max, parameterDTO.DataType);
            _mappingParameterRepository.Store(variableGuid, parameterDTO);

            refreshViewModel.RefreshByEnumValues(min, max);
        }
        /// <summary>
        /// Builds an unsaved mapping with no minimum or maximum from the variable descriptor. A
        /// missing descriptor throws InvalidOperationException, and a non-network variable throws
        /// NotSupportedException.
        /// </summary>
        private static MappingParameter FromVariable(Guid variableUId, IVariableManager variableManager, string? newName = null)
        {
            var generatedVariable = variableManager.GetVariableDescriptor(variableUId) ??
                                    throw new InvalidOperationException();
            if (generatedVariable is not NetworkVariableInfo networkVariableInfo)
            {
                throw new NotSupportedException();
            }
            var type = new DetermineVariableTypeService().DetermineByNetworkVariable(networkVariableInfo);
            // A single default entry is seeded only when the determined type is Int; otherwise the
            // entry list starts empty.
            var enumValues = type == VariableType.Int
                ? new List<string>
                {
                    Resources.DefaultMappingParameterEnumValue
                }
                : Enumerable.Empty<string>();

            return new MappingParameter(newName ?? generatedVariable.NameVariable, generatedVariable.TypeVariable, null, null)
            {
                EnumValues = enumValues.ToList()
            };
        }

        /// <summary>
        /// Pairs each stored text with MinValue plus its index. Example: MinValue 1 with texts A
        /// and B gives (1, A) and (2, B).
        /// </summary>
        private static IEnumerable<(ushort value, string enumValue)> CreateEnumValues(MappingParameter mappingParameter,
            IVariableDescriptor variableDescriptor)
        {
            if (variableDescriptor is not NetworkVariableInfo networkVariableInfo)
            {
                throw new NotSupportedException();
            }

            var type = new DetermineVariableTypeService().DetermineByNetworkVariable(networkVariableInfo);

            // Entries are produced only for Uint-typed network variables whose mapping is an
            // enumeration; in every other case the list is empty.
            if (type != VariableType.Uint || mappingParameter.MappingType != MappingTypeEnum.Enumeration)
            {
                yield break;
            }
            if (mappingParameter.EnumValues.Count == 0)
            {
                // The placeholder entry is numbered 0 regardless of the stored minimum.
                yield return (0, Resources.DefaultMappingParameterEnumValue);
                yield break;
            }

            var minValue = Convert.ToUInt16(mappingParameter.MinValue);
            for (var i = 0; i < mappingParameter.EnumValues.Count; i++)
            {
                yield return ((ushort)(i + minValue), mappingParameter.EnumValues[i]);
            }
        }
    }
}
