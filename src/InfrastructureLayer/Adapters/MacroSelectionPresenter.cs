/*
 * Holds the drawing document and the factory so the view can open the macro library group with one
 * call, passing a handler that blocks removal; it also keeps a settable selected master for
 * callers.
 */
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public class MacroSelectionPresenter
{
    private NMaster _selectedComponent;
    private readonly MacroLibraryGroupFactory _factory;
    private readonly DrawingDocument _document;

    public NMaster SelectedComponent { get => _selectedComponent; set => _selectedComponent = value; }

    public MacroSelectionPresenter(MacroLibraryGroupFactory factory, DrawingDocument document)
    {
        _document = document;
        _factory = factory;
    }

    public NLibraryGroup OpenLibraryGroup(Type documentType, NLibraryBrowser browser)
    {
        // Setting Cancel on every NodeRemoving event keeps macros from being deleted out of the
        // library document.
        ChildNodeCancelEventHandler removeMacroElementHandler = args => args.Cancel = true;
        return _factory.OpenLibraryGroup(_document, browser, documentType, removeMacroElementHandler);
    }
}
