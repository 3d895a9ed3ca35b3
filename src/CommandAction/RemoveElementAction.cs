/*
 * Removal as an inverted insert: Execute runs the insert's UnExecute, which snapshots the node
 * before removing it. UnExecute reinserts it via Execute, restoring that snapshot.
 */
using Nevron.Dom;
using Nevron.Diagram;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.CommandAction
{
	internal sealed class RemoveElementAction : InsertElementAction
	{
        public RemoveElementAction(INNode shape, NLayer layer) : base(shape, layer)
        {
            _state = (shape as IMementoOriginator)?.CreateStateMemento();
        }

        public override bool Execute() {
			return base.UnExecute();
		}

        public override bool UnExecute() {
			return base.Execute();
		}

    }
}
