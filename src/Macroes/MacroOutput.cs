/*
 * Models a macro output element with two roles: inside a macro's own diagram, and placed in a
 * parent document once DocumentLayer is set. In the first role it writes the incoming stack value
 * to its own simulation variable. In the second it shows that value in the parent element's
 * matching value shape during simulation and online debugging. Both construction paths attach a
 * PropertyMacroOutput and a simulation variable named by the title and typed by the input port.
 * The nested property class keeps the title in step with the output name and refuses type changes
 * while the input port is connected.
 */
#nullable disable
using Nevron.GraphicsCore;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.UI.WinForm.Controls;
using Owen.Compiling;
using Owen.Compiling.OnlineDebugging;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.TypeConverters;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using VariableType = Owen.ProgrammableRelay.VariableType;

namespace ProgramRelayFBD.Macroes;

/// <summary>
/// Класс, представляющий выход макроса
/// </summary>
[Serializable]
public sealed class MacroOutput : ElementOutput, IMacroIO, IReorderablePlug
{
    /// <summary>
    /// When non-null, the output counts as placed in a parent document; SimulationInput,
    /// CreateInputDebugCommands and BuildToProgram all branch on it.
    /// </summary>
    [NonSerialized] private INElementContainer _documentLayer;

    /// <summary>
    /// Id of the element on _documentLayer whose OutputValueShapes hold the shape for this output;
    /// read by GetAssociatedParentValueShape.
    /// </summary>
    [NonSerialized] private Guid guidParentElement = Guid.Empty;
    /// <summary>
    /// Written by BuildToProgram and returned by GetVariableDescriptor; it is not serialized, so
    /// OnDeserialized rebuilds it.
    /// </summary>
    [NonSerialized] private BaseVariableInfo _simulateVariable;

    public INElementContainer DocumentLayer
    {
        get => _documentLayer;
        set => _documentLayer = value;
    }

    public Guid UniqueIdParentElement
    {
        get => guidParentElement;
        set => guidParentElement = value;
    }

    /// <summary>
    /// Конструктор, создающий элемент МА
    /// </summary>
    public MacroOutput()
    {
    }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="title">Название элемента</param>
    /// <param name="indexOutput">Индекс выхода</param>
    /// <param name="pointTopLeft">Начальная точка выхода макроса</param>
    public MacroOutput(string title, int indexOutput, NPointF pointTopLeft, ElementBaseDirector buildDirector) : base(indexOutput, pointTopLeft, buildDirector)
    {
        this.title = title;
        var propertyMacroOutput = new PropertyMacroOutput(this);
        property = propertyMacroOutput;
        // TypeOutput reads the line type of the first port, or Bool when there are no ports, so
        // the property must be assigned first.
        _simulateVariable = CreateVariableInfo(title, propertyMacroOutput.TypeOutput);
        Name = $"{Resources.OutputName}{indexOutput}";
    }

    /// <summary>
    /// Swaps the build director and reapplies the name-based title so the shortening rule runs
    /// again.
    /// </summary>
    public void UpdateBuilder(ElementBaseDirector director)
    {
        _buildDirector = director;
        UpdateTitle(((PropertyMacroOutput)property).NameOutput);
    }

    private MacroOutput(MacroOutputSnapshot snapshot, ElementBaseDirector buildDirector) : base(snapshot.ElementOutputSnapshot, buildDirector)
    {
        Name = $"{Resources.OutputName}{snapshot.ElementOutputSnapshot.Index}";
    }

    /// <summary>
    /// Takes the variable type from the one Input port in the snapshot; Single throws when there
    /// are none or several. The property and variable are set before InitializeBySnapshot runs.
    /// </summary>
    internal static MacroOutput FromSnapshot(MacroOutputSnapshot snapshot)
    {
        VariableType variableType = snapshot.ElementOutputSnapshot.ElementSnapshot.Ports
                .Single((PortConnection item) => item.TypePort == PortType.Input)
                .TypeLine;

        var result = new MacroOutput(
                snapshot, 
                new InputOutputDirector(
                        ElementBuilder.Instance, 
                        fontName: ElementBlock.FontName, 
                        fontSize: snapshot.ElementOutputSnapshot.ElementSnapshot.FontSize,
                        typeInput: variableType, 
                        typeOutput: null, 
                        width: 30f));
        
        var property = new PropertyMacroOutput(result, snapshot);
        result.property = property;
        result._simulateVariable = CreateVariableInfo(snapshot.ElementOutputSnapshot.ElementSnapshot.Title, variableType);

        result.InitializeBySnapshot(snapshot.ElementOutputSnapshot.ElementSnapshot, null);

        return result;
    }

    public MacroOutputSnapshot CreateSnapshot()
    {
        var outputProperty = (PropertyMacroOutput)property;
        // Pairs the base element snapshot with the output name, which FromSnapshot hands back to
        // PropertyMacroOutput.
        return new MacroOutputSnapshot(base.CreateSnapshot(), outputProperty.NameOutput);
    }

