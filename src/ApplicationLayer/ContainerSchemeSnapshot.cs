
/*
 * Immutable pair of values, a duplicate view width and whether that view can be shown, fixed when
 * constructed.
 */
namespace ProgramRelayFBD.ApplicationLayer
{
	public sealed class ContainerSchemeSnapshot
	{
		public ContainerSchemeSnapshot(int duplicateViewWidth, bool canShowDuplcateView)
		{
			DuplicateViewWidth = duplicateViewWidth;
			CanShowDuplcateView = canShowDuplcateView;
		}

		public int DuplicateViewWidth { get; }

		public bool CanShowDuplcateView { get; }
	}
}
