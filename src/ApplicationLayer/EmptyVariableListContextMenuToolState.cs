/*
 * Provides one shared variable-list context-menu state whose command list is always empty; the
 * private constructor keeps Instance as the only object.
 */
namespace ProgramRelayFBD.ApplicationLayer
{
	using System.Collections.Generic;
	using Nevron.UI.WinForm.Controls;

	internal sealed class EmptyVariableListContextMenuToolState : IVariableListContextMenuToolState
	{
		public static IVariableListContextMenuToolState Instance { get; } = new EmptyVariableListContextMenuToolState();

		private EmptyVariableListContextMenuToolState()
		{
		}

		public IEnumerable<NCommand> GetContextCommands(BaseVariableInfo info,
			ISelectVariableService service)
		{
			yield break;
		}
	}
}
