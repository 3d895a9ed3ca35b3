/*
 * Defines the bit-shift element for Shl and Shr. Its ports come from FunctionsDirector.From for
 * this type, and only the descriptor text depends on the FB. BuildToProgram runs the simulator
 * entry for the chosen FB and then adds the block to the code, and help pages are looked up per
 * FB. The class is not sealed.
 */
using System;
using System.Collections.Generic;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD;

[Serializable]
public class ElementSHIFT : Element
{
    #region .ctor

    public ElementSHIFT()
    {
    }

    public ElementSHIFT(string title, FB typeFB)
        : base(title, FunctionsDirector.From<ElementSHIFT>(), new NPointF(0, 0), false, typeFB)
    {
        this.groupName = Resources.String118; // "Битовый сдвиг";
        // Reads the TypeFB property instead of the typeFB argument. Any FB other than Shl or Shr
        // keeps the base descriptor.
        switch (this.TypeFB)
        {
            case FB.Shl: this.Descriptor = Resources.String119; break; //"Битовый сдвиг влево."
            case FB.Shr: this.Descriptor = Resources.String120; break; //"Битовый сдвиг вправо."
        }
        this.property = new PropertyElement(this);
    }

    private ElementSHIFT(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot, ElementBaseDirector director)
        : base(snapshot, director)
    {
        this.groupName = Resources.String118; // "Битовый сдвиг";
        this.property = new PropertyElement(this, snapshot);
    }

    internal static ElementSHIFT FromSnapshot(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot)
    {
        // The director does not depend on the snapshot's FB, so it is built the same way as in the
        // titled constructor.
        var element = new ElementSHIFT(snapshot, FunctionsDirector.From<ElementSHIFT>());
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

    internal override string GetUrlHelp(IDictionary<string, string> helpPages)
    {
        // Uses a help key such as ProgramRelayFBD.ElementSHIFT[Shl] and returns null when no page
        // is registered for it.
        return helpPages.TryGetValue($"{GetType().FullName}[{typeFB}]", out var url)
            ? url : null;
    }
    #endregion
}
