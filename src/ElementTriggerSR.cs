/*
 * Defines the FB.TriggerSr block element. It has only a base PropertyElement, and DefaultValue is
 * 0 on both the new-element and the snapshot path. BuildToProgram creates an FB.TriggerSr
 * instance, runs the simulator routine registered for FB.TriggerSr on it, and then appends the
 * instance to the program code. Restoring goes through FromSnapshot, because the snapshot
 * constructor is private.
 */
using Owen.Compiling;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD;

[Serializable]
public class ElementTriggerSR :
    ElementBlock, IBuilderContract
{
    public ElementTriggerSR() { }

    /// <summary>
    /// DefaultValue is set to 0, the descriptor and group name come from resources, and a plain
    /// PropertyElement is bound to this element.
    /// </summary>
    public ElementTriggerSR(string title, ElementBaseDirector buildDirector)
        : base(title, buildDirector, new(0, 0), false, FB.TriggerSr)
    {
        DefaultValue = 0;
        Descriptor = Properties.Resources.String138;
        groupName = Properties.Resources.String101;
        property = new PropertyElement(this);
    }

    /// <summary>
    /// Restored elements also get DefaultValue 0 and a property built from the element-level
    /// snapshot.
    /// </summary>
    private ElementTriggerSR(DomainLayer.SchemeModels.Elements.ElementBlockSnapshot snapshot, ElementBaseDirector buildDirector) : base(snapshot,
        buildDirector)
    {
        DefaultValue = 0;
        groupName = Properties.Resources.String101;
        property = new PropertyElement(this, snapshot.ElementSnapshot);
    }

    /// <summary>
    /// The director comes from FunctionalBlocksDirector, and InitializeBySnapshot applies the rest
    /// of the element data once the object exists.
    /// </summary>
    internal static ElementTriggerSR FromSnapshot(DomainLayer.SchemeModels.Elements.ElementBlockSnapshot snapshot)
    {
        var element = new ElementTriggerSR(snapshot, FunctionalBlocksDirector.From<ElementTriggerSR>());
        element.InitializeBySnapshot(snapshot.ElementSnapshot);
        return element;
    }

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        FunctionalBlockInstance newIstance = program.CreateBlockInstance(this, FB.TriggerSr);
        // The simulator routine is selected by the FB.TriggerSr constant rather than by TypeFB,
        // and it runs on the instance before the instance enters the program code.
        Simulator.Methods.Blocks[FB.TriggerSr](program, newIstance.Instance);
        program.AddFunctionalBlockToCode(newIstance);
        string text = TypeFB.ToString() + Identificator.ToString();
    }

    public object GetValueToBuilder(string nameProperty, IProgram program)
    {
        throw new Exception("The method or operation is not implemented.");
    }

    public int IdFB
    {
        get { return (int)typeFB; }
    }
}
