using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Events;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    /// <summary>
    /// Reacts to local and remote variable renames of a project without containers: updates the panel node and retitles
    /// the diagram elements bound to the variable.
    /// </summary>
    internal sealed class VariableNameChangedHandler
        : IDomainEventHandler<VariableNameChangedEvent>,
        IDomainEventHandler<RemoteVariableNameChangedEvent>
    {
        private readonly IUpdateVariablePanelNodeService _updateVariablePanelNode;
        private readonly DrawingDocument _projectDocument;
        private readonly IVariableManager _variableManager;

        public VariableNameChangedHandler(IUpdateVariablePanelNodeService updateVariablePanelNode,
            DrawingDocument projectDocument, IVariableManager variableManager)
        {
            _updateVariablePanelNode = updateVariablePanelNode;
            _projectDocument = projectDocument ?? throw new ArgumentNullException(nameof(projectDocument));
            _variableManager = variableManager;
        }

        public void Handle(VariableNameChangedEvent @event)
        {
            Rename(_variableManager.GetVariables().SingleOrDefault(vi => vi.UniqueId == @event.VariableInfoGuid));
        }

        public void Handle(RemoteVariableNameChangedEvent @event)
        {
            Rename(_variableManager.GetVariables().OfType<RemoteNetworkVariableInfo>().SingleOrDefault(vi => vi.UniqueId == @event.VariableUniqueId));
        }

        private void Rename(BaseVariableInfo variableInfo)
        {
            if (variableInfo == null)
                return;
            _updateVariablePanelNode.UpdateNodeTextByVariable(variableInfo);

            // Only reading and variable elements of the active layer that hold this very descriptor are retitled.
            var elements = _projectDocument.ActiveLayer.Nodes
                .OfType<Element>()
                .Where(item => item is ElementNetReading or ElementVariable)
                .Where(item => item is IVariableDescriptorContainer vdc &&
                    vdc.GetVariableDescriptors().Any(v => ReferenceEquals(v, variableInfo)));
            foreach (var element in elements)
                element.Title = variableInfo.NameVariable;

            _projectDocument.SmartRefreshAllViews();
        }
    }
}
