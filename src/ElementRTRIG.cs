/*
 * Defines the FB.RTrigger block element for the scheme. It has only a base PropertyElement.
 * BuildToProgram creates an FB.RTrigger instance, lets the simulator routine for TypeFB set it up,
 * and appends it to the program code. A new element comes from the public constructor; a saved one
 * comes back through FromSnapshot.
 */
using Owen.Compiling;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD;

[Serializable]
public class ElementRTRIG :
    ElementBlock, IBuilderContract
{
    public ElementRTRIG() { }

    /// <summary>
    /// The descriptor and group name are read from resources, and a plain PropertyElement is bound
    /// to this element.
    /// </summary>
    public ElementRTRIG(string title, ElementBaseDirector buildDirector)
        : base(title, buildDirector, new(0, 0), false, FB.RTrigger)
    {
        Descriptor = Properties.Resources.String100;
        groupName = Properties.Resources.String101;
        base.property = new PropertyElement(this);
    }

    private ElementRTRIG(DomainLayer.SchemeModels.Elements.ElementBlockSnapshot snapshot, ElementBaseDirector buildDirector)
        : base(snapshot, buildDirector)
    {
        groupName = Properties.Resources.String101;
        base.property = new PropertyElement(this, snapshot.ElementSnapshot);
    }

    /// <summary>
    /// The snapshot constructor is private, so this is the way to restore the element: the director
    /// comes from FunctionalBlocksDirector, and InitializeBySnapshot then applies the element-level
    /// data.
    /// </summary>
    internal static ElementRTRIG FromSnapshot(DomainLayer.SchemeModels.Elements.ElementBlockSnapshot snapshot)
    {
        var element = new ElementRTRIG(snapshot, FunctionalBlocksDirector.From<ElementRTRIG>());
        element.InitializeBySnapshot(snapshot.ElementSnapshot);
        return element;
    }

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        FunctionalBlockInstance newIstance = program.CreateBlockInstance(this, FB.RTrigger);
        // The simulator routine for TypeFB is applied to the instance before it is added to the
        // program code.
        Simulator.Methods.Blocks[TypeFB](program, newIstance.Instance);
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
