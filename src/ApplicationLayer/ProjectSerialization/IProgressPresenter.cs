/*
 * Integer progress reporter and host that also exposes caption text, maximum value and marquee
 * style.
 */
using Owen.General.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public interface IProgressPresenter : IProgressHost<int>, IProgress<int>
{
    string Text { get; set; }
    int MaxValue { get; set; }
    bool IsMarqueStyle { get; set; }
}
