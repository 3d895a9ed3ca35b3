/*
 * Defines the FB.FTrigger block element for the scheme. It carries only a base PropertyElement and
 * no settings of its own. BuildToProgram creates one FB.FTrigger instance in the program, lets the
 * simulator routine for TypeFB set up that instance, and then appends it to the program code.
 * Elements come either from the title-and-director constructor or from a saved snapshot through
 * FromSnapshot.
 */
using Owen.Compiling;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD;

[Serializable]
public class ElementFTRIG :
    ElementBlock, IBuilderContract
{
    public ElementFTRIG() { }

    /// <summary>
    /// Takes the descriptor and group name from resources and binds a plain PropertyElement to this
    /// element.
    /// </summary>
    public ElementFTRIG(string title, ElementBaseDirector buildDirector)
        : base(title, buildDirector, new(0, 0), false, FB.FTrigger)
    {
        descriptor = Properties.Resources.String102;
        groupName = Properties.Resources.String101;
        property = new PropertyElement(this);
    }

    private ElementFTRIG(DomainLayer.SchemeModels.Elements.ElementBlockSnapshot snapshot, ElementBaseDirector buildDirector) : base(snapshot,
        buildDirector)
    {
        groupName = Properties.Resources.String101;
        property = new PropertyElement(this, snapshot.ElementSnapshot);
    }

    /// <summary>
    /// The snapshot constructor is private, so restoring goes through here: the director comes from
    /// FunctionalBlocksDirector, and InitializeBySnapshot then applies the element-level snapshot
    /// data.
    /// </summary>
    internal static ElementFTRIG FromSnapshot(DomainLayer.SchemeModels.Elements.ElementBlockSnapshot snapshot)
    {
        var element = new ElementFTRIG(snapshot, FunctionalBlocksDirector.From<ElementFTRIG>());
        element.InitializeBySnapshot(snapshot.ElementSnapshot);
        return element;
    }

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        FunctionalBlockInstance newIstance = program.CreateBlockInstance(this, FB.FTrigger);
        // The simulator routine is looked up by TypeFB and receives the new instance before
        // AddFunctionalBlockToCode puts that instance into the program.
        Simulator.Methods.Blocks[TypeFB](program, newIstance.Instance);
        string text = TypeFB.ToString() + Identificator.ToString();

        program.AddFunctionalBlockToCode(newIstance);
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
