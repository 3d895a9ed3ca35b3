/*
 * Each Handle finds the variable by its id and passes it to Retype with the event's old and new
 * types. Retype collects every element that reads the variable, plus its writing element. It
 * records an undo action when history is recording, then retypes those elements and all their
 * ports. Finally it updates the panel image and flags the program for rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Events;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    /// <summary>
    /// Reacts to local and remote variable type changes of a project without containers. It records
    /// an undo step, retypes the bound elements and their ports and marks the program for rebuild.
    /// </summary>
    internal sealed class VariableTypeChangedHandler
        : IDomainEventHandler<VariableTypeChangedEvent>,
        IDomainEventHandler<RemoteVariableTypeChangedEvent>
    {
        private readonly IUpdateVariablePanelNodeService _updateVariablePanelNode;
        private readonly DrawingDocument _drawingDocument;
        private readonly IVariableManager _variableManager;

        public VariableTypeChangedHandler(DrawingDocument drawingDocument,
            IUpdateVariablePanelNodeService updateVariablePanelNode, IVariableManager variableManager)
        {
            _drawingDocument = drawingDocument ?? throw new ArgumentNullException(nameof(drawingDocument));
            _updateVariablePanelNode = updateVariablePanelNode;
            _variableManager = variableManager;
        }

        public void Handle(VariableTypeChangedEvent @event)
        {
            Retype(_variableManager.GetVariables().SingleOrDefault(vi => vi.UniqueId == @event.VariableInfoGuid),
                @event.OldValue, @event.NewValue);
        }

        public void Handle(RemoteVariableTypeChangedEvent @event)
        {
            Retype(_variableManager.GetVariables().OfType<RemoteNetworkVariableInfo>().SingleOrDefault(vi => vi.UniqueId == @event.VariableInfoGuid),
                @event.OldValue, @event.NewValue);
        }

        private void Retype(BaseVariableInfo variableInfo, VariableType oldValue, VariableType newValue)
        {
            if (variableInfo == null)
                return;
            // A variable without a name is skipped entirely, so there is no undo step, no panel
            // update and no rebuild flag.
            if (string.IsNullOrEmpty(variableInfo.NameVariable))
                return;

            // The writing element may be null and is dropped by the filter; for example, a
            // variable read by two elements and written by none gives a list of two.
            var allElements = variableInfo
                .GetReadVariables()
                .Concat(Enumerable.Repeat(variableInfo.WritingElement, 1))
                .Where(item => item != null)
                .ToList();

            // The undo action is recorded only when the document provides a HistoryManager and
            // that manager is currently recording.
            if (_drawingDocument.GetServiceOfType(typeof(HistoryManager)) is HistoryManager historyService &&
                historyService.Recorded)
            {
                historyService.Record(new VariableTypeChangedAction(variableInfo, oldValue, newValue, this));
            }

            // The views are refreshed only when some element changed, but the panel image and the
            // rebuild flag below are always updated.
            if (allElements.Count > 0)
            {
                // Elements and ports take the variable's current TypeVariable, not the newValue
                // carried by the event.
                UpdateVariableElementsPortType(allElements, variableInfo.TypeVariable);
                _drawingDocument.SmartRefreshAllViews();
            }

            _updateVariablePanelNode.UpdateNodeImageByVariable(variableInfo);
            _drawingDocument.SetNeedUpdateProgram();
        }

        private static void UpdateVariableElementsPortType(IEnumerable<Element> elements, VariableType variableType)
        {
            foreach (var element in elements)
            {
                // Each element is told about the new type before every one of its ports gets the
                // same line type.
                element.OnVariableTypeChanged(variableType);
                foreach (PortConnection port in element.Ports)
                {
                    port.TypeLine = variableType;
                }
            }
        }
    }
}
