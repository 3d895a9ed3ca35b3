/*
 * Draws a simple function block as primitives. It yields a body rectangle sized from its text, one
 * pin line per visible input on the left, at most one output pin on the right, an optional
 * inversion circle and the title. Each pin is added to the inherited port list as a PortConnection
 * while ConcreteBuild yields it, so the ports exist only once the primitives are enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.Factories.ElementBuilders;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Factories
{
    [Serializable]
    public sealed class SimpleFunctionsDirector : ElementBaseDirector
    {
        /// <summary>
        /// Grid unit for pin spacing and width rounding; pin lines are half a step long.
        /// </summary>
        private const float Step = 5;


        private readonly ElementBuilder _elementBuilder;
        private readonly List<InputDescription> _inputs;
        private readonly List<Tuple<string, VariableType>> _outputs;

        [field: NonSerialized]
        public bool IsFloatingOutputPort { get; }

        public SimpleFunctionsDirector(ElementBuilder elementBuilder, IEnumerable<InputDescription> titleInputs, Tuple<string, VariableType> titleOutput = null, bool isFloatingOutputPort = false)
        {
            IsFloatingOutputPort = isFloatingOutputPort;
            _elementBuilder = elementBuilder;
            _inputs = new List<InputDescription>(titleInputs);
            // A missing output leaves an empty list, so the block has either zero or one output.
            _outputs = titleOutput == null ? Enumerable.Empty<Tuple<string, VariableType>>().ToList() : new List<Tuple<string, VariableType>> { titleOutput };
        }

        protected override IEnumerable<NPrimitiveModel> ConcreteBuild(Element element)
        {
            float xContext = GetWidth(element);
            // Height is 5 units per pin on the busier side, counting hidden inputs; 3 inputs and 1
            // output give 15.
            float yContext = Math.Max(_inputs.Count, _outputs.Count) * (Step / 2) * 2;
            var rectangle = _elementBuilder.BuildRectanglePrimitive(new NRectangleF(0.0f, 0.0f, xContext, yContext));
            rectangle.StyleSheetName = element.GetStyleName();
            yield return rectangle;
            float yInput = 0;
            int linesCounter = 0;
            int portId = 0;

            NPrimitiveModel prevPrimitiveModel = null;
            foreach (var input in _inputs)
            {
                // A hidden input gets no pin, port id, name number or vertical slot, so the
                // visible inputs stack from the top.
                if(!input.Visibled)
                {
                    continue;
                }
                // Each input sits half a step below the top of its slot, giving y 2.5, 7.5, 12.5
                // and so on.
                var startY = yInput + Step / 2;
                prevPrimitiveModel = _elementBuilder.BuildPinLinePrimitive(
                    -Step / 2, startY,
                    0, startY,
                    ProgramRelayFBD.Properties.Resources.InputName + linesCounter++,
                    input.InputType, Guid.NewGuid()
                );
                
                // Port ids and pin name numbers carry on from the inputs to the output; an input
                // counts as floating when it is flagged so or its type is Undefined.
                this._ports.Add(new PortConnection(
                    prevPrimitiveModel.UniqueId,
                    prevPrimitiveModel.Name,
                    PointIndexMode.Start,
                    0,
                    PortType.Input,
                    input.InputType)
                { Id = portId++, IsPortFloating = input.IsFloating || input.InputType == VariableType.Undefined });
                yield return prevPrimitiveModel;

                yInput += Step;
            }

            // The output is centred vertically, so with height 15 and one output it sits at 7.5.
            float yOutput = yContext / (_outputs.Count + 1);
            foreach (var output in _outputs)
            {
                prevPrimitiveModel = _elementBuilder.BuildPinLinePrimitive(
                    xContext,
                    yOutput,
                    xContext + Step / 2,
                    yOutput,
                    ProgramRelayFBD.Properties.Resources.OutputName + linesCounter++,
                    output.Item2, Guid.NewGuid()
                );
                this._ports.Add(new PortConnection(
                        prevPrimitiveModel.UniqueId,
                        prevPrimitiveModel.Name,
                        PointIndexMode.End,
                        0,
                        PortType.Output,
                        output.Item2)
                    { Id = portId++, IsPortFloating = IsFloatingOutputPort || output.Item2 == VariableType.Undefined });
                yield return prevPrimitiveModel;

                yOutput += Step;
            }

            // The circle is placed at the start point of the last pin built: the output pin when
            // there is one, otherwise the last visible input.
            if (element.IsInvertOutput && prevPrimitiveModel != null)
            {
                yield return _elementBuilder.BuildCirclePrimitive(
                    prevPrimitiveModel.StartPoint,
                    new NSizeF(Step - 3, Step - 3));
            }

            yield return _elementBuilder.BuildTitleTextPrimitive(
                    element.Title,
                    new NRectangleF(0, 0, xContext, yContext),
                    ElementBlock.FontName, ElementBlock.FontSize);
        }

        private float GetWidth(Element element)
        {
            var maxInputWidth = GetMaxWidth(_inputs.ConvertAll(item => item.Name));
            var maxOutputWidth = GetMaxWidth(_outputs.ConvertAll(item => item.Item1));
            var maxTitleWidth = GetMaxWidth(new[] { element.Title });
            var maxSidesWidth = Math.Max(Math.Max(maxInputWidth, maxOutputWidth), 2.5f);
            var pinsWidth = (_inputs.Count > 0 ? 2.5f : 0f) + (_outputs.Count > 0 ? 2.5f : 0f);
            var xContext = Math.Max(maxTitleWidth, maxSidesWidth * 2) + pinsWidth;

            // The body plus its pin stubs is rounded up to the next multiple of Step, then the
            // stubs are taken off again. Title 7, sides 3 and pins on both sides give max(7, 6) +
            // 5 = 12, which rounds to 15, for a width of 10. An exact multiple still gains a full
            // Step.
            xContext += Step - xContext % Step;
            xContext -= pinsWidth;
            return xContext;
        }
    }
}
