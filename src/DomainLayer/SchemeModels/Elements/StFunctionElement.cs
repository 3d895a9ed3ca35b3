/*
 * A diagram block that refers to a function by FunctionUId and keeps its inner blocks in its build
 * director. It can be made in two ways, and each one needs an initialization call afterwards.
 * Create builds a fresh element and then calls Initialize. FromSnapshot rebuilds the element,
 * director included, from a StFunctionElementSnapshot and then calls InitializeBySnapshot.
 * CreateSnapshot produces what FromSnapshot consumes. Building does not emit code here; it raises
 * a domain event carrying the element, the program and the context.
 */
using System;
using System.Collections.Generic;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Owen.Compiling;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    [Serializable]
    public sealed class StFunctionElement : ElementBlock
    {
        #region construction

        public StFunctionElement()
        {
        }

        /// <summary>
        /// Starts at NPointF.Empty. Both private constructors set descriptor to a single space.
        /// </summary>
        StFunctionElement(string name, Guid functionUId, ElementBaseDirector director)
            : base(name, director, NPointF.Empty, false)
        {
            FunctionUId = functionUId;
            Property = new PropertyElement(this);
            descriptor = " ";
        }

        public static StFunctionElement Create(string name, Guid functionUId, ElementBaseDirector director, Guid lastModificationId)
        {
            // LastModificationId is init-only, so it can be set only in an object initializer like
            // this one or in a constructor.
            var element = new StFunctionElement(name, functionUId, director)
            {
                LastModificationId = lastModificationId,
            };
            element.Initialize();
            return element;
        }

        StFunctionElement(StFunctionElementSnapshot snapshot)
            : base(snapshot.ElementBlockSnapshot, MacroBlocksDirector.FromSnapshot(snapshot.FunctionalBlocksDirectorSnapshot))
        {
            FunctionUId = snapshot.FunctionUId;
            Property = new PropertyElement(this);
            descriptor = " ";
            LastModificationId = snapshot.LastModificationId;
        }

        internal static StFunctionElement FromSnapshot(StFunctionElementSnapshot snapshot)
        {
            var element = new StFunctionElement(snapshot);
            element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
            return element;
        }

        #endregion

        #region overrides

        public override PropertyElement Property { get; set; }

        public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            var editCommand = contextMenuCommandFactory.CreateEditStFunctionCommand(() => FunctionUId);
            // Clicking Edit is handled exactly like a double-click on this element in the view.
            // The Edit command is yielded first, ahead of every base command.
            editCommand.Click += (sender, args) => { MouseActionService.HandleDoubleClick(this, view); };
            yield return editCommand;
            foreach (var command in base.GetContextMenuCommands(view, contextMenuCommandFactory))
                yield return command;
        }

        public override void AddIdentificatorToCollection()
        {
            // With no identifier collection, the base registration is skipped entirely.
            if (IdentificatorsCollection == null) return;
            base.AddIdentificatorToCollection();
        }

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            DomainEvents.Raise(new StFunctionBuildingStartedEvent(this, program, context));
        }

        #endregion

        #region Properties

        public Guid FunctionUId { get; }
        public Guid LastModificationId { get; init; }

        /// <summary>
        /// The type name is the function id as text. So two elements share a type name only when
        /// they refer to the same function.
        /// </summary>
        public override string NameType => FunctionUId.ToString();

        #endregion

        public StFunctionElementSnapshot CreateSnapshot()
        {
            // The cast throws InvalidCastException if _buildDirector is not a
            // FunctionalBlocksBaseDirector. The element's title is stored as the snapshot's Name.
            return new StFunctionElementSnapshot(CreateElementBlockSnapshot(), FunctionUId, LastModificationId, ((FunctionalBlocksBaseDirector)_buildDirector).CreateSnapshot(), title);
        }
    }
}
