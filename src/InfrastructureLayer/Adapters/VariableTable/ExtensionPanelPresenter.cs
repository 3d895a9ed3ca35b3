/*
 * Drives the variable-table side panel that shows one mapping parameter in a property grid.
 * Callers set ParameterComponent first. ShowMappingParameterProperties or ShowEmptyPropeties then
 * replace SelectedMappingParameter with a new MappingParameterViewModel. UpdateViewModel and
 * UpdateMappingTypeCollection act only while the panel is visible and still shows the same
 * variable. Construction registers ListStringDescriptionProvider for List<(ushort, string)>, so
 * the property grid edits that list type with MappingParameterListStringEditor. The presenter also
 * serves the code-page text validator through GetService and returns the current path hints
 * through GetAll.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProgramRelayFBD.MVP;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.Annotations;
using static System.String;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    using Properties = ProgramRelayFBD.Properties.Resources;

    public sealed class ExtensionPanelPresenter : BaseViewModel, IMappingParameterPresenter, IServiceProvider, IValueSource
    {
        /// <summary>
        /// ShowMappingParameterProperties and UpdateViewModel throw InvalidOperationException while
        /// this is null; CreateMappingParameterComponent does not assign it.
        /// </summary>
        public IMappingParameterComponent ParameterComponent { get; set; }

        private readonly IValidateTextByCodePageService _validateTextByCodePage;

        [Bindable(true, BindingDirection.OneWay)]
        public MappingParameterViewModel SelectedMappingParameter
        {
            get => _currentViewModel;
            // Raises PropertyChanged on every assignment, even when the same instance is assigned
            // again.
            set
            {
                _currentViewModel = value;
                OnPropertyChanged(nameof(SelectedMappingParameter));
            }
        }

        /// <summary>
        /// Starts true; while false, UpdateViewModel and UpdateMappingTypeCollection drop incoming
        /// changes.
        /// </summary>
        private bool _panelVisible = true;

        [Bindable(true, BindingDirection.OneWay)]
        public bool PanelVisible
        {
            get => _panelVisible;
            set
            {
                _panelVisible = value;
                OnPropertyChanged(nameof(PanelVisible));
            }
        }

        /// <summary>
        /// Set to the empty view model in the constructor so VariableUId, Paths and EnumValues can
        /// be read before any parameter is shown.
        /// </summary>
        private MappingParameterViewModel _currentViewModel;

        internal ExtensionPanelPresenter(IValidateTextByCodePageService validateTextByCodePage)
        {
            _validateTextByCodePage = validateTextByCodePage ?? throw new ArgumentNullException(nameof(validateTextByCodePage));
            _currentViewModel = MappingParameterViewModel.AsEmpty(this);
            // TypeDescriptor registration is process-wide and keyed on the type rather than on
            // this instance, so a List<(ushort, string)> inspected afterwards gets an editor bound
            // to the presenter registered last.
            TypeDescriptor.AddProvider(new ListStringDescriptionProvider(typeof(List<(ushort number, string value)>), this), typeof(List<(ushort number, string value)>));
        }
        public void ShowMappingParameterProperties(
             [CanBeNull] MappingParameter parameterData,
            Guid variableUId,
            VariableType variableType,
            IEnumerable<string> pathHints,
            IEnumerable<(ushort Value, string Text)> enumValues)
        {
            if (ParameterComponent == null)
            {
                throw new InvalidOperationException();
            }

            // A null parameter gives the empty view model; otherwise the path hints and enum
            // values are stored in the new view model, where UpdateViewModel later reuses them.
            SelectedMappingParameter = parameterData == null ? MappingParameterViewModel.AsEmpty(this) : CreateViewModel(parameterData, ParameterComponent, variableUId, pathHints, enumValues);
        }
        public void ShowEmptyPropeties()
        {
            SelectedMappingParameter = MappingParameterViewModel.AsEmpty(this);
        }

        public void UpdateViewModel(MappingParameter parameter, Guid variableUId)
        {
            // This check runs before the ParameterComponent check, so a hidden panel or a
            // different variable returns quietly instead of throwing.
            if (!_panelVisible || _currentViewModel.VariableUId != variableUId)
            {
                return;
            }

            if (ParameterComponent == null)
            {
                throw new InvalidOperationException();
            }

            // Rebuilds the view model and carries over the previous Paths and EnumValues, because
            // this call supplies only the parameter.
            SelectedMappingParameter = CreateViewModel(parameter, ParameterComponent, variableUId, _currentViewModel.Paths, _currentViewModel.EnumValues);
        }

        public void UpdateMappingTypeCollection(VariableType variableType, Guid variableUId)
        {
            if (!_panelVisible || _currentViewModel.VariableUId != variableUId)
            {
                return;
            }
            // Replaces only the mapping-type list and leaves the other fields of the current view
            // model as they are; throws NotSupportedException for types other than Type5 and
            // Type6.
            _currentViewModel.SupportedMappingTypes = GetSupportedMappingTypesByVariableType(variableType);
        }

        public bool ShowDefaultValueErrorDialog(string variableName, string newDefaultValue)
        {
            var result = Owen.ExternalInterfaces.MessageBoxEx.Show(
                    string.Format(Properties.VariableTable_DefaultValueInInvalidRange, variableName, newDefaultValue),
                    Properties.AppTitle,
                    System.Windows.Forms.MessageBoxButtons.YesNo,
                    OwenSystemImages.Exclamation,
                    null,
                    null);
            // True only when the user picks Yes.
            return result == System.Windows.Forms.DialogResult.Yes;
        }

        public IEnumerable<string> GetAll()
        {
            return SelectedMappingParameter.Paths;
        }

        private static MappingType[] GetSupportedMappingTypesByVariableType(VariableType variableType)
        {
            // Type5 allows Decimal, Hex, Binary and Enum; Type6 allows only String. Any other type
            // throws, which also makes CreateViewModel throw for a parameter with such a DataType.
            switch (variableType)
            {
                case VariableType.Type5:
                    return new[] { MappingType.Decimal, MappingType.Hex, MappingType.Binary, MappingType.Enum };
                case VariableType.Type6:
                    return new MappingType[] { MappingType.String };
                default:
                    throw new NotSupportedException();
            }
        }
        private MappingParameterViewModel CreateViewModel(
            MappingParameter parameterData,
            IMappingParameterComponent component,
            Guid variableUId,
            IEnumerable<string> paths,
            IEnumerable<(ushort Value, string Text)> enumValues)
        {
            // Each field pairs the parameter's value with a default: empty strings for name,
            // limits and path, Yes for visibility and editability, false for archiving, Decimal
            // for mapping type. A null MinValue or MaxValue stays null through ?. instead of
            // becoming text.
            return new MappingParameterViewModel(
                  new ValueWithDefault<string>(parameterData.Name, Empty),
                  new ValueWithDefault<string>(parameterData.MinValue?.ToString(), Empty),
                  new ValueWithDefault<string>(parameterData.MaxValue?.ToString(), Empty),
                  new ValueWithDefault<Visibility>(parameterData.IsVisible ? Visibility.Yes : Visibility.No, Visibility.Yes),
                  new ValueWithDefault<Editable>(parameterData.IsEditable ? Editable.Yes : Editable.No, Editable.Yes),
                  new ValueWithDefault<bool>(parameterData.IsArchivable, false),
                  new ValueWithDefault<MappingType>(MappingParameterTranslator.From(parameterData.MappingType), MappingType.Decimal),
                  new ValueWithDefault<string>(parameterData.Path, Empty),
                  component,
                  variableUId,
                  GetSupportedMappingTypesByVariableType(parameterData.DataType),
                  paths,
                  enumValues,
                  this
                  );
        }

        public object GetService(Type serviceType)
        {
            // IsAssignableFrom matches the validator interface and any type it converts to, such
            // as object; any other request throws NotSupportedException rather than returning
            // null.
            if (serviceType.IsAssignableFrom(typeof(IValidateTextByCodePageService)))
            {
                return _validateTextByCodePage;
            }

            throw new NotSupportedException();
        }

        internal MappingParameterComponent CreateMappingParameterComponent(IMappingParameterRepository mappingParameterRepository, IVariableManager variableManager)
        {
            // The component shares this presenter and its validator, but the caller still has to
            // assign it to ParameterComponent.
            return new MappingParameterComponent(this, mappingParameterRepository, variableManager, _validateTextByCodePage);
        }
    }
}
