/*
 * Defines a NOT element whose single input is declared with Unknown type and whose output is a
 * Bit. Outside this class it is created through Create or FromSnapshot, since the titled
 * constructor is private. At compile time BuildToProgram checks the input port's line type,
 * inserts a FLT_TO_I32 conversion block for REAL input, and then emits the NOT block.
 */
using System;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.Factories;
using ElementBuilders = ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD;

[Serializable]
public sealed class ElementToBit : Element
{
    #region .ctor

    public ElementToBit()
    {
    }

    ElementToBit(string title)
        : base(title, CreateDirector(), new NPointF(0, 0), false, FB.NOT)
    {
        this.descriptor = Resources.String121; //"Логическое НЕ"
        this.property = new PropertyElement(this);
    }

    private ElementToBit(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot, ElementBaseDirector director)
        : base(snapshot, director)
    {
        this.property = new PropertyElement(this, snapshot);
    }

    internal const string TitleToBool = "x→B";

    /// <summary>
    /// Runs the private constructor, then Initialize with the optional interaction style, which
    /// defaults to null.
    /// </summary>
    internal static Element Create(string title, NInteractivityStyle interactionStyle = null)
    {
        var element = new ElementToBit(title);
        element.Initialize(interactionStyle);

        return element;
    }

    internal static ElementToBit FromSnapshot(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot)
    {
        var element = new ElementToBit(snapshot, CreateDirector());
        element.InitializeBySnapshot(snapshot);

        return element;
    }
    #endregion

    #region Overrides of Element

    /// <summary>
    /// Returns a fixed style name for this element.
    /// </summary>
    internal override string GetStyleName() => "WHITE";

    public override string ToString()
    {
        // Returns the FB name, which is NOT for every element built by the titled constructor.
        return this.typeFB.ToString();
    }

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        // Only the first input port is handled, because every branch in its case returns. With no
        // input port, nothing is emitted.
        foreach (PortConnection port in this.Ports)
        {
            if (port.TypePort == PortType.Input)
            {
                var type = port.TypeLine;
                switch (type)
                {
                    // Integer inputs go straight to NOT without a conversion block.
                    case VariableType.Bit32INT:
                    case VariableType.Bit32UNS:
                        break;
                    // For a REAL input, the emitted sequence is FLT_TO_I32 followed by NOT.
                    case VariableType.REAL:
                        Methods.Blocks[FB.FLT_TO_I32].Invoke(program, null);
                        program.AddFunctionalBlockToCode(FB.FLT_TO_I32);
                        break;
                    // Any other line type, such as Bit or Unknown, returns before NOT, so the
                    // element emits no code.
                    default: return;
                }
                Methods.Blocks[FB.NOT].Invoke(program, null);
                program.AddFunctionalBlockToCode(FB.NOT);
                return;
            }
        }
    }
    #endregion

    #region Static Methods

    static SimpleFunctionsDirector CreateDirector()
    {
        // Declares one input of Unknown type, the only input in this document that passes true as
        // the fifth argument, and a Bit output.
        return new SimpleFunctionsDirector(ElementBuilder.Instance,
            new ElementBuilders.InputDescription[]
            {
                new(string.Empty, VariableType.Unknown, true, null, true)
            }, new Tuple<string, VariableType>(string.Empty, VariableType.Bit));
    }
    #endregion
}
