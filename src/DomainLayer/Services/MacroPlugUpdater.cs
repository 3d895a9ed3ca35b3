/*
 * Rebuilds the macro's input and output plugs through an InputOutputDirector with width 30 and
 * SignedByte type, then resizes the macro when either group was rebuilt.
 */
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Macroes;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Services;

/// <summary>
/// Отображает входы выходы Макроса
/// </summary>
public class MacroPlugUpdater
{
    private readonly Macro _macro;

    public MacroPlugUpdater(Macro document)
    {
        _macro = document;
    }

    public void UpdatePlugs()
    {
        NDiagramElement[] elements = _macro.ActiveLayer.Nodes;
        // The | does not short-circuit: inputs and outputs are both checked in every call.
        if (UpdateMacroInputs(elements.OfType<MacroInput>()) | UpdateMacroOutputs(elements.OfType<MacroOutput>()))
            _macro.SizeToContent(new NSizeF(100, 20), new NMargins(0));
    }

    private static bool UpdateMacroInputs(IEnumerable<MacroInput> inputs)
    {
        List<MacroInput> macroInputs = inputs.ToList();
        // A first plug whose width is within 1 of 32.5 counts as already rebuilt: 32.0 skips the
        // rebuild, while 50 does not. Only the first plug is checked. An empty list passes this
        // test and returns true, so the macro is still resized.
        if (macroInputs.Any() && System.Math.Abs(macroInputs.First().Width - 30 - 2.5) < 1)
            return false;

        foreach (var item in macroInputs)
        {
            var builder = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, 10, null,
                    VariableType.SignedByte, 30);
            // Inputs are moved 20 units left before the rebuild, while outputs keep their
            // location.
            item.Location = new NPointF(-20 + item.Location.X, item.Location.Y);
            item.UpdateBuilder(builder);
            item.Resize();
        }

        return true;
    }

    private static bool UpdateMacroOutputs(IEnumerable<MacroOutput> outputs)
    {
        List<MacroOutput> macroOutputs = outputs.ToList();
        // Uses the same width test as the inputs; the direction argument passed to the director is
        // on the other side.
        if (macroOutputs.Any() && System.Math.Abs(macroOutputs.First().Width - 30 - 2.5) < 1)
            return false;

        foreach (var item in macroOutputs)
        {
            var builder = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, 10,
                VariableType.SignedByte, null, 30);
            item.UpdateBuilder(builder);
            item.Resize();
        }

        return true;
    }
}