    private void UpdateTitle(string nameOutput)
    {
        // Names of up to 14 characters are kept; a 20-character name becomes its first 11
        // characters plus an ellipsis, 12 in all.
        Title = nameOutput.Length <= 14 ? nameOutput : nameOutput[..11] + "…";
    }

    public override void CreateNonSerializedObjects()
    {
        base.CreateNonSerializedObjects();
        // Only when copy protection is off, one more ability bit is combined into the existing
        // mask.
        if (!Protection.Copy) Protection = new NAbilities(Protection.Mask | (AbilitiesMask)2097152);
    }

    public override IEnumerable<NCommand> GetContextMenuCommands(
            NDrawingView view,
            IContextMenuCommandFactory contextMenuCommandFactory)
    {
        // Union merges the macro-specific commands with the base ones and drops duplicates.
        return base.GetContextMenuCommands(view, contextMenuCommandFactory)
                .Union(MacroContextCommandFactory.GetElementContextCommands(this));
    }

    public override void SimulationInput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        if (_documentLayer == null)
        {
            base.SimulationInput(program, compiler, context);
            return;
        }

        // When no matching shape exists, the method returns before popping, leaving the stack
        // untouched.
        ShapeValue shape = GetAssociatedParentValueShape();
        if (shape is null)
        {
            return;
        }

        StackCell source = program.Stack.Pop();
        // For Bool, only the lowest bit of the first four bytes survives: 3 becomes 1 and 2
        // becomes 0.
        if (shape.TypeValue == VariableType.Bool)
            source = new StackCell(BitConverter.GetBytes(BitConverter.ToUInt32(source.Value, 0) & 1U), $"{source}");

        // The array is taken before posting so the UI update shows this step's value.
        byte[] value = source.Value;
        context.Post(() =>
        {
            shape.SetNewValue(value);
            shape.Visible = true;
        });

