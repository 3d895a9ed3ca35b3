/*
 * Defines one bit-operation element shared by DECODE32 and ENCODE32. Both get the same port layout
 * of one Bit32UNS input and one Bit32UNS output; only the descriptor text depends on the FB. The
 * FB chosen at construction, or restored by InitializeBySnapshot, decides which simulator block
 * BuildToProgram runs and adds to the program code.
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
public sealed class ElementDECODE32: Element, IBuilderContract
{
    #region .ctor

    public ElementDECODE32()
    {
    }

    /// <summary>
    /// CreateDirector ignores typeFB, so the layout is fixed. An FB other than DECODE32 or ENCODE32
    /// keeps the base descriptor.
    /// </summary>
    public ElementDECODE32(string title, FB typeFB)
        : base(title, CreateDirector(), new NPointF(0, 0), false, typeFB)
    {
        this.groupName = Resources.String110; // "Функции битовых операций";
        switch (typeFB)
        {
            case FB.DECODE32: this.Descriptor = Resources.String112; break; //"Декодирование 32-битного значения"
            case FB.ENCODE32:  this.Descriptor = Resources.String113; break; //"Кодирование значений 32 булевых переменных в двойное слово."
        }
        this.property = new PropertyElement(this);
    }

    private ElementDECODE32(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot, ElementBaseDirector director)
        : base(snapshot, director)
    {
        this.groupName = Resources.String110; // "Функции битовых операций";
        this.property = new PropertyElement(this, snapshot);
    }

    internal static ElementDECODE32 FromSnapshot(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot)
    {
        // The snapshot's FbType is not needed for the director here, since the layout does not
        // vary.
        var element = new ElementDECODE32(snapshot, CreateDirector());
        element.InitializeBySnapshot(snapshot);

        return element;
    }
    #endregion

    #region Overrides of Element

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        // Runs the simulator entry for this FB before adding the block to the code.
        Methods.Blocks[TypeFB].Invoke(program, null);
        TypeFB.ToString();
        program.AddFunctionalBlockToCode(TypeFB);
    }

    internal override string GetUrlHelp(IDictionary<string, string> helpPages)
    {
        // The help key is the full type name plus the FB, e.g.
        // ProgramRelayFBD.ElementDECODE32[ENCODE32]; null is returned when it is absent.
        return helpPages.TryGetValue($"{GetType().FullName}[{typeFB}]", out var url)
            ? url : null;
    }

    public object GetValueToBuilder(string nameProperty, IProgram program)
    {
        throw new Exception("The method or operation is not implemented.");
    }

    public int IdFB => (int)typeFB;
    #endregion

    #region Static Methods

    static SimpleFunctionsDirector CreateDirector()
    {
        // One Bit32UNS input feeds one Bit32UNS output, whatever the FB.
        return new SimpleFunctionsDirector(ElementBuilder.Instance,
            new ElementBuilders.InputDescription[]
            {
                new(string.Empty, VariableType.Bit32UNS, true, null, false)
            }, new Tuple<string, VariableType>(string.Empty, VariableType.Bit32UNS));
    }
    #endregion
}
