/*
 * Rebuilds the diagram's input and output elements when the new device's I/O descriptions differ
 * from those of the device read at construction. Inside one unrecorded action, ResolveInputOutput
 * removes each element with no matching description, or whose matching description has a different
 * index, and stores the latter's connections in _restoreDictionary. New elements with those titles
 * are created first, ReplaceElement then moves them into place, copies properties and reconnects
 * them, the remaining new descriptions are created, and fonts are evened out.
 */
namespace ProgramRelayFBD.DomainLayer
{
    using Owen.ExternalInterfaces;
    using ProgramRelayFBD.DomainLayer.Factories;
    using ProgramRelayFBD.DomainLayer.Interfaces;
    using Nevron.Diagram;
    using Nevron.GraphicsCore;
    using System;
    using System.Collections.Generic;
    using Owen.ProgrammableRelay;
    using System.Linq;
    using ProgramRelayFBD.Elements.DynamicElements;
    using Nevron.Dom;
    using Owen.ExternalInterfaces.Interfaces;

    public class InputOutputRule : IChangeTargetPlatformRule
    {
        readonly DrawingDocument _project;
        readonly DeviceDescription _oldDescription;
        /// <summary>
        /// Key is a removed element; each value tuple holds the old connector, the shape at its
        /// other end and the UniqueId of that shape's port.
        /// </summary>
        readonly Dictionary<Element, IEnumerable<(NRoutableConnector, NShape, Guid)>> _restoreDictionary;
        /// <summary>
        /// Lazy, so the factory is built only when Run finds a change.
        /// </summary>
        readonly Lazy<ExtendedInputOutputDeviceFactory> _extendedFactory;

        public InputOutputRule(DrawingDocument project, IDeviceDescriptor descriptionContainer, Lazy<ExtendedInputOutputDeviceFactory> factory)
        {
            this._extendedFactory = factory;
            this._project = project;
            // The old description is read once here, so every Run compares against the device as
            // it was at construction.
            this._oldDescription = descriptionContainer.GetDeviceDescription();
            this._restoreDictionary = new Dictionary<Element, IEnumerable<(NRoutableConnector, NShape, Guid)>>();
        }

        public void Run(DeviceDescription deviceDescription)
        {
            if (!InOutDescriptionsChanged(deviceDescription, this._oldDescription))
            {
                return;
            }

            this._project.RunUnrecordedAction(() =>
            {
                // Inputs and outputs both fill _restoreDictionary, whose keys are used next.
                var newInputs = this.ResolveInputOutput<InputDynamicElement>(deviceDescription.InputDescriptions, this._project, this._oldDescription.InputDescriptions).ToList();
                var newOutputs = this.ResolveInputOutput<OutputDynamicElement>(deviceDescription.OutputDescriptions, this._project, this._oldDescription.OutputDescriptions).ToList();

                var restoreDictionaryTitles = this._restoreDictionary.Keys.Select(k => k.Title).ToList();

                // New descriptions whose titles match removed elements are created before any
                // replacement, so ReplaceElement can find its counterpart.
                var newInputsWithExistTitle = newInputs.Where(i => restoreDictionaryTitles.Contains(i.Title)).ToList();
                var newOutputsWithExistTitle = newOutputs.Where(i => restoreDictionaryTitles.Contains(i.Title)).ToList();

                CreateNewInputsOutputs(newInputsWithExistTitle, newOutputsWithExistTitle, this._project, this._extendedFactory.Value);

                // All replacement elements already exist at this point, so a connection between
                // two moved pins can find the new output at the other end.
                foreach (var element in this._restoreDictionary.Keys)
                {
                    ReplaceElement(this._project, element);
                }

                var newInputsWithoutExistTitle = newInputs.Where(i => !restoreDictionaryTitles.Contains(i.Title)).ToList();
                var newOutputsWithoutExistTitle = newOutputs.Where(i => !restoreDictionaryTitles.Contains(i.Title)).ToList();

                CreateNewInputsOutputs(newInputsWithoutExistTitle, newOutputsWithoutExistTitle, this._project, this._extendedFactory.Value);
                CorrectVisual(this._project);
            });
        }

