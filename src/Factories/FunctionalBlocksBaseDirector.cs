/*
 * Builds a functional block's drawing as a lazy sequence of diagram primitives. The block has an
 * outer rectangle and a 5-high title band, with input rows on the left and output rows on the
 * right. Short pin lines stick out past the edges. Each pin is recorded as a port in the inherited
 * _ports only while the sequence is being enumerated. Subclasses supply just the divider between
 * the two columns.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.Factories;

[Serializable]
abstract class FunctionalBlocksBaseDirector : ElementBaseDirector
{
    protected readonly ElementBuilder _elementBuilder;

    readonly List<InputDescription> _inputs;
    readonly List<Tuple<string, VariableType>> _outputs;

    protected FunctionalBlocksBaseDirector(ElementBuilder elementBuilder, IEnumerable<InputDescription> inputs, IEnumerable<Tuple<string, VariableType>> outputs)
    {
        _elementBuilder = elementBuilder;
        _inputs = new List<InputDescription>(inputs);
        _outputs = new List<Tuple<string, VariableType>>(outputs);
    }

    protected override IEnumerable<NPrimitiveModel> ConcreteBuild(Element element)
    {
        var inputWidth = GetMaxWidth(_inputs.ConvertAll(item => item.Name));
        var outputWidth = GetMaxWidth(_outputs.ConvertAll(item => item.Item1));
        // The title is measured with three extra digits appended, so the band is wider than the
        // bare title.
        var titleWidth = GetMaxWidth(new[] {element.Title + "999"});

        // Each column is at least 5 wide, and the body holds both columns side by side.
        var partWidth = Math.Max(Math.Max(inputWidth, outputWidth), 5);
        var commonWidth = Math.Max(titleWidth, partWidth * 2);

        // Rounds up to the next multiple of 5, and an exact multiple still gains a full 5: 17
        // becomes 20, and 20 becomes 25.
        commonWidth += 5 - (commonWidth % 5);

        // Rows are 5 high below the 5-high band, with room for at least one row: 2 inputs and 1
        // output give 5 + max(5, 10) = 15, and no pins give 10.
        var height = 5 + Math.Max(5, Math.Max(_inputs.Count, _outputs.Count) * 2.5 * 2);

        var outRect = _elementBuilder.BuildRectanglePrimitive(new NRectangleF(0f, 0f, (float)commonWidth, (float)height));
        outRect.StyleSheetName = element.GetStyleName();
        yield return outRect;
        yield return _elementBuilder.BuildLinePrimitive(0, 5, (float)commonWidth, 5);

        var centerX = (float)commonWidth / 2;
        foreach (var separatorItem in BuildVerticalSeparator(centerX, 5, centerX, (float)height))
            yield return separatorItem;

        var inputHeight = 5f;
        var index = 0;
        var portId = 0;
        // An input without a visible pin still gets its text row but uses no pin name or port id.
        foreach (var inputTitle in _inputs)
        {
            var textRectFor = new NRectangleF(0f, inputHeight, (float)partWidth, 5f);
            var inputTextPrimitive = _elementBuilder.BuildInputTextPrimitive(inputTitle.Name, textRectFor);
            yield return inputTextPrimitive;

            if (inputTitle.Visibled)
            {
                var inputLinePosY = inputHeight + 2.5f;
                // The pin runs from 2.5 left of the box to its edge, centred on the row; the port
                // binds the pin's first, outer point.
                var line = _elementBuilder.BuildPinLinePrimitive(-2.5f,
                    inputLinePosY,
                    0,
                    inputLinePosY,
                    Resources.InputName + index++,
                    inputTitle.InputType,
                    Guid.NewGuid());
                // Port ids share one counter across inputs and then outputs, so each id is unique
                // within the block.
                _ports.Add(new PortConnection(line.UniqueId, line.Name, PointIndexMode.First, 0,
                    PortType.Input, inputTitle.InputType)
                {
                    Id = portId++
                });

                yield return line;
            }

            var nameInputValuePrimitive = inputTitle.NameInputValuePrimitive;

            if (!string.IsNullOrEmpty(nameInputValuePrimitive))
                yield return _elementBuilder.BuildInputValuePrimitive(nameInputValuePrimitive,inputTextPrimitive);

            inputHeight += 5;
        }

        // Output pin names restart at zero, while portId continues from the inputs.
        index = 0;
        var outputHeight = 5f;
        foreach (var outputTitle in _outputs)
        {
            yield return _elementBuilder.BuildOutputTextPrimitive(outputTitle.Item1,
                new NRectangleF((float)commonWidth - partWidth, outputHeight, (float)partWidth, 5f));

            var linePosY = outputHeight + 2.5f;
            // Output pins run from the right edge 2.5 outward, so the port binds the last point,
            // the outer end.
            var line = _elementBuilder.BuildPinLinePrimitive((float)commonWidth, linePosY, (float)commonWidth + 2.5f, linePosY,
                Resources.OutputName + index++, outputTitle.Item2, Guid.NewGuid());
            _ports.Add(new PortConnection(line.UniqueId, line.Name, PointIndexMode.Last, 0,
                PortType.Output, outputTitle.Item2)
            {
                Id = portId++
            });
            yield return line;
            outputHeight += 5;
        }

        yield return _elementBuilder.BuildIdentificatorPrimitive(element.Title,
            new NRectangleF(0, 0, (float)commonWidth, 5), ElementBlock.FontName, ElementBlock.FontSize);
    }

    protected abstract IEnumerable<NPrimitiveModel> BuildVerticalSeparator(float startX, float startY, float endX, float endY);

    /// <summary>
    /// Keeps only the pin names and types, as four arrays in list order.
    /// </summary>
    public FunctionalBlocksDirectorSnapshot CreateSnapshot()
    {
        return new FunctionalBlocksDirectorSnapshot(
            _inputs.Select(item => item.Name).ToArray(),
            _inputs.Select(item => item.InputType).ToArray(),
            _outputs.Select(item => item.Item1).ToArray(),
            _outputs.Select(item => item.Item2).ToArray());
    }
}
