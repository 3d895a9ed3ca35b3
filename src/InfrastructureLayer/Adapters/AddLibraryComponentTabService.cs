using System.Drawing;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

/// <summary>
/// Opens a library document as a tab of the component library, set up like the macro tab: one
/// element selected at a time and elements dragged out with the editor's own move tool.
/// </summary>
public sealed class AddLibraryComponentTabService
{
    private readonly NLibraryBrowser _libraryBrowser;

    public AddLibraryComponentTabService(NLibraryBrowser libraryBrowser)
    {
        _libraryBrowser = libraryBrowser;
    }

    /// <summary>
    /// The name identifies the tab; null images leave the tab without pictures.
    /// </summary>
    public NLibraryGroup AddTabFromDocument(NLibraryDocument document, string name, Image image, Image smallImage)
    {
        var group = _libraryBrowser.OpenLibraryGroup(document);
        group.Name = name;
        group.View.Selection.Mode = DiagramSelectionMode.Single;
        group.View.ReplaceTool(NDWFR.ToolLibraryMove, new NMyLibraryMoveTool(), true);
        group.Image = image;
        group.SmallImage = smallImage;
        return group;
    }
}
