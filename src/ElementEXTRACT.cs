/*
 * Defines the EXTRACT_NBIT bit-extraction element, whose FB is fixed by the titled constructor and
 * whose ports come from FunctionsDirector.From for this type. The titled constructor and
 * FromSnapshot both obtain the director the same way. BuildToProgram runs the block's simulator
 * entry before adding the block to the program code.
 */
using System;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD;

[Serializable]
public sealed class ElementEXTRACT: Element, IBuilderContract
{
    #region .ctor

    public ElementEXTRACT()
    {
    }

    /// <summary>
    /// Always EXTRACT_NBIT; the caller supplies only the title.
    /// </summary>
    public ElementEXTRACT(string title)
        : base(title, FunctionsDirector.From<ElementEXTRACT>(), new NPointF(0, 0), false, FB.EXTRACT_NBIT)
    {
        this.Descriptor = Resources.String109; //"Извлечение битов из ячейки"
        this.groupName = Resources.String110; // "Функции битовых операций";
        this.property = new PropertyElement(this);
    }

    private ElementEXTRACT(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot, ElementBaseDirector director)
        : base(snapshot, director)
    {
        this.groupName = Resources.String110; // "Функции битовых операций";
        this.property = new PropertyElement(this, snapshot);
    }

    internal static ElementEXTRACT FromSnapshot(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot)
    {
        // The director does not depend on the snapshot, so it is built the same way as in the
        // titled constructor before InitializeBySnapshot applies the saved state.
        var element = new ElementEXTRACT(snapshot, FunctionsDirector.From<ElementEXTRACT>());
        element.InitializeBySnapshot(snapshot);

        return element;
    }
    #endregion

    #region Overrides of Element

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        // Runs the simulator entry first, then adds the block to the code.
        Methods.Blocks[typeFB].Invoke(program, null);
        typeFB.ToString();
        program.AddFunctionalBlockToCode(typeFB);
    }

    public object GetValueToBuilder(string nameProperty, IProgram program)
    {
        throw new Exception("The method or operation is not implemented.");
    }

    public int IdFB => (int)typeFB;

    #endregion
}
