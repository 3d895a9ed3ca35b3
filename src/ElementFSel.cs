/*
 * Defines a selection element with a Bit input and two REAL inputs that produce one REAL output;
 * it uses the same descriptor resource as ElementSEL. Its director comes from CreateDirector on
 * both the titled and snapshot paths. BuildToProgram runs the simulator entry for the FB given at
 * construction before adding that block to the code.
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
public sealed class ElementFSel : Element
{
    #region Ctor

    public ElementFSel()
    {
    }

    /// <summary>
    /// typeFB is taken from the caller, but the port layout and descriptor do not depend on it.
    /// </summary>
    public ElementFSel(string title, FB typeFB)
        : base(title, CreateDirector(), new NPointF(0, 0), false, typeFB)
    {
        this.groupName = Resources.String114; // "Логические функции";
        this.descriptor = Resources.String117; //"Оператор А?Б:В"
        this.property = new PropertyElement(this);
    }

    private ElementFSel(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot, ElementBaseDirector director)
        : base(snapshot, director)
    {
        this.groupName = Resources.String114; // "Логические функции";
        this.property = new PropertyElement(this, snapshot);
    }

    internal static ElementFSel FromSnapshot(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot)
    {
        // Builds the director first, then InitializeBySnapshot restores the saved state; the
        // descriptor is not set on this path.
        var element = new ElementFSel(snapshot, CreateDirector());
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

    static SimpleFunctionsDirector CreateDirector()
    {
        // The first input is a Bit and omits the fifth argument that the two REAL inputs pass as
        // false. The output is REAL, like those two inputs.
        return new SimpleFunctionsDirector(ElementBuilder.Instance,
            new ElementBuilders.InputDescription[]
            {
                new(string.Empty, VariableType.Bit, true, null),
                new(string.Empty, VariableType.REAL, true, null, false),
                new(string.Empty, VariableType.REAL, true, null, false)
            },
            new Tuple<string, VariableType>(string.Empty, VariableType.REAL));
    }
    #endregion
}
