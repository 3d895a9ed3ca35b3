/*
 * Each Handle finds the renamed variable by its id in the variable manager and passes it to
 * Rename. Rename updates the variables panel first, then retitles the matching elements on the
 * diagram, and refreshes the views once at the end. If the id matches no variable, nothing is
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Events;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    /// <summary>
    /// Reacts to local and remote variable renames of a project without containers. It updates the
    /// panel node, retitles the diagram elements bound to the variable and redraws.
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
            // SingleOrDefault returns null when no variable has the id, and Rename then returns at
            // once; two variables with the same id would make it throw.
            Rename(_variableManager.GetVariables().SingleOrDefault(vi => vi.UniqueId == @event.VariableInfoGuid));
        }

        public void Handle(RemoteVariableNameChangedEvent @event)
        {
            // Only remote network variables are searched here, so a remote event never renames a
            // local variable that shares the id.
            Rename(_variableManager.GetVariables().OfType<RemoteNetworkVariableInfo>().SingleOrDefault(vi => vi.UniqueId == @event.VariableUniqueId));
        }

        private void Rename(BaseVariableInfo variableInfo)
        {
            if (variableInfo == null)
            {
                return;
            }
            _updateVariablePanelNode.UpdateNodeTextByVariable(variableInfo);

            foreach (var element in GetElementsByVariableInfo(variableInfo))
            {
                // The title takes the name the variable holds now, as read from the variable
                // object, not a value carried by the event.
                element.Title = variableInfo.NameVariable;
            }

            _projectDocument.SmartRefreshAllViews();
        }

        private IEnumerable<Element> GetElementsByVariableInfo(BaseVariableInfo variableInfo)
        {
            // Only ElementNetReading and ElementVariable nodes of the active layer are looked at,
            // and they match by reference to the same variable object, so an element holding an
            // equal but distinct instance is not retitled.
            return _projectDocument.ActiveLayer.Nodes
                .OfType<Element>()
                .Where(item => item is ElementNetReading or ElementVariable)
                .Where(item =>
                    item is IVariableDescriptorContainer vdc &&
                    vdc.GetVariableDescriptors().Any(v => ReferenceEquals(v, variableInfo)));
        }
    }
}
