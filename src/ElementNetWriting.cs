/*
 * Implements an output element that writes to a network variable held as a descriptor in its
 * PropertyElementNet. CreateNetWriting builds a new element, while FromSnapshot rebuilds one and
 * CreateSnapshot saves the variable id, store mode and tolerance back. When
 * GetLinkedElementsForAnalise is enumerated during compilation, it allocates a temporary variable,
 * stores its index in _intermediateVariableIndex and queues an element at the end of the program
 * that works on that index and the descriptor. GetVariable and
 * CreateElementThatUpdateStorageContainer then use the temporary while the index is non-negative,
 * and the descriptor's own variable otherwise.
 */
using System.Collections;
using Simulator;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD;

[Serializable]
internal class ElementNetWriting : ElementNetReading
{
    /// <summary>
    /// Not serialized, so it is 0 on a new or deserialized instance until
    /// GetLinkedElementsForAnalise sets it to -1 or to a temporary's index.
    /// </summary>
    [NonSerialized]
    private int _intermediateVariableIndex;

    public ElementNetWriting()
    { }

    protected ElementNetWriting(string title, ElementBaseDirector buildDirector)
        : base(title, buildDirector)
    {
    }

    private ElementNetWriting(ElementSnapshot snapshot, ElementBaseDirector buildDirector)
        : base(snapshot, buildDirector)
    {
    }

    internal static ElementNetWriting FromSnapshot(ElementNetWritingSnapshot snapshot)
    {
        // The snapshot path uses a NetVariableStoreDirector over the shared builder, then restores
        // geometry before the auto-size behaviour reads sizeElement.Height.
        var ret = new ElementNetWriting(snapshot.ElementSnapshot, new NetVariableStoreDirector(ElementBuilder.Instance));
        ret.InitializeBySnapshot(snapshot.ElementSnapshot);
        ret._textAutoSizeBehavior = new TextPrimitiveAutoSizeBehavior(new NSizeF(10, ret.sizeElement.Height));
        ret.property = PropertyElementNet.FromWritingElement(ret, snapshot);
        return ret;
    }

    public ElementNetWritingSnapshot CreateSnapshot()
    {
        var stuff = (PropertyElementNet)this.property;
        // Tolerance is stored in the snapshot as a float, converted from the property value.
        return new(CreateElementSnapshot(), stuff.VariableUniqueId, stuff.StoreMode, Convert.ToSingle(stuff.Tolerance.Value));
    }


    internal static ElementNetWriting CreateNetWriting(string title, ElementBaseDirector buildDirector)
    {
        var ret = new ElementNetWriting(title, buildDirector);
        // Same text auto-size setup as FromSnapshot: fixed width 10 and the element's current
        // height.
        ret._textAutoSizeBehavior = new TextPrimitiveAutoSizeBehavior(new NSizeF(10, ret.sizeElement.Height));
        ret.property = new PropertyElementNet(ret);
        ret.descriptor = Resources.String228;
        ret.typeFB = FB.INS5;
        return ret;
    }

    protected override void OnVariableInsertedToDocument()
    {
        var prop = (PropertyElementNet)this.property;
        var variableInfo = prop.VariableDescriptor;
        var service = ElementStoreService.Instance;
        // If the service rejects the descriptor, the variable id is cleared to Guid.Empty so the
        // element holds no variable; otherwise it is linked and the program is flagged for
        // rebuild.
        if (!service.CanChangeVariableDescriptor(this, variableInfo))
        {
            prop.SetVariableId(Guid.Empty);
        }
        else
        {
            service.LinkVariableDescriptorWithElement(variableInfo, this, nameof(PropertyElementNet.VariableDescriptor));

            (this.Drawing as IUpdateUserProgramService)?.SetNeedUpdateProgram();
        }
    }

    protected override void OnVariablePastedToDocument()
    {
        var variableInfo = ((PropertyElementNet)property).VariableDescriptor;
        // With no descriptor the existing links are left as they are.
        if (variableInfo is null)
        {
            return;
        }

        // Pasted copies drop the links they carried and relink to the readers of the same
        // descriptor.
        UnlinkFromAllElements();

        LinkWithElements(variableInfo.GetReadVariables());
    }

    public override IRealVariable GetVariable(ProgramCode program)
    {
        var variableInfo = GetProperty<PropertyElementNet>(this).VariableDescriptor;
        // Negative means no temporary for this build, so the descriptor's variable is used
        // directly.
        if (_intermediateVariableIndex < 0)
        {
            return variableInfo.GetVariable(program);
        }

        // The temporary is created in RAM with the descriptor's type only if the program does not
        // hold it yet.
        return program.GetVariable(_intermediateVariableIndex)
            ?? program.CreateVariable(_intermediateVariableIndex, variableInfo.TypeVariable, StorageType.Ram);
    }

    protected internal override void RestoreVariableReference()
    {
        var pr = (PropertyElementNet)property;
        // Keeps this idempotent: a reference already targeting this element means nothing is
        // registered twice.
        if (pr.VariableDescriptor.GetReferences().Any(item => item.EqualsTarget(this)))
        {
            return;
        }

        pr.VariableDescriptor.SetWritingElement(this, MVP.BaseViewModel.GetPropertyName(() => pr.VariableDescriptor));
    }

