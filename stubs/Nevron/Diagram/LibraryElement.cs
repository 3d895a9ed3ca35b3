// Stand-in for the diagram library's contract of shapes kept in a library (Nevron.Diagram).
namespace Nevron.Diagram
{
    /// <summary>A shape that can stand in a library: the group it is filed under and the text that describes it.</summary>
    public interface ILibraryElement
    {
        string GroupName { get; }

        string Descriptor { get; }
    }
}
