/*
 * Builds the DTRIG function block into a program. An element is made directly from a title and
 * director, or restored from a snapshot through FromSnapshot. At build time a DTRIG block instance
 * is created, passed to the simulator handler for TypeFB and then added to the program code.
 */
using System;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Блок, который срабатывает только тогда когда состояние переменной "0-1" меняется на "0".
    /// </summary>
    [Serializable]
    public sealed class ElementDTRIG : ElementBlock, IBuilderContract
    {
        public ElementDTRIG()
        {
        }

        /// <summary>
        /// Placed at the origin with block type FB.DTRIG; the descriptor and group come from
        /// resources.
        /// </summary>
        public ElementDTRIG(string title, ElementBaseDirector buildDirector) : base(title, buildDirector, new NPointF(0, 0), false, FB.DTRIG)
        {
            descriptor = Resources.String139;
            groupName = Resources.String101;
            property = new PropertyElement(this, (string)null);
        }

        private ElementDTRIG(ElementBlockSnapshot snapshot, ElementBaseDirector buildDirector) : base(snapshot, buildDirector)
        {
            // Only the group is set here; unlike the public constructor, this one doesn't assign
            // the descriptor.
            groupName = Resources.String101;
            property = new PropertyElement(this, snapshot.ElementSnapshot);
        }

        internal static ElementDTRIG FromSnapshot(ElementBlockSnapshot snapshot)
        {
            // The director is derived from the element type, and InitializeBySnapshot runs only
            // after the property object exists.
            ElementDTRIG instance = new ElementDTRIG(snapshot, FunctionalBlocksDirector.From<ElementDTRIG>());
            instance.InitializeBySnapshot(snapshot.ElementSnapshot, null);
            return instance;
        }

        #region Override Methods

        /// <summary>
        /// Построение бинарного блока схемы программы
        /// </summary>
        protected override void BuildToProgram(ProgramCode program, Owen.Compiling.ICompiler compiler, Owen.Compiling.ISynchronizationContext context)
        {
            // The instance is always created as FB.DTRIG while the handler is chosen by TypeFB;
            // the block joins the code only after the handler has run.
            var blockInstance = program.CreateBlockInstance(this, FB.DTRIG);
            Simulator.Methods.Blocks[TypeFB](program, blockInstance.Instance);
            program.AddFunctionalBlockToCode(blockInstance);
        }

        #endregion

        #region Implementing IBuilderContract

        /// <summary>
        /// Получение значения свойств для постоения
        /// </summary>
        public object GetValueToBuilder(string nameProperty, IProgram program)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Идентификатор функционального блока
        /// </summary>
        public int IdFB
        {
            get { return (int)typeFB; }
        }

        #endregion
    }
}
