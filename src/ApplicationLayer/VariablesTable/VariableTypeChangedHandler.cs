using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Events;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    /// <summary>
    /// Reacts to local and remote variable type changes of a project without containers: records an undo step, retypes
    /// the bound elements and their ports and marks the program for rebuild.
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

        /// <summary>An unknown or unnamed variable is left alone: no undo step, no element update.</summary>
        private void Retype(BaseVariableInfo variableInfo, VariableType oldValue, VariableType newValue)
        {
            if (variableInfo == null || string.IsNullOrEmpty(variableInfo.NameVariable))
                return;

            var allElements = variableInfo
                .GetReadVariables()
                .Concat(Enumerable.Repeat(variableInfo.WritingElement, 1))
                .Where(item => item != null)
                .ToList();

            // Replaying an undo or redo does not record a second step.
            if (_drawingDocument.GetServiceOfType(typeof(HistoryManager)) is HistoryManager historyService &&
                historyService.Recorded)
            {
                historyService.Record(new VariableTypeChangedAction(variableInfo, oldValue, newValue, this));
            }

            if (allElements.Count > 0)
            {
                foreach (var element in allElements)
                {
                    element.OnVariableTypeChanged(variableInfo.TypeVariable);
                    foreach (PortConnection port in element.Ports)
                        port.TypeLine = variableInfo.TypeVariable;
                }
                _drawingDocument.SmartRefreshAllViews();
            }

            _updateVariablePanelNode.UpdateNodeImageByVariable(variableInfo);
            _drawingDocument.SetNeedUpdateProgram();
        }
    }
}
