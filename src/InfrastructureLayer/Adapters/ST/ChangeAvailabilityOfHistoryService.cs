using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
	/// <summary>
	/// Passes on to a function editor's history what the ST add-on says about undo and redo.
	/// </summary>
	public sealed class ChangeAvailabilityOfHistoryService
	{
		/// <summary>
		/// Nothing happens for a missing document or one whose history the add-on does not keep.
		/// </summary>
		public void ChangeUndoTo(bool isAvailable, IDocument document)
		{
			(document?.GetHistoryService() as HistoryService)?.ChangeUndoAvailability(isAvailable);
		}

		public void ChangeRedoTo(bool isAvailable, IDocument document)
		{
			(document?.GetHistoryService() as HistoryService)?.ChangeRedoAvailability(isAvailable);
		}
	}
}
