/*
 * Defines the INSERT_NBIT bit-insertion element. Its FB is fixed by the titled constructor and its
 * ports come from FunctionsDirector.From for this type. BuildToProgram runs the block's simulator
 * entry and then adds the block to the program code. Unlike most elements here, the class is not
 * sealed.
 */
using System;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD;

[Serializable]
public class ElementPUTBIT: Element, IBuilderContract
{
    #region .ctor

    public ElementPUTBIT()
    {
    }

    /// <summary>
    /// Always INSERT_NBIT; only the title varies.
    /// </summary>
    public ElementPUTBIT(string title)
        : base(title, FunctionsDirector.From<ElementPUTBIT>(), new NPointF(0, 0), false, FB.INSERT_NBIT)
    {
        this.Descriptor = Resources.String111; //"Запись битов в ячейку.";
        this.groupName = Resources.String110; // "Функции битовых операций";
        this.property = new PropertyElement(this);
    }

    private ElementPUTBIT(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot, ElementBaseDirector director)
        : base(snapshot, director)
    {
        this.groupName = Resources.String110; // "Функции битовых операций";
        this.property = new PropertyElement(this, snapshot);
    }

    internal static ElementPUTBIT FromSnapshot(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot)
    {
        // Obtains the director the same way as the titled constructor, then applies the saved
        // state.
        var element = new ElementPUTBIT(snapshot, FunctionsDirector.From<ElementPUTBIT>());
        element.InitializeBySnapshot(snapshot);

        return element;
    }
    #endregion

    #region Overrides of Element

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        // Runs the simulator entry before adding the block to the code.
        Methods.Blocks[TypeFB].Invoke(program, null);
        TypeFB.ToString();
        program.AddFunctionalBlockToCode(TypeFB);
    }

    public object GetValueToBuilder(string nameProperty, IProgram program)
    {
        throw new Exception("The method or operation is not implemented.");
    }

    public int IdFB => (int)typeFB;

    #endregion
}