    internal override sealed void OnRemovingElement()
    {
        base.OnRemovingElement();
        // Only a DrawingDocument is flagged for a program rebuild.
        if (this.Drawing is DrawingDocument drawing)
        {
            drawing.SetNeedUpdateProgram();
        }
    }

    public sealed override bool CheckCompatibility(DeviceDescription description, out string error)
    {
        error = null;
        // Without a device description the element counts as compatible.
        if (description == null)
        {
            return true;
        }
        else
        {
            // Inside a macro the element is always rejected.
            if (this.Drawing is Macro)
            {
                error = this.Parent != null ? string.Format(Resources.String324, this.Descriptor) : Resources.String507;
                return false;
            }

            // Otherwise the device needs holding-register storage; the error text depends on
            // whether the element has a parent.
            if (DeviceDescription.ExistTypeStorage(description, StorageType.HoldingReg))
            {
                return true;
            }
            error = this.Parent != null ? string.Format(Resources.String324, this.Descriptor) : string.Format(Resources.String508, this);
            return false;
        }
    }

    public Element CreateElementThatUpdateStorageContainer(BaseVariableInfo variableInfo, DataCompiler data, IAdditionalVariableRepository inputVariableRepository)
    {
        var tolerance = ((PropertyElementNet)this.Property).Tolerance.Value;
        // A temporary from analysis takes priority over updating straight from the descriptor.
        if (_intermediateVariableIndex >= 0)
        {
            return ElementThatUpdateStorageContainerParameter.FromTemporaryVariable(_intermediateVariableIndex, variableInfo, tolerance, inputVariableRepository);
        }

        return ElementThatUpdateStorageContainerParameter.From(variableInfo, tolerance, inputVariableRepository);
    }

    /// <summary>
    /// This is an iterator that yields nothing; its side effects happen only when the caller
    /// enumerates it.
    /// </summary>
    protected override IEnumerable GetLinkedElementsForAnalise(DataCompiler data)
    {
        data.RemoveFromEndOfCycle(this);

        // Reset first, so a missing descriptor leaves GetVariable reading the descriptor path.
        _intermediateVariableIndex = -1;

        var variableInfo = ((PropertyElementNet)this.property).VariableDescriptor;

        if (variableInfo == null)
        {
            yield break;
        }

        if (variableInfo.IsVirtual)
        {
            // Virtual descriptors cannot be written and abort compilation.
            throw new CompilerException();
        }

        _intermediateVariableIndex = data.CreateTemporaryVariableElement(variableInfo.TypeVariable).IndexVariable;

        // Queued at the end of the program, built from the temporary's index and the descriptor.
        data.AddElementToProgramEnd(new ElementThatCopyToVariableDescriptor(_intermediateVariableIndex, variableInfo));

        yield break;
    }

    public override object Clone()
    {
        return (ElementNetWriting)base.Clone();
    }

    protected override int GetStartingRegister()
    {
        // The register base is the first modbus address of the device's holding-register storage,
        // parsed as an integer.
        var regDiap = ((DrawingDocument)this.Drawing).DeviceDescription.Architecture.StorageDescriptions.Find(item => item.StorageType == StorageType.HoldingReg);
        return int.Parse(regDiap.modbusValues[0].AddressRegister);
    }

    protected override string GetToolTipContent()
    {
        // A null comment gives a null tooltip.
        return ((PropertyElement)GetProperties()).Comment?.ToString().ToHtml();
    }

    protected override void LinkToVariableDescriptor(BaseVariableInfo variableDescriptor)
    {
        variableDescriptor.SetWritingElement(this, nameof(PropertyElementNet.VariableDescriptor));
    }

    public override string ToString()
    {
        return $"{Resources.OutputNetworkVariable} {title}";
    }

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        // Single throws unless exactly one descriptor is attached.
        var varInfo = (BaseVariableInfo)GetVariableDescriptors().Single();
        VariableType sourceType = varInfo.GetRealVariable(program).Template.ValueType;

        // Type mismatch is allowed only for a Real descriptor: an Analog source with a Real
        // descriptor passes, an Analog source with a Numeric descriptor throws.
        if (sourceType != varInfo.TypeVariable && varInfo.TypeVariable != VariableType.Real)
        {
            throw new InvalidOperationException();
        }

        switch (sourceType)
        {
            case VariableType.Discrete:
                // Discrete sources get a four-byte constant block from BitConverter and a BTOI
                // block before the shared numeric path.
                var block = BitConverter.GetBytes(0xFFFF);
                program.AddConstantBlockToCode(block);
                Methods.Blocks[FB.BCON](program, block);

                program.AddFunctionalBlockToCode(FB.BTOI);
                Methods.Blocks[FB.BTOI](program);
                goto case VariableType.Analog;
            case VariableType.Analog:
            case VariableType.Real:
            case VariableType.Numeric:
                base.BuildToProgram(program, compiler, context);
                break;

            default:
                throw new NotSupportedException();
        }
    }
}
