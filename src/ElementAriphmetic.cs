/*
 * Defines a schematic element for arithmetic and range function blocks, choosing its port layout,
 * description text and simulator block from the FB value it is created with. Both construction
 * paths, the titled constructor and FromSnapshot, build the director through CreateDirector from
 * that FB, and deserialization rebuilds it the same way. At compile time BuildToProgram adds the
 * block to the program code and runs its simulator entry. CheckCompatibility lets a device
 * description reject the range blocks it does not list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using AQteck.MessageBox;
using Nevron.Diagram;
using Nevron.Dom;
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
public sealed class ElementAriphmetic : Element, IExclusiveElement, IBuilderContract
{
    #region .ctor
    public ElementAriphmetic()
    {
    }

    /// <summary>
    /// Builds a fresh element. CreateDirector runs before the base constructor, so the port layout
    /// follows typeFB. An FB value not in the switch keeps the base descriptor.
    /// </summary>
    public ElementAriphmetic(string title, FB typeFB)
        : base(title, CreateDirector(typeFB), new NPointF(0, 0), false, typeFB)
    {
        this.groupName = Resources.String103; //"Арифметические";
        switch (typeFB)
        {
            case FB.Mul: this.Descriptor = Resources.String104; break; //"Производит умножение входных величин."
            case FB.Min: this.Descriptor = Resources.String105; break; //"Выбор минимального значения из массива входных значений."
            case FB.ChMax: this.Descriptor = Resources.String106; break; //"Выбор максимального значения из массива входных значений."
            case FB.MulL: this.Descriptor = Resources.String107; break; //"Выполняет перемножение всех поступающих на его входы значений 32 битных беззнаковых целых чисел."
            case FB.Add: this.Descriptor = Resources.String108; break; //"Производит сложение входных величин."
            case FB.RANGE_I32: this.descriptor = Resources.String237; break;
            case FB.RANGE_I64: this.descriptor = Resources.String238; break;
            case FB.RANGE_U32: this.descriptor = Resources.String239; break;
            case FB.RANGE_U64: this.descriptor = Resources.String240; break;
            case FB.RANGE_FLT: this.descriptor = Resources.String241; break;
            case FB.RANGE_DBL: this.descriptor = Resources.String242; break;
        }
        this.property = new PropertyElement(this);
    }

    private ElementAriphmetic(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot, ElementBaseDirector director)
        : base(snapshot, director)
    {
        this.groupName = Resources.String103; //"Арифметические";
        this.property = new PropertyElement(this, snapshot);
    }

    /// <summary>
    /// Restores a saved element. The director comes from the snapshot's FbType, and then
    /// InitializeBySnapshot applies the saved state. This path sets only the group name and
    /// property object, not a descriptor.
    /// </summary>
    internal static ElementAriphmetic FromSnapshot(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot)
    {
        var element = new ElementAriphmetic(snapshot, CreateDirector(snapshot.FbType));
        element.InitializeBySnapshot(snapshot);

        return element;
    }

    [OnDeserialized]
    [Obsolete]
    void OnDeserialized(StreamingContext sc)
    {
        // Rebuilds the director from the deserialized TypeFB, so it matches the director the
        // constructors would create for that FB.
        _buildDirector = CreateDirector(this.TypeFB);
    }
    #endregion

    #region Overrides of Element

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        // Adds the block to the code before running its simulator entry. An OverflowException from
        // that entry is rethrown as a fatal CompilerException that names this element, so the
        // failure is reported against this block.
        program.AddFunctionalBlockToCode(typeFB);
        try
        {
            Simulator.Methods.Blocks[typeFB].Invoke(program, null);
        }
        catch (OverflowException ex)
        {
            throw new CompilerException(ex.Message, new Element[] {this}, ClassError.FatalError);
        }
    }

    public bool CheckCompatibility(DeviceDescription description, out string error)
    {
        error = null;
        // With no device description there is nothing to check against, so every block counts as
        // compatible.
        if (description == null) return true;

        switch (this.TypeFB)
        {
            case FB.RANGE_I32:
            case FB.RANGE_I64:
            case FB.RANGE_U32:
            case FB.RANGE_U64:
            case FB.RANGE_FLT:
            case FB.RANGE_DBL:
            {
                // Equals here is this element's Equals, passed as a method group. A range block is
                // therefore compatible only if some entry in listElements compares equal to it.
                var isCompatibility = description.listElements.Exists(Equals);
                if (isCompatibility) return true;

                // The message format depends on whether the element has a Parent; both formats
                // insert the element's Title.
                error = this.Parent != null ? string.Format(Resources.String324, this.Title) : string.Format(Resources.String325, this.Title);
                return false;
            }
            // Arithmetic blocks other than the range ones are never restricted by the device.
            default: return true;
        }
    }

    public object GetValueToBuilder(string nameProperty, IProgram program)
    {
        throw new Exception("The method or operation is not implemented.");
    }

    /// <summary>
    /// Exposes the FB enum as its integer value.
    /// </summary>
    public int IdFB => (int)typeFB;

    internal override string GetUrlHelp(IDictionary<string, string> helpPages)
    {
        // The help key combines the full type name and the FB name, e.g.
        // ProgramRelayFBD.ElementAriphmetic[Add]. A missing key yields null.
        return helpPages.TryGetValue($"{GetType().FullName}[{typeFB}]", out var url)
            ? url : null;
    }

    #endregion

    #region Static Methods

    static ElementBaseDirector CreateDirector(FB typeFb)
    {
        ElementBuilders.InputDescription[] inputDescriptions;
        Tuple<string, VariableType> outputDescription;
        // RANGE_I32 through RANGE_FLT take two REAL inputs, and RANGE_DBL takes one REAL input.
        // Every other FB, such as Mul or Add, takes two Bit32UNS inputs. In each case the output
        // type matches the inputs.
        switch (typeFb)
        {
            case FB.RANGE_I32:
            case FB.RANGE_I64:
            case FB.RANGE_U32:
            case FB.RANGE_U64:
            case FB.RANGE_FLT:
                inputDescriptions = new ElementBuilders.InputDescription[]
                {
                    new(string.Empty, VariableType.REAL, true, null, false),
                    new(string.Empty, VariableType.REAL, true, null, false)
                };
                outputDescription = new Tuple<string, VariableType>(string.Empty, VariableType.REAL);
                break;
            case FB.RANGE_DBL:
                inputDescriptions = new ElementBuilders.InputDescription[]
                {
                    new(string.Empty, VariableType.REAL, true, null, false)
                };
                outputDescription = new Tuple<string, VariableType>(string.Empty, VariableType.REAL);
                break;
            default:
                inputDescriptions = new ElementBuilders.InputDescription[]
                {
                    new(string.Empty, VariableType.Bit32UNS, true, null, false),
                    new(string.Empty, VariableType.Bit32UNS, true, null, false)
                };
                outputDescription = new Tuple<string, VariableType>(string.Empty, VariableType.Bit32UNS);
                break;
        }

        // All layouts share the ElementBuilder singleton; only the input and output descriptions
        // differ.
        return new SimpleFunctionsDirector(ElementBuilder.Instance, inputDescriptions, outputDescription);
    }
    #endregion
}
