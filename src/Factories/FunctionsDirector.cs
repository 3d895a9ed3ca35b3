/*
 * Builds a function block's drawing as a lazy sequence of diagram primitives. The block has a
 * rectangle and a 5-high title band, with input rows on the left and output rows on the right,
 * each carrying a pin just outside the box. Pins become ports in the inherited _ports as the
 * sequence is enumerated. Unlike the functional-block director, it draws no column divider, can
 * mark an inverted output with a small circle, and writes the title with a title-text primitive.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories.ElementBuilders;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.Factories;

[Serializable]
public sealed class FunctionsDirector : ElementBaseDirector
{
    readonly ElementBuilder _elementBuilder;

    /// <summary>
    /// Item1 is the row name, Item2 whether the row gets a pin and port, and Item3 the pin's
    /// variable type.
    /// </summary>
    readonly List<Tuple<string, bool, VariableType>> _inputs;
    readonly List<Tuple<string, VariableType>> _outputs;

    public FunctionsDirector(ElementBuilder elementBuilder, IEnumerable<Tuple<string, bool, VariableType>> titleInputs, IEnumerable<Tuple<string, VariableType>> titleOutputs)
    {
        _elementBuilder = elementBuilder;
        _inputs = new List<Tuple<string, bool, VariableType>>(titleInputs);
        _outputs = new List<Tuple<string, VariableType>>(titleOutputs);
    }

    /// <summary>
    /// Only three element types are recognised by simple name; all their inputs have pins, and the
    /// single output is Q.
    /// </summary>
    internal static FunctionsDirector From<TElement>() where TElement : Element
    {
        switch (typeof(TElement).Name)
        {
            case "ElementEXTRACT":
                return Create(new[] {Tuple.Create("X", true, VariableType.Int), Tuple.Create("N", true, VariableType.Int)}, VariableType.Bool);
            case "ElementPUTBIT":
                return Create(new[] {Tuple.Create("X", true, VariableType.Int), Tuple.Create("N", true, VariableType.Int), Tuple.Create("B", true, VariableType.Bool)}, VariableType.Int);
            case "ElementSHIFT":
                return Create(new[] {Tuple.Create("X", true, VariableType.Int), Tuple.Create("N", true, VariableType.Int)}, VariableType.Int);
            default:
                throw new NotSupportedException();
        }
    }

    static FunctionsDirector Create(IEnumerable<Tuple<string, bool, VariableType>> inputs, VariableType outputType) =>
        new FunctionsDirector(ElementBuilder.Instance, inputs, new[] {Tuple.Create("Q", outputType)});

    protected override IEnumerable<NPrimitiveModel> ConcreteBuild(Element element)
    {
        var inputWidth = GetMaxWidth(_inputs.ConvertAll(item => item.Item1));
        var outputWidth = GetMaxWidth(_outputs.ConvertAll(item => item.Item1));
        var titleWidth = GetMaxWidth(new[] {element.Title});

        // Columns are at least 2.5 wide, and the title is measured bare.
        var partWidth = Math.Max(Math.Max(inputWidth, outputWidth), 2.5f);
        var commonWidth = Math.Max(titleWidth, partWidth * 2);

        // Rounds up to the next multiple of 5, and an exact multiple still gains 5: 15 becomes 20.
        commonWidth += 5 - (commonWidth % 5);

        // There is no minimum row count: PUTBIT's three inputs give 3 × 5 + 5 = 20.
        var height = (Math.Max(_inputs.Count, _outputs.Count) * 2.5 * 2) + 5;

        var rect = _elementBuilder.BuildRectanglePrimitive(new NRectangleF(0f, 0f, (float)commonWidth, (float)height));
        rect.StyleSheetName = element.GetStyleName();
        yield return rect;

        yield return _elementBuilder.BuildLinePrimitive(0f, 5f, (float)commonWidth, 5);

        var inputHeight = 5f;
        var index = 0;
        var portId = 0;
        // Holds the latest pin built, which after both loops is the last output pin, or the last
        // input pin if there are no outputs.
        NPrimitiveModel line = null;
        foreach (var inputTitle in _inputs)
        {
            yield return _elementBuilder.BuildInputTextPrimitive(inputTitle.Item1,
                new NRectangleF(0f, inputHeight, (float)partWidth, 5f));
            if (inputTitle.Item2)
            {
                var linePosY = inputHeight + 2.5f;
                line = _elementBuilder.BuildPinLinePrimitive(-2.5f,
                    linePosY,
                    0,
                    linePosY,
                    ProgramRelayFBD.Properties.Resources.InputName + index++,
                    inputTitle.Item3,
                    Guid.NewGuid());
                _ports.Add(new PortConnection(line.UniqueId, line.Name, PointIndexMode.First, 0,
                    PortType.Input, inputTitle.Item3)
                {
                    Id = portId++
                });

                yield return line;
            }

            inputHeight += 5;
        }

        // Output rows restart at the top, reusing inputHeight as their position.
        inputHeight = 5f;
        foreach (var outputTitle in _outputs)
        {
            yield return _elementBuilder.BuildOutputTextPrimitive(outputTitle.Item1,
                new NRectangleF((float)commonWidth - partWidth, inputHeight, (float)partWidth, 5f));

            var linePosY = inputHeight + 2.5f;
            // index is not reset, so numbering continues from the inputs: EXTRACT's pins are
            // InputName+0, InputName+1 and OutputName+2, with port ids 0, 1 and 2.
            line = _elementBuilder.BuildPinLinePrimitive((float)commonWidth,
                linePosY,
                (float)commonWidth + 2.5F,
                linePosY,
                ProgramRelayFBD.Properties.Resources.OutputName + index++,
                outputTitle.Item2,
                Guid.NewGuid());
            _ports.Add(new PortConnection(line.UniqueId, line.Name, PointIndexMode.Last, 0,
                PortType.Output, outputTitle.Item2)
            {
                Id = portId++
            });
            yield return line;
            inputHeight += 5;
        }

        // line.StartPoint of an output pin lies on the box's right edge; with no pins at all, no
        // circle is drawn.
        if (element.IsInvertOutput)
            if (line is not null) yield return _elementBuilder.BuildCirclePrimitive(line.StartPoint, new NSizeF(2, 2));

        yield return _elementBuilder.BuildTitleTextPrimitive(element.Title,
            new NRectangleF(0, 0, (float)commonWidth, 5), ElementBlock.FontName, ElementBlock.FontSize);
    }
}
