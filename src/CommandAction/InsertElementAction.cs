/*
 * Insert command that preserves node state across undo and redo. UnExecute snapshots an
 * IMementoOriginator node before the base undo, and Execute restores it after the base insert,
 * passing null before any undo.
 */
using Nevron.Diagram;
using Nevron.Dom;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.History;

namespace ProgramRelayFBD.CommandAction
{
	internal class InsertElementAction : InsertedCommand
	{
		protected StateMemento _state;

		public InsertElementAction(INNode shape, NLayer layer) : base(shape, layer)
		{
		}

        public override bool Execute() {
			bool result = base.Execute();
			(node as IMementoOriginator)?.SetStateMemento(_state);
			return result;
		}

        public override bool UnExecute() {
			if (node is IMementoOriginator originator)
			{
				_state = originator.CreateStateMemento();
			}
			return base.UnExecute();
		}

    }
}
