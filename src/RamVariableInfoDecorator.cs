/*
 * Exposes a variable held in RAM as editable columns of an NDataGridView: name, type, retain flag,
 * default value, a used-in-project text and comment. Setters write through to the wrapped
 * BaseVariableInfo and set IsModified; type and retain changes first pass
 * CanChangeVariableInfoType or CanSetRetain with the grid as owner. Toggling retain also makes the
 * DefaultValue cell of the grid's current row editable or read-only, and FilterByString searches
 * the default value only while the variable is retained.
 */
using Owen.ExternalInterfaces;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces.TypeConverters;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using Resources = ProgramRelayFBD.Properties.Resources;

namespace ProgramRelayFBD
{
    internal sealed class RamVariableInfoDecorator : VariableInfoBaseDecorator
    {
        internal const string IsRetainProperty = "IsRetain";

        internal const string IsAccessToVariableProperty = "IsAccessToVariable";

        private readonly NDataGridView _dataGrid;
        private readonly IVariableReferenceService _variableReferenceService;

        private readonly BaseVariableInfo _infoVariable;

        [Browsable(false)]
        public override BaseVariableInfo InfoVariable
        {
            get { return _infoVariable; }
        }

        public string NameVariable
        {
            get
            {
                return _infoVariable.NameVariable;
            }
            set
            {
                // Unchanged, blank or refused names are ignored.
                if (string.Equals(_infoVariable.NameVariable, value, StringComparison.CurrentCulture) || string.IsNullOrWhiteSpace(value) || !OnNameVariableChanging(value))
                    return;

                _infoVariable.NameVariable = value;
                OnNameVariableChanged();
                IsModified = true;
            }
        }

        [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
        public VariableType TypeVariable
        {
            get
            {
                return _infoVariable.TypeVariable;
            }
            set
            {
                // Unlike the network decorator no type is refused here beyond what
                // CanChangeVariableInfoType decides.
                if (!CanChangeVariableInfoType(value, _variableReferenceService, _dataGrid))
                    return;

                _infoVariable.TypeVariable = value;
                IsModified = true;
            }
        }

        [MyCategory("String55")]
        [MyDisplayName("String346")]
        [MyDescription("String347")]
        [BrowsableOfRetain]
        [TypeConverter(typeof(BooleanConverter))]
        public bool IsRetain
        {
            get
            {
                return _infoVariable.IsRetain;
            }
            set
            {
                // An unchanged value returns before CanSetRetain, so no check is run for a no-op.
                if (_infoVariable.IsRetain == value)
                    return;

                if (!CanSetRetain(_variableReferenceService, _dataGrid))
                    return;

                _infoVariable.IsRetain = value;
                IsModified = true;

                // The flag is saved before the grid is touched, so a grid with no current row
                // still keeps the change.
                var currentRow = _dataGrid.CurrentRow;

                if(currentRow == null)
                    return;

                // Looks the cell up by column name, so the grid needs a column named DefaultValue;
                // a default value is editable only while the variable is retained, and
                // InvalidateCell repaints the cell with its new state.
                var defaultValueCell = currentRow.Cells[nameof(DefaultValue)];
                
                defaultValueCell.ReadOnly = !value;
                _dataGrid.InvalidateCell(defaultValueCell);
            }
        }

        [MyDisplayName("String260")]
        [MyDescription("String261")]
        public object DefaultValue
        {
            get
            {
                return _infoVariable.DefaultValue.Value;
            }
            set
            {
                // A value SetValue rejects throws OverflowException with the allowed range; no
                // domain event is raised here, unlike the network decorator.
                if (!_infoVariable.DefaultValue.SetValue(value))
                    throw new OverflowException(Resources.String173 + "<br/><br/>" + string.Format(Resources.String331, ValuePropertyEx.GetRangeToString(_infoVariable.DefaultValue)));

                IsModified = true;
            }
        }

        [MyDisplayName("String544")]
        public string IsUsedAsString
        {
            get
            {
                // Shows Resources.No for an unused variable and String175 otherwise.
                if (!_infoVariable.IsUsedInProject)
                    return Resources.No;

                return Resources.String175;
            }
        }

        [MyDisplayName("String46")]
        public string Comment
        {
            get { return _infoVariable.Comment; }
            set
            {
                if (string.Equals(_infoVariable.Comment, value, StringComparison.CurrentCulture))
                    return;

                _infoVariable.Comment = value;
                IsModified = true;
            }
        }

        internal RamVariableInfoDecorator(BaseVariableInfo info, NDataGridView dataGrid, IVariableReferenceService variableReferenceService)
        {
            _dataGrid = dataGrid;
            _variableReferenceService = variableReferenceService;
            
            _infoVariable = info;
        }

        internal override bool FilterByString(string criteria)
        {
            // An unnamed variable matches nothing.
            if (string.IsNullOrEmpty(InfoVariable.NameVariable))
                return false;

            bool filteredByName = base.FilterByString(criteria);

            bool filteredByDefaultValue = false;

            // The default value counts as a match only when it is set and the variable is
            // retained, the same condition under which the IsRetain setter makes its cell
            // editable.
            if (DefaultValue != null && IsRetain)
                filteredByDefaultValue = FilterValue(DefaultValue.ToString(), criteria);

            if (filteredByDefaultValue)
                _filteredByProperties.Add(nameof(DefaultValue));

            return filteredByName || filteredByDefaultValue;
        }
    }
}
