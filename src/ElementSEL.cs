/*
 * Defines the SEL element, in which a Bit input and two Bit32UNS inputs produce one Bit32UNS
 * output. It has the same shape as ElementFSel but uses unsigned integers instead of REAL values.
 * The FB is fixed to SEL and the director comes from CreateDirector on both construction paths.
 * BuildToProgram runs the simulator entry before adding the block to the code.
 */
using System;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using ElementBuilders = ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD;

[Serializable]
public sealed class ElementSEL: Element
{
    #region Ctors

    public ElementSEL()
    {
    }

    /// <summary>
    /// Always SEL; shares the descriptor resource with ElementFSel.
    /// </summary>
    public ElementSEL(string title)
        : base(title, CreateDirector(), new NPointF(0, 0), false, FB.SEL)
    {
        this.groupName = Resources.String114; // "Логические функции";
        this.descriptor = Resources.String117; //"Оператор А?Б:В"
        this.property = new PropertyElement(this);
    }

    private ElementSEL(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot, ElementBaseDirector director)
        : base(snapshot, director)
    {
        this.groupName = Resources.String114; // "Логические функции";
        this.property = new PropertyElement(this, snapshot);
    }

    internal static ElementSEL FromSnapshot(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot)
    {
        // Builds the director first, then InitializeBySnapshot restores the saved state.
        var element = new ElementSEL(snapshot, CreateDirector());
        element.InitializeBySnapshot(snapshot);

        return element;
    }

    #endregion

    #region Overrides of Element

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        Methods.Blocks[typeFB].Invoke(program, null);
        program.AddFunctionalBlockToCode(typeFB);
    }
    #endregion

    #region Static Methods

    private static SimpleFunctionsDirector CreateDirector()
    {
        // As in ElementFSel, only the Bit input omits the fifth argument. The two data inputs and
        // the output are all Bit32UNS.
        return new SimpleFunctionsDirector(ElementBuilder.Instance,
            new ElementBuilders.InputDescription[]
            {
                new(string.Empty, VariableType.Bit, true, null),
                new(string.Empty, VariableType.Bit32UNS, true, null, false),
                new(string.Empty, VariableType.Bit32UNS, true, null, false)
            }, new Tuple<string, VariableType>(string.Empty, VariableType.Bit32UNS));
    }
    #endregion
}