        private static bool InOutDescriptionsChanged(DeviceDescription deviceDescription, DeviceDescription oldDescription)
        {
            // Differing counts mean a change, and equal counts keep the paired arrays below the
            // same length.
            if (deviceDescription.InputDescriptions.Count != oldDescription.InputDescriptions.Count ||
                deviceDescription.OutputDescriptions.Count != oldDescription.OutputDescriptions.Count)
            {
                return true;
            }

            // Sorting by VariableIndex pairs pins by position whatever the list order. Example:
            // old inputs at indexes 0 and 1, new inputs at 0 and 2, so the second pair differs and
            // the result is true.
            var newInputs = deviceDescription.InputDescriptions.OrderBy(item => item.VariableIndex).ToArray();
            var oldInputs = oldDescription.InputDescriptions.OrderBy(item => item.VariableIndex).ToArray();

            for (int i = 0; i < deviceDescription.InputDescriptions.Count; i++)
            {
                if (!PinHasSameTypeAndIndex(newInputs[i], oldInputs[i]))
                {
                    return true;
                }
            }

            var newOutputs = deviceDescription.OutputDescriptions.OrderBy(item => item.VariableIndex).ToArray();
            var oldOutputs = oldDescription.OutputDescriptions.OrderBy(item => item.VariableIndex).ToArray();

            for (int i = 0; i < deviceDescription.OutputDescriptions.Count; i++)
            {
                if (!PinHasSameTypeAndIndex(newOutputs[i], oldOutputs[i]))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool PinHasSameTypeAndIndex(IInputOutputDescription source, IInputOutputDescription comparer)
        {
            // Titles are compared ignoring case; type, pin type and index must be equal.
            return string.Equals(source.Title, comparer.Title, StringComparison.OrdinalIgnoreCase)
                   && source.RealVariableType.Equals(comparer.RealVariableType)
                   && source.PinType.Equals(comparer.PinType)
                   && source.VariableIndex.Equals(comparer.VariableIndex);
        }

        /// <summary>
        /// Returns the new descriptions still needing an element. Each existing element is kept
        /// when its match has the same index, removed with its connections saved when the index
        /// differs, or removed outright when no single match is found.
        /// </summary>
        private IEnumerable<InOutDescription> ResolveInputOutput<T>(IEnumerable<InOutDescription> descriptions, NDrawingDocument project, IEnumerable<InOutDescription> oldDescriptions) where T : Element, IDynamicElement
        {
            var descriptors = new List<InOutDescription>(descriptions);
            var oldDescriptors = new List<InOutDescription>(oldDescriptions);

            var currentInputsOrOutputs = project.ActiveLayer.Nodes.OfType<T>();

            foreach (var pin in currentInputsOrOutputs)
            {
                try
                {
                    // Single throws InvalidOperationException on zero or several matches, which
                    // the catch below turns into plain removal.
                    var description = GetReplacementDescription(oldDescriptors, pin.Title, descriptors);

                    // The element stays, and its description is dropped so that no duplicate is
                    // created.
                    if (description.VariableIndex == pin.Index)
                    {
                        descriptors.Remove(description);
                        continue;
                    }

                    // A pin without exactly one PortConnection also throws, so it is removed
                    // without saving its connections.
                    var port = pin.Ports.Nodes.OfType<PortConnection>().Single();

                    // Connection data is captured before RemoveElement deletes the connectors.
                    _restoreDictionary.Add(pin, port.GetConnectionData().ToList());

                    RemoveElement(project, pin);
                }
                catch (InvalidOperationException)
                {
                    RemoveElement(project, pin);
                }
            }

            return descriptors;
        }

        private static InOutDescription GetReplacementDescription(IEnumerable<InOutDescription> descriptors, string ioTitle, IEnumerable<InOutDescription> newDescriptors)
        {
            // The old description is found by exact title, then the new one by title, module,
            // company and types, ignoring index, so a moved pin is still matched.
            var description = descriptors.Single(d => string.Equals(d.Title, ioTitle, StringComparison.Ordinal));

            return newDescriptors.Single(i => IsReplaceable(description, i));
        }

        private static bool IsReplaceable(InOutDescription source, InOutDescription replacement)
        {
            return string.Equals(source.Title, replacement.Title) && string.Equals(source.ModuleName, replacement.ModuleName) && string.Equals(source.Company, replacement.Company)
                   && source.RealVariableType.Equals(replacement.RealVariableType)
                   && source.PinType.Equals(replacement.PinType);
        }

        private static void RemoveElement(NDrawingDocument document, Element removingElement)
        {
            // Connectors are removed before the element itself.
            foreach (var connector in removingElement.GetConnectors())
            {
                document.ActiveLayer.RemoveChild(connector);
            }

            document.ActiveLayer.RemoveChild(removingElement);
        }

        private static void CreateNewInputsOutputs(IList<InOutDescription> newInputs, IList<InOutDescription> newOutputs, NDrawingDocument project, ExtendedInputOutputDeviceFactory extendedFactory)
        {
            // The factory is not called when both lists are empty.
            if (!newInputs.Any() && !newOutputs.Any())
            {
                return;
            }

            extendedFactory.AddNewInputsOutputs(project, newInputs, newOutputs);
        }

        private void ReplaceElement(NDrawingDocument project, Element element)
        {
            // Finds the freshly created element with the same title and type, excluding the
            // removed one; Single throws unless exactly one exists.
            var newInputOutput = project.ActiveLayer.Nodes.OfType<Element>().Single(n => n.Title == element.Title && !ReferenceEquals(n, element) && element.GetType() == n.GetType());

            newInputOutput.Location = element.Location;

            // Properties are copied only when the old element's properties are ICopyable.
            if (element.GetProperties() is ICopyable copyable)
            {
                copyable.CopyTo(newInputOutput.GetProperties());
            }

            var newPort = newInputOutput.Ports.Nodes.OfType<PortConnection>().Single();

            foreach (var data in this._restoreDictionary[element])
            {
                RestoreConnection(project, data, newPort);
            }
        }

        private void RestoreConnection(NDrawingDocument project, (NRoutableConnector, NShape, Guid) data, PortConnection newPort)
        {
            PortConnection sourcePort;

            // When the other end has left the layer, the connection is restored only if that end
            // was a removed output, which is then swapped for its replacement; otherwise it is
            // dropped.
            if (!project.ActiveLayer.Nodes.Contains(data.Item2))
            {
                if (!this._restoreDictionary.Keys.Contains(data.Item2) || data.Item2 is not OutputDynamicElement oldOutput)
                {
                    return;
                }

                sourcePort = GetNewConnectingPortFromOutput(project, oldOutput);
            }
            else
            {
                // The other end still exists, so its port is found by the saved UniqueId; First
                // throws if no such port remains.
                sourcePort = data.Item2.Ports.Nodes.OfType<PortConnection>().First(n => n.UniqueId.Equals(data.Item3));
            }


            var connector = ProgramRelayFBD.ExtensionMethods.RecreateConnection(data.Item1, newPort, sourcePort);

            project.ActiveLayer.AddChild(connector);

            connector.ConnectTo(newPort, sourcePort);
        }

        private static PortConnection GetNewConnectingPortFromOutput(NDrawingDocument project, Element oldOutput)
        {
            // The replacement output is matched by exact title.
            var output = project.ActiveLayer.Nodes.OfType<OutputDynamicElement>().Single(output => string.Equals(output.Title, oldOutput.Title));

            return output.Ports.Nodes.OfType<PortConnection>().Single();
        }

        private static void CorrectVisual(NDrawingDocument project)
        {
            project.SizeToContent(new NSizeF(20f, 100f), new NMargins(0f));

            var elements = project.ActiveLayer.Nodes.Where(node => node is InputDynamicElement || node is OutputDynamicElement).OfType<Element>().ToArray();

            var texts = elements.SelectMany(item => item.Primitives.Nodes.OfType<NTextPrimitive>());
            // The value from GetCommonFontSize is applied to every text primitive of the input and
            // output elements, so all their labels share one size.
            var minimalTextSize = elements.GetCommonFontSize();

            texts.ChangeFontSize(minimalTextSize);
        }
    }
}
