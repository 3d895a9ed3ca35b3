/*
 * Defines a comparison element whose two inputs are both Bit32UNS or, for CHK_INT32, both REAL,
 * and whose output is always a single Bit. Its director is built from the FB on both the
 * titled-constructor and snapshot paths. BuildToProgram runs the block's simulator entry and then
 * adds the block to the code. CheckCompatibility only restricts CHK_INT32 against a device
 * description.
 */
using System;
using System.Collections.Generic;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using ElementBuilders = ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD;

[Serializable]
public sealed class ElementCompare : Element, IExclusiveElement, IBuilderContract
{
    #region .ctor

    public ElementCompare()
    {
    }

    /// <summary>
    /// UGT, ULT and CHK_INT32 get their own descriptor; any other FB keeps the base one.
    /// </summary>
    public ElementCompare(string title, FB typeFB)
        : base(title, CreateDirector(typeFB), new NPointF(0, 0), false, typeFB)
    {
        this.groupName = Resources.String114; // "Логические функции";
        switch (typeFB)
        {
            case FB.UGT: this.descriptor = Resources.String115; break;
            case FB.ULT: this.descriptor = Resources.String116; break;
            case FB.CHK_INT32:
                this.descriptor = Resources.String243;
                break;
        }
        this.property = new PropertyElement(this);
    }

    private ElementCompare(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot, ElementBaseDirector director)
        : base(snapshot, director)
    {
        this.groupName = Resources.String114; // "Логические функции";
        this.property = new PropertyElement(this, snapshot);
    }

    internal static ElementCompare FromSnapshot(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot)
    {
        // The director is rebuilt from the snapshot's FbType before InitializeBySnapshot applies
        // the saved state.
        var element = new ElementCompare(snapshot, CreateDirector(snapshot.FbType));
        element.InitializeBySnapshot(snapshot);

        return element;
    }
    #endregion

    #region Overrides of Element

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        // Unlike the arithmetic element, the simulator entry runs before the block is added to the
        // code, and no exception is translated here.
        Methods.Blocks[typeFB].Invoke(program, null);
        program.AddFunctionalBlockToCode(typeFB);
    }

    public bool CheckCompatibility(DeviceDescription description, out string error)
    {
        error = null;
        if (description == null) return true;

        // Only CHK_INT32 must appear in the device's listElements, matched through this element's
        // Equals. Every other comparison is accepted.
        if (this.TypeFB == FB.CHK_INT32)
        {
            var isCompatibility = description.listElements.Exists(item => Equals(item));
            if (isCompatibility) return true;

            error = this.Parent != null ? string.Format(Resources.String324, this.Title) : string.Format(Resources.String325, this.Title);
            return false;
        }

        return true;
    }

    public object GetValueToBuilder(string nameProperty, IProgram program)
    {
        throw new Exception("The method or operation is not implemented.");
    }

    public int IdFB => (int) typeFB;

    internal override string GetUrlHelp(IDictionary<string, string> helpPages)
    {
        // Looks up help by the full type name plus the FB name, e.g.
        // ProgramRelayFBD.ElementCompare[UGT], and returns null when the key is absent.
        return helpPages.TryGetValue($"{GetType().FullName}[{typeFB}]", out var url)
            ? url : null;
    }
    #endregion

    #region Static Methods

    static SimpleFunctionsDirector CreateDirector(FB fbType)
    {
        // Both inputs share one type chosen by fbType: CHK_INT32 takes REAL inputs, while every
        // other FB takes Bit32UNS. The Bit output is the same for all.
        return new SimpleFunctionsDirector(ElementBuilder.Instance,
            new ElementBuilders.InputDescription[]
            {
                new(string.Empty, fbType == FB.CHK_INT32 ? VariableType.REAL : VariableType.Bit32UNS, true, null, false),
                new(string.Empty, fbType == FB.CHK_INT32 ? VariableType.REAL : VariableType.Bit32UNS, true, null, false)
            },
            new Tuple<string, VariableType>(string.Empty, VariableType.Bit));
    }
    #endregion
}
