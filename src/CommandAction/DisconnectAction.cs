/*
 * Inverse of ConnectAction: Execute runs the base UnExecute and UnExecute runs the base Execute,
 * with Initialize called at construction.
 */
using Nevron.Diagram;

namespace ProgramRelayFBD.CommandAction
{
	internal sealed class DisconnectAction : ConnectAction
	{
        public DisconnectAction(NDrawingDocument document, NRoutableConnector connector) : base(document, connector) {
			Initialize();
		}

        public override bool Execute() {
			return base.UnExecute();
		}

        public override bool UnExecute() {
			return base.Execute();
		}
	}
}
