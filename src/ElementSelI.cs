/*
 * Defines a selection element in which two Bit32UNS inputs and one input of Unknown type produce
 * an output of Unknown type. It has only the titled constructor, which builds its director inline.
 * BuildToProgram runs the simulator entry for the given FB before adding the block to the code.
 */
using System;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using ElementBuilders = ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD;

[Serializable]
public sealed class ElementSelI: Element
{
    #region Ctor

    public ElementSelI()
    {
    }

    /// <summary>
    /// The first two inputs pass four arguments, while the third, of Unknown type, passes false as
    /// a fifth.
    /// </summary>
    public ElementSelI(string title, FB typeFb)
        : base(title, new SimpleFunctionsDirector(ElementBuilder.Instance,
            new ElementBuilders.InputDescription[]
            {
                new(string.Empty, VariableType.Bit32UNS, true, null),
                new(string.Empty, VariableType.Bit32UNS, true, null),
                new(string.Empty, VariableType.Unknown, true, null, false)
            }, new Tuple<string, VariableType>(string.Empty, VariableType.Unknown)),
            new NPointF(0, 0), false, typeFb)
    {
        this.groupName = Resources.String114; // "Логические функции";
        this.descriptor = Resources.String521;
        this.property = new PropertyElement(this);
    }
    #endregion

    #region Public and internal methods

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        Methods.Blocks[typeFB].Invoke(program, null);
        program.AddFunctionalBlockToCode(typeFB);
    }
    #endregion
}
