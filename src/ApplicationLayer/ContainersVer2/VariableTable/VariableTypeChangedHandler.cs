/*
 * Reacts to type changes of local and remote variables. Each handler finds the variable by id and
 * skips unnamed ones. It collects the elements that read the variable plus its writing element and
 * records an undo action when history recording is on. It then retypes those elements and their
 * port lines, updates the panel image, marks the program for update and publishes a message. The
 * local handler publishes the variable's current type; the remote handler publishes the new type
 * carried by the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;
using Nevron.Diagram;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Events;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable
{
    internal sealed class VariableTypeChangedHandler
        : IDomainEventHandler<VariableTypeChangedEvent>,
        IDomainEventHandler<RemoteVariableTypeChangedEvent>
    {
        private readonly IUpdateVariablePanelNodeService _updateVariablePanelNode;
        private readonly DrawingDocument _drawingDocument;
        private readonly IEventAggregator _eventAggregator;
        private readonly IVariableManager _variableManager;

        public VariableTypeChangedHandler(DrawingDocument drawingDocument,
            IUpdateVariablePanelNodeService updateVariablePanelNode, IEventAggregator eventAggregator,
            IVariableManager variableManager)
        {
            // Only the drawing document is checked for null; the other services are stored as
            // given.
            _drawingDocument = drawingDocument ?? throw new ArgumentNullException(nameof(drawingDocument));
            _updateVariablePanelNode = updateVariablePanelNode;
            _eventAggregator = eventAggregator;
            _variableManager = variableManager;
        }

        public void Handle(VariableTypeChangedEvent @event)
        {
            // SingleOrDefault throws InvalidOperationException if two variables share the id.
            var variableInfo = _variableManager.GetVariables()
                .SingleOrDefault(vi => vi.UniqueId == @event.VariableInfoGuid);
            if (variableInfo == null)
                return;
            // An unnamed variable gets no history entry, element update, program mark or message.
            if (string.IsNullOrEmpty(variableInfo.NameVariable))
                return;

            // The writing element is appended as a one-item sequence and dropped by the null
            // filter when the variable has none.
            var allElements = variableInfo
                .GetReadVariables()
                .Concat(Enumerable.Repeat(variableInfo.WritingElement, 1))
                .Where(item => item != null)
                .ToList();

            // History is recorded only when the document provides a HistoryManager that is
            // currently recording. The action keeps the old and new types from the event and a
            // reference to this handler.
            if (_drawingDocument.GetServiceOfType(typeof(HistoryManager)) is HistoryManager historyService &&
                historyService.Recorded)
            {
                historyService.Record(new VariableTypeChangedAction(variableInfo, @event.OldValue, @event.NewValue, this));
            }

            // Views are refreshed only when at least one element was retyped.
            if (allElements.Count > 0)
            {
                UpdateVariableElementsPortType(allElements, variableInfo.TypeVariable);
                _drawingDocument.SmartRefreshAllViews();
            }

            _updateVariablePanelNode.UpdateNodeImageByVariable(variableInfo);
            // The program is marked for update even when no element uses the variable.
            _drawingDocument.SetNeedUpdateProgram();
            _eventAggregator.Publish(new ProgramRelayFbd.Messages.Events.VariableTypeChangedEvent(variableInfo.TypeVariable.To(),
                variableInfo.UniqueId));
        }

        public void Handle(RemoteVariableTypeChangedEvent @event)
        {
            
            // Only RemoteNetworkVariableInfo entries are searched for the id.
            var variableInfo = _variableManager
                .GetVariables()
                .OfType<RemoteNetworkVariableInfo>()
                .SingleOrDefault(vi => vi.UniqueId == @event.VariableInfoGuid);
            if (variableInfo == null)
                return;
            if (string.IsNullOrEmpty(variableInfo.NameVariable))
                return;

            var allElements = variableInfo
                .GetReadVariables()
                .Concat(Enumerable.Repeat(variableInfo.WritingElement, 1))
                .Where(item => item != null)
                .ToList();

            if (_drawingDocument.GetServiceOfType(typeof(HistoryManager)) is HistoryManager historyService &&
                historyService.Recorded)
            {
                historyService.Record(new VariableTypeChangedAction(variableInfo, @event.OldValue, @event.NewValue, this));
            }

            if (allElements.Count > 0)
            {
                UpdateVariableElementsPortType(allElements, variableInfo.TypeVariable);
                _drawingDocument.SmartRefreshAllViews();
            }

            _updateVariablePanelNode.UpdateNodeImageByVariable(variableInfo);
            _drawingDocument.SetNeedUpdateProgram();
            // Unlike the local handler, the type is taken from the event's NewValue, and both ids
            // come from the event. The device id comes from the variable's model.
            _eventAggregator.Publish(new ProgramRelayFbd.Messages.Events.RemoteVariableTypeChangedEvent(@event.NewValue.To(), 
                @event.VariableInfoGuid, @event.VariableModelGuid, variableInfo.VariableModel.DeviceModelInfo.UniqueId));
        }

        /// <summary>
        /// Each element is told about the new type first, and then every one of its ports has its
        /// line type set to match.
        /// </summary>
        private static void UpdateVariableElementsPortType(IEnumerable<Element> elements, VariableType variableType)
        {
            foreach (var element in elements)
            {
                element.OnVariableTypeChanged(variableType);
                foreach (PortConnection port in element.Ports)
                {
                    port.TypeLine = variableType;
                }
            }
        }
    }
}
