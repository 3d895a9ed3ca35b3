/*
 * Maps a block element type, by its simple type name, to a director preloaded with that block's
 * rows, and draws the column divider as one straight line. Each layout combines Boolean logic
 * inputs, integer parameter inputs and a single named output. Every director created here uses the
 * shared ElementBuilder.Instance.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories.ElementBuilders;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.Factories;

[Serializable]
sealed class FunctionalBlocksDirector : FunctionalBlocksBaseDirector
{
    public FunctionalBlocksDirector(ElementBuilder elementBuilder, IEnumerable<InputDescription> titleInputs, IEnumerable<Tuple<string, VariableType>> titleOutputs) : base(elementBuilder, titleInputs, titleOutputs)
    {
    }

    protected override IEnumerable<NPrimitiveModel> BuildVerticalSeparator(float startX, float startY, float endX, float endY)
    {
        yield return _elementBuilder.BuildLinePrimitive(startX, startY, endX, endY);
    }

    internal static FunctionalBlocksDirector From<TElement>() where TElement : ElementBlock
    {
        // Matching on Name ignores the namespace, and any type not listed throws
        // NotSupportedException.
        switch (typeof(TElement).Name)
        {
            case "ElementTriggerRS":
                return Create(new[] {LogicInput("R"), LogicInput("S")}, "Q", VariableType.Bool);
            case "ElementTriggerSR":
                return Create(new[] {LogicInput("S"), LogicInput("R")}, "Q", VariableType.Bool);
            case "ElementRTRIG":
                return Create(new[] {LogicInput("I")}, "Q", VariableType.Bool);
            case "ElementFTRIG":
                // RTRIG and FTRIG share the same layout, as do the two PID elements further down.
                return Create(new[] {LogicInput("I")}, "Q", VariableType.Bool);
            case "ElementDTRIG":
                return Create(new[] {LogicInput("S"), LogicInput("D"), LogicInput("C"), LogicInput("R")}, "Q", VariableType.Bool);
            case "ElementTimerTP":
                return Create(new[] {LogicInput("I"), ParameterInput("T", "textPrimitiveT")}, "Q", VariableType.Bool);
            case "ElementTimerTON":
                return Create(new[] {LogicInput("I"), ParameterInput("Ton", "textPrimitiveT")}, "Q", VariableType.Bool);
            case "ElementTimerTOF":
                return Create(new[] {LogicInput("I"), ParameterInput("Toff", "textPrimitiveT")}, "Q", VariableType.Bool);
            case "ElementBLINK":
                return Create(new[] {LogicInput("I"), ParameterInput("Th", "textPrimitiveTh"), ParameterInput("Tl", "textPrimitiveTl")}, "Q", VariableType.Bool);
            case "ElementCounterCT":
                return Create(new[] {LogicInput("C"), ParameterInput("N", "textPrimitiveN")}, "Q", VariableType.Bool);
            case "ElementCounterCTN":
                // CTN is the only case here whose output is an Int.
                return Create(new[] {LogicInput("U"), LogicInput("D"), LogicInput("R"), ParameterInput("N", "textPrimitiveN")}, "Q", VariableType.Int);
            case "ElementCounterCTU":
                return Create(new[] {LogicInput("C"), LogicInput("R"), ParameterInput("N", "textPrimitiveN")}, "Q", VariableType.Bool);
            case "ElementClock":
                return Create(new[] {ParameterInput("Th", "textPrimitiveTh"), ParameterInput("Tl", "textPrimitiveTl")}, "Q", VariableType.Bool);
            case "PidElement":
                // The PID inputs Pv and Sp are Float and are built directly rather than through
                // the helpers; the output Pwr is Float too.
                return Create(new[] {LogicInput("E"), new InputDescription("Pv", VariableType.Float, true, null, false), new InputDescription("Sp", VariableType.Float, true, null, false)}, "Pwr", VariableType.Float);
            case "PidWithValveElement":
                return Create(new[] {LogicInput("E"), new InputDescription("Pv", VariableType.Float, true, null, false), new InputDescription("Sp", VariableType.Float, true, null, false)}, "Pwr", VariableType.Float);
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Logic inputs are Bool with no value-primitive name, so the base adds no value display for
    /// them.
    /// </summary>
    static InputDescription LogicInput(string name) =>
        new InputDescription(name, VariableType.Bool, true, null, false);

    /// <summary>
    /// Parameter inputs are Int and name the primitive that shows their value; their third argument
    /// is false, where LogicInput passes true.
    /// </summary>
    static InputDescription ParameterInput(string name, string valuePrimitiveName) =>
        new InputDescription(name, VariableType.Int, false, valuePrimitiveName, false);

    /// <summary>
    /// Every block from this factory has exactly one output.
    /// </summary>
    static FunctionalBlocksDirector Create(IEnumerable<InputDescription> inputs, string outputName, VariableType outputType) =>
        new FunctionalBlocksDirector(ElementBuilder.Instance, inputs, new[] {Tuple.Create(outputName, outputType)});
}
