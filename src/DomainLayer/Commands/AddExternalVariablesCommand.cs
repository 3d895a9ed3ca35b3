/*
 * Places a variable element beside each macro port whose element id is a key in the supplied
 * dictionary, and wires the element to that port. Progress advances by one step per port. The
 * ports are filtered before progress is reset, so the progress total equals the number of ports
 * that will be connected. Each element is created at the origin, then moved next to its port. It
 * is added to the active layer before the connection is made.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.General.Interfaces;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Macroes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.Commands
{
    public class AddExternalVariablesCommand : IReplaceLogicWithMacroCommand
    {
        private readonly Dictionary<Guid, BaseVariableInfo> _variableDictionary;
        private readonly float _xElementMargin;

        public AddExternalVariablesCommand(Dictionary<Guid, BaseVariableInfo> variableDictionary, float xElementMargin)
        {
            _variableDictionary = variableDictionary;
            _xElementMargin = xElementMargin;
        }

        public void Excecute(DrawingDocument document, ElementMacro element, IProgressHost<int> progress)
        {
            var connectors = element.Ports.Nodes.OfType<PortConnection>().Where(p => _variableDictionary.ContainsKey(p.UniqueIdElement)).ToList();
            progress.Reset(Properties.Resources.ConnectingVariables, connectors.Count);
            foreach (var connector in connectors)
            {
                // The flag is the opposite of the port type: a macro port of type Output gets an
                // input variable element, and any other port type gets an output one.
                bool isInput = connector.TypePort == PortType.Output;
                var variable = _variableDictionary[connector.UniqueIdElement];
                CreateVariableConnection(document, variable, connector, isInput);
                progress.Report(progress.Value + 1);
            }
        }

        private void CreateVariableConnection(DrawingDocument document, BaseVariableInfo variable, PortConnection elementPort, bool isInput)
        {
            var element = VariableElementFactory.Instance.CreateVariableElement(variable, isInput, new NPointF(0, 0));
            // The bounds are read while the element still sits at the origin, and they clamp the
            // placement computed below.
            var boundRect = element.GetRectMove(document);
            // An input goes the margin to the right of the port, but never past boundRect.Right
            // minus its width. An output ends the margin to the left of the port, but never starts
            // left of boundRect.X. Example: port X 100, margin 20, width 40, Right 110 gives
            // min(120, 70) = 70 for an input. Both cases shift Y up by 2.5 from the port.
            element.Location = isInput
                               ? new(Math.Min(elementPort.Location.X + _xElementMargin, boundRect.Right - element.Width), elementPort.Location.Y - 2.5f)
                               : new(Math.Max(elementPort.Location.X - element.Width - _xElementMargin, boundRect.X), elementPort.Location.Y - 2.5f);
            document.ActiveLayer.AddChild(element);
            // The element must already be in the layer when Connect is called, and its first port
            // is used as the only connection point.
            document.Connect(elementPort, element.Ports.Nodes.OfType<PortConnection>().First(), Connector.Factory);
        }
    }
}
