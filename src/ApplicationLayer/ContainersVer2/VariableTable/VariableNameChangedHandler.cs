/*
 * Reacts to name changes of local and remote variables. Each handler finds the variable by id,
 * updates its panel node text and retitles the diagram elements on the active layer that reference
 * that exact variable object. It then refreshes the views and republishes the change as a message
 * on the event aggregator. Both handlers return silently when no matching variable exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;
using Nevron.Diagram;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Events;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable
{
    internal sealed class VariableNameChangedHandler
        : IDomainEventHandler<VariableNameChangedEvent>,
        IDomainEventHandler<RemoteVariableNameChangedEvent>
    {
        private readonly IUpdateVariablePanelNodeService _updateVariablePanelNode;
        private readonly DrawingDocument _projectDocument;
        private readonly IEventAggregator _eventAggregator;
        private readonly IVariableManager _variableManager;

        public VariableNameChangedHandler(IUpdateVariablePanelNodeService updateVariablePanelNode,
            DrawingDocument projectDocument,
            IEventAggregator eventAggregator, IVariableManager variableManager)
        {
            _updateVariablePanelNode = updateVariablePanelNode;
            // Only the drawing document is checked for null here; the other services are stored as
            // given.
            _projectDocument = projectDocument ?? throw new ArgumentNullException(nameof(projectDocument));
            _eventAggregator = eventAggregator;
            _variableManager = variableManager;
        }

        public void Handle(VariableNameChangedEvent @event)
        {
            // SingleOrDefault throws InvalidOperationException if two variables share the id.
            var variableInfo = _variableManager.GetVariables()
                .SingleOrDefault(vi => vi.UniqueId == @event.VariableInfoGuid);
            if (variableInfo == null)
            {
                return;
            }
            _updateVariablePanelNode.UpdateNodeTextByVariable(variableInfo);

            var allElements = GetElementsByVariableInfo(variableInfo);

            foreach (var element in allElements)
            {
                element.Title = variableInfo.NameVariable;
            }

            // Views are refreshed once, after all titles have changed.
            _projectDocument.SmartRefreshAllViews();
            // The message carries the variable's current name rather than a name taken from the
            // domain event.
            _eventAggregator.Publish(new ProgramRelayFbd.Messages.Events.VariableNameChangedEvent(variableInfo.NameVariable, 
                variableInfo.UniqueId));
        }

        public void Handle(RemoteVariableNameChangedEvent @event)
        {
            // Only RemoteNetworkVariableInfo entries are searched, so a local variable with the
            // same id is ignored.
            var variableInfo = _variableManager
                .GetVariables()
                .OfType<RemoteNetworkVariableInfo>()
                .SingleOrDefault(vi => vi.UniqueId == @event.VariableUniqueId);

            if (variableInfo == null)
            {
                return;
            }
            _updateVariablePanelNode.UpdateNodeTextByVariable(variableInfo);

            var allElements = GetElementsByVariableInfo(variableInfo);

            foreach (var element in allElements)
            {
                element.Title = variableInfo.NameVariable;
            }

            _projectDocument.SmartRefreshAllViews();
            // The remote message adds the variable model id from the event and the device id from
            // the variable's own model.
            _eventAggregator.Publish(new ProgramRelayFbd.Messages.Events.RemoteVariableNameChangedEvent(variableInfo.NameVariable, 
                variableInfo.UniqueId, @event.VariableModelUniqueId, variableInfo.VariableModel.DeviceModelInfo.UniqueId));
        }

        /// <summary>
        /// Matches only ElementNetReading and ElementVariable nodes on the active layer, by
        /// reference identity. An element holding a different but equal descriptor object, or an
        /// element on another layer, keeps its old title.
        /// </summary>
        private IEnumerable<Element> GetElementsByVariableInfo(BaseVariableInfo variableInfo)
        {
            return _projectDocument.ActiveLayer.Nodes
                .OfType<Element>()
                .Where(item => item is ElementNetReading or ElementVariable)
                .Where(item =>
                    item is IVariableDescriptorContainer vdc &&
                    vdc.GetVariableDescriptors().Any(v => ReferenceEquals(v, variableInfo)));
        }
    }
}
