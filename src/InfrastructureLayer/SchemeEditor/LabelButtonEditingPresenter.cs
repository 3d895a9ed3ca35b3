/*
 * Pairs the default variables table page factory with a presenter that edits which variable a
 * label button refers to. The presenter takes its starting variable from the bound container's
 * first descriptor. It replaces that variable through the select-variable dialog, raising a Value
 * change each time.
 */
using ProgramRelayFBD.MVP;
using System;
using System.Linq;

using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.SchemeEditor
{
    internal sealed class DefaultTablePagesFactory : BaseTablePagesFactory
    {
        public DefaultTablePagesFactory(Adapters.FormPresenter mainPresenter, DomainLayer.IProjectSettingsModelRepository projectSettingsModelRepo) 
            : base(mainPresenter, projectSettingsModelRepo)
        {
        }

        public override System.Collections.Generic.IEnumerable<IVariablesTablePage> Create(DrawingDocument drawing)
        {
            // The page factory is made for the given drawing, and the pages are always full rather
            // than selection-only.
            var pageFactory = MainPresenter.CreateVariablePageFactory(drawing);
            return GetStandartPageCollection(pageFactory, drawing, false);
        }
    }

    internal sealed class LabelButtonEditingPresenter : BaseViewModel, ILabelButtonEditingPresenter
    {
        private readonly ApplicationLayer.ISelectVariableService _selectVariableService;
        private readonly BaseTablePagesFactory _tablePagesFactory;

        private IVariableDescriptorContainer _variableDescriptorContainer;

        /// <summary>
        /// Starts as the empty variable, but binding a container with no descriptors sets it to
        /// null, which Text shows as an empty name.
        /// </summary>
        private IVariableDescriptor _value = EmptyVariableInfo.Instance;

        public LabelButtonEditingPresenter(ApplicationLayer.ISelectVariableService selectVariableService, BaseTablePagesFactory tablePagesFactory)
        {
            _selectVariableService = selectVariableService;
            _tablePagesFactory = tablePagesFactory;
        }

        public IVariableDescriptor Value => _value;

        public object DataBoundItem
        {
            get => _variableDescriptorContainer;
            set
            {
                // Any value that is not an IVariableDescriptorContainer raises
                // ArgumentNullException, not only null.
                _variableDescriptorContainer = value as IVariableDescriptorContainer ?? throw new ArgumentNullException(nameof(value));
                _value = _variableDescriptorContainer.GetVariableDescriptors().ElementAtOrDefault(0);
                OnPropertyChanged(nameof(Value));
            }
        }

        public string Text => _value?.NameVariable ?? string.Empty;

        public void SelectNewValue()
        {
            try
            {
                // An OperationCanceledException from the selection is swallowed, which leaves the
                // current value in place and raises no change.
                var selectedVariable = _selectVariableService.SelectVariableFromCurrentDocument(null, Resources.String419, null, _tablePagesFactory);

                _value = selectedVariable.InfoVariable;
                OnPropertyChanged(nameof(Value));
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
