/*
 * View that sets, clears and exposes a text filter.
 */
namespace ProgramRelayFBD.Views
{
    public interface IFilterableView
    {
        void SetFilter(string filter);
        void ClearFilter();
        string Filter { get; }

    }
}