        // Pushing the possibly masked cell back keeps the stack depth unchanged for later
        // instructions.
        program.Stack.PushCell(source);
    }

    public override IEnumerable<IUserProgramCommand> CreateInputDebugCommands(
            ProgramSnapshot programSnapshot,
            IVisibleElementSpecification specification,
            DebugValueRepository debugValueRepository,
            ISynchronizationContext syncContext)
    {
        // Without a parent diagram there is no shape to show, so no debug commands are made.
        if (_documentLayer == null) yield break;

        ShapeValue shape = GetAssociatedParentValueShape();
        if (shape is null)
        {
            yield break;
        }

        // Only a shape that meets the visibility rule gets a read command, but its visibility is
        // still updated below.
        bool isVisible = specification.IsSatisfied(shape);

        if (isVisible)
        {
            // The read is tied to the next instruction number of the first snapshot stack cell.
            yield return CreateStackReadingDebuggingCommand(shape, programSnapshot.StackCells.ElementAt(0).NextInstructionNumber);
        }

        syncContext.Post(() => SetValueShapeVisible(shape, isVisible));
    }

    /// <summary>
    /// Fails when the element is not on a Macro. The list of parent ElementMacro ids to the root
    /// identifies one nesting path. An empty path, an already handled path, or a layer without
    /// IOrderSorting nodes yields nothing. Otherwise the path is recorded, the macro's
    /// variable-writing elements are queued for the end of the cycle, and order-sorting nodes are
    /// yielded in OrderComparer order, macro inputs and outputs excluded.
    /// </summary>
    protected override IEnumerable GetLinkedElementsForAnalise(DataCompiler data)
    {
        if (Drawing is not Macro macro)
        {
            throw new InvalidOperationException();
        }

        var macroLayer = macro.ActiveLayer;

        var levels = GetParentElementsToRoot()
            .Select((ElementMacro item) => item.UniqueId)
            .ToList();

        if (levels.Count == 0)
        {
            yield break;
        }

        if (data.HandledMacrosWithOrder.Any((List<Guid> item) => item.SequenceEqual(levels)))
        {
            yield break;
        }

        if (!macroLayer.Nodes.OfType<IOrderSorting>().Any())
        {
            yield break;
        }

        // The iterator is lazy, so the path is recorded only once enumeration reaches this point;
        // later calls for the same path then stop early.
        data.HandledMacrosWithOrder.Add(levels);
        data.AddToEndOfCycle(macro.GetVariableWritingElements());

        NNodeList nNodeList = macroLayer.Children(new NOrFilter(
                new NAndFilter(
                        new NInstanceOfTypeFilter(typeof(IOrderSorting)),
                        new NNotFilter(new NInstanceOfTypeFilter(typeof(IMacroIO))))));

        nNodeList.Sort(OrderComparer.Current);

        foreach (INNode item in nNodeList)
        {
            yield return item;
        }
    }

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler,
            ISynchronizationContext context)
    {
        // Inside a parent document the value goes to the parent shape through SimulationInput, so
        // nothing is written here.
        if (_documentLayer != null)
        {
            return;
        }

        // Pops the incoming value and stores it as the simulation value of this output's variable.
        StackCell cell = program.Stack.Pop();
        _simulateVariable.GetVariable(program).SetSimulationValue(cell.Value);
    }

    protected internal override IVariableDescriptor GetVariableDescriptor() => _simulateVariable;

    protected override void OnDeserialized()
    {
        _simulateVariable = CreateVariableInfo(title, ((PropertyMacroOutput)property).TypeOutput);
    }

    private static BaseVariableInfo CreateVariableInfo(string title, VariableType variableType) => new MacroVariableInfo { NameVariable = title, TypeVariable = variableType };

    /// <summary>
    /// Returns null when the parent id is missing, is not an Element, or has no shape whose
    /// ElementId equals this output's id; callers first check that _documentLayer is set.
    /// </summary>
    private ShapeValue GetAssociatedParentValueShape() => _documentLayer.GetChildFromUniqueId(guidParentElement) is Element elementParent
            ? elementParent.OutputValueShapes.FirstOrDefault(item => Equals(item.ElementId, UniqueId))
            : null;

    /// <summary>
    /// Sets the output index from the position chosen by reordering; GetIndex reads the same field.
    /// </summary>
    public void SetIndexByPosition(int index) => indexOutput = index;

    public int GetIndex() => indexOutput;

    /// <summary>
    /// Each saved plug is connected to this element's single NPointPort, and the port takes the
    /// saved line type; Single throws unless exactly one such port exists, and with several
    /// connectors the last line type wins.
    /// </summary>
    protected override void RestoreConnections(List<(int, NPlug, PortConnection)> connectors)
    {
        foreach (var connector in connectors)
        {
            NPlug currentPlug = connector.Item2;
            PortConnection serializedInputPort = connector.Item3;

            PortConnection defaultPort = Ports
                .Children(new NInstanceOfTypeFilter(typeof(NPointPort)))
                .Cast<PortConnection>()
                .Single();
            currentPlug.Connect(defaultPort);
            defaultPort.TypeLine = serializedInputPort.TypeLine;
        }
    }

    /// <summary>
    /// Внутренний класс описывающий свойства элемента
    /// </summary>
    [Serializable]
    [NoMacro]
    internal sealed class PropertyMacroOutput : PropertyElement
    {
        private string nameOutput;

        [MyCategory("String51")]
        [MyDisplayName("String167")]
        public string NameOutput
        {
            get => nameOutput;
            set
            {
                nameOutput = value;
                ((MacroOutput)element).UpdateTitle(nameOutput);
            }
        }

        private bool ShouldSerializeNameOutput() => false;

        [MyCategory("String51")]
        [MyDisplayName("String165")]
        [MyDescription("String166")]
        [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
        public VariableType TypeOutput
        {
            // Reads the line type of the first port, falling back to Bool when the element has no
            // ports.
            get
            {
                var macroOutput = (MacroOutput)ParentElement;

                return macroOutput.Ports is not null && macroOutput.Ports.ChildrenCount() > 0
                    ? ((PortConnection)macroOutput.Ports.GetChildAt(0)).TypeLine
                    : VariableType.Bool;
            }
            // While the input port has plugs, a warning is shown and the old type is kept.
            // Otherwise the change is announced with the old value, then the port and the
            // simulation variable both take the new type. With no ports, the value is ignored.
            set
            {
                var macroOutput = (MacroOutput)ParentElement;
                if (macroOutput.Ports is not null && macroOutput.Ports.ChildrenCount() > 0)
                {
                    var inputPort = (PortConnection)macroOutput.Ports.GetChildAt(0);
                    if (inputPort.Plugs != null && inputPort.Plugs.Count > 0)
                    {
                        MessageBoxEx.Show(Resources.String198, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
                        return;
                    }
                    OnPropertyVariableTypeChanging("TypeOutput", TypeOutput);
                    inputPort.TypeLine = value;
                    ((MacroOutput)element)._simulateVariable.TypeVariable = value;
                }
            }
        }

        private bool ShouldSerializeTypeOutput() => false;

        public PropertyMacroOutput()
        {
        }

        public PropertyMacroOutput(Element element) : base(element)
        {
            // The output name starts as the element's current title.
            nameOutput = element.Title;
        }

        internal PropertyMacroOutput(Element element, MacroOutputSnapshot elementSnapshot)
                : base(element, elementSnapshot.ElementOutputSnapshot.ElementSnapshot)
        {
            // Restores the output name from the snapshot instead of the title.
            nameOutput = elementSnapshot.OutputName;
        }

        /// <summary>
        /// After base handling, marks the macro document as modified, only when the element sits on
        /// a Macro.
        /// </summary>
        public override void OnPropertyChanged(IFormView mainForm)
        {
            base.OnPropertyChanged(mainForm);
            (ParentElement.Drawing as Macro)?.SetModifiedDocument();
        }
    }
}
