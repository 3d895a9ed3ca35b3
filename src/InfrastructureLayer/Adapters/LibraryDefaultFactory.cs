/*
 * Builds the component library for an FBD drawing: a tab of functions, a tab of function blocks, a
 * macro group, an optional tab of ST functions, and then any elements that the drawing's device
 * description adds. InitializeLibrary sets the order. It clears the shared tab dictionary,
 * registers the function and function-block tabs in it, opens the macro group through the injected
 * factory, adds the ST tab only when the device supports ST, and adds the device's elements last.
 * That last step relies on the dictionary already holding the fixed tabs, both to skip elements
 * that are already there and to reuse a tab with the same group name. The function, function-block
 * and device-element tabs cancel every node removal, while the macro group cancels a removal only
 * when the presenter refuses it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

#region LibraryDefaultFactory

internal sealed class LibraryDefaultFactory : ILibraryFactory
{
    /// <summary>
    /// Dictionary key and tab name for the built-in function tab. A device element whose group name
    /// is this same string lands in that tab.
    /// </summary>
    private const string NAME_GROUP_FUNCTION = "Function";
    /// <summary>
    /// Dictionary key and tab name for the built-in function-block tab, which device elements can
    /// also join by using this group name.
    /// </summary>
    internal const string NAME_GROUP_FUNCTIONBLOCK = "FunctionBlock";
    internal const string NameGroupMacroes = "Macroes";
    /// <summary>
    /// Tab name for the ST functions tab. That tab is not stored in the dictionary, so device
    /// elements never join it or get checked against it.
    /// </summary>
    internal const string NameGroupStFunctions = "fxST";
    /// <summary>
    /// Prefix joined to an element's NameType to resolve its class by reflection, so the name must
    /// end with the dot.
    /// </summary>
    internal const string NamespaceName = "ProgramRelayFBD.";
    private readonly LibraryPresenter _libraryController;
    /// <summary>
    /// Keyed by group name. Holds every fixed tab of the library being built, so BuilderExclusiveElements can
    /// reuse a tab whose group name is already taken and skip elements that are already present.
    /// </summary>
    private readonly Dictionary<string, NLibraryDocument> _stableComponentsDocuments;
    private readonly MacroLibraryGroupFactory _macroLibraryGroupFactory;
    private readonly AddLibraryComponentTabService _addLibraryComponentTab;


    /// <summary>
    /// The presenter must not be null, because its LibraryBrowser is read here to bind the tab
    /// service that every tab-adding method uses.
    /// </summary>
    public LibraryDefaultFactory(
        LibraryPresenter libraryController, MacroLibraryGroupFactory macroLibraryGroupFactory
    )
    {
        _libraryController = libraryController;
        _stableComponentsDocuments = new Dictionary<string, NLibraryDocument>();
        _macroLibraryGroupFactory = macroLibraryGroupFactory;
        _addLibraryComponentTab = new AddLibraryComponentTabService(libraryController.LibraryBrowser);
    }

    /// <summary>
    /// The container's Document must be a DrawingDocument, or the cast below throws.
    /// typeLibraryDocument must be a LibraryDocumentBase type with a parameterless constructor,
    /// because every tab is created from it by Activator.
    /// </summary>
    public void InitializeLibrary(IDocumentContainerWithLibraryComponents documentContainer, System.Type typeLibraryDocument)
    {
        var drawing = (DrawingDocument)documentContainer.Document;
        // The tabs of an earlier build were disposed with the library's bands.
        _stableComponentsDocuments.Clear();
        CreateFunctionLibrary(_libraryController, drawing, typeLibraryDocument);
        CreateFunctionBlockLibrary(_libraryController, drawing, typeLibraryDocument);
        CreateMacroesLibrary(drawing, typeLibraryDocument);
        // The ST tab is added only when the device description satisfies the ST specification.
        // Otherwise the library has no ST tab at all.
        if (DomainLayer.ST.StSupportedSpecification.Instance.IsSatisfied(drawing.DeviceDescription))
        {
            AddStFunctionTabToLibrary(drawing);
        }

        // Runs last because the duplicate check and tab reuse read only what the earlier steps
        // registered in the dictionary. Only device elements whose TypeDocument is TypeProc are
        // added.
        BuilderExclusiveElements(drawing, typeLibraryDocument, TypeDocument.TypeProc);
    }


    /// <summary>
    /// Walks the device's element list in order. It adds each matching element to the tab named by
    /// its group, and creates and registers that tab the first time the group appears.
    /// </summary>
    private void BuilderExclusiveElements(DrawingDocument drawing, System.Type typeLibraryDocument, TypeDocument typeDocument)
    {
        foreach (var item in drawing.DeviceDescription.listElements)
        {
            if (item.TypeDocument != typeDocument)
            {
                continue;
            }
            // An element counts as present when some registered tab holds an Element with the same
            // TypeFB and a runtime class name equal to NameType. Tabs created earlier in this loop
            // are searched too, so a second identical entry in the device list is skipped.
            if (_stableComponentsDocuments.Values.SelectMany(item => item.Nodes.OfType<NMaster>()).SelectMany(item => item.Nodes.OfType<Element>()).Any(child => child != null && child.TypeFB == item.TypeFB && child.GetType().Name == item.NameType))
            {
                continue;
            }

            var nameTable = item.NameGroup;
            // A group name equal to "Function" or "FunctionBlock" reuses the built-in tab instead
            // of creating a new one.
            if (!_stableComponentsDocuments.TryGetValue(nameTable, out var library))
            {
                library = (LibraryDocumentBase)Activator.CreateInstance(typeLibraryDocument);
                library.Info.Title = nameTable;
                // Device-element tabs cancel every removal, like the built-in tabs.
                library.EventSinkService.NodeRemoving += args => { args.Cancel = true; };
                _stableComponentsDocuments[nameTable] = library;
                // These tabs get no icons. A tab stays registered even if its first element then
                // fails to build.
                _addLibraryComponentTab.AddTabFromDocument(library, nameTable, null, null);
            }

            try
            {
                // Type.GetType with a name that is not assembly-qualified looks only in the
                // calling assembly and the core library. For example, NameType "ElementX" resolves
                // to ProgramRelayFBD.ElementX.
                var typePlugin = Type.GetType(NamespaceName + item.NameType);
                if (typePlugin == null)
                {
                    // Thrown only to be caught below, so an unknown type name shows a message and
                    // the loop goes on to the next element.
                    throw new ArgumentException(string.Format(Properties.Resources.String525, item.NameType));
                }

                // The class needs a constructor taking the title and the TypeFB value. Without
                // one, Activator throws MissingMethodException, which is reported and skipped.
                var element = (Element)Activator.CreateInstance(typePlugin, new object[] { item.Title, item.TypeFB });
                // Each element is initialized before it is added to a library, as in the fixed
                // tabs.
                element.Initialize();
                DrawingDocument.AddElementToLibrary(library, element, element.Title, drawing);
            }
            catch (MissingMethodException e)
            {
                // The error is shown and the loop continues, so one bad entry does not stop the
                // remaining elements.
                MessageBoxEx.Show(e.Message, Brand.Current.AppTitle, icon: OwenSystemImages.Error);
            }
            catch (ArgumentException e)
            {
                MessageBoxEx.Show(e.Message, Brand.Current.AppTitle, icon: OwenSystemImages.Error);
            }
        }
    }

    /// <summary>
    /// Fills the function tab between BeginInit and EndInit. The logic elements take their library
    /// titles from resources, while every other element uses its own Title.
    /// </summary>
    private void CreateFunctionLibrary(ILibraryController library, DrawingDocument drawing, Type typeLibraryDocument)
    {
        var functionLibrary = (LibraryDocumentBase)Activator.CreateInstance(typeLibraryDocument);
        functionLibrary.Info.Title = Properties.Resources.String3;
        functionLibrary.BeginInit();
        // The same variable is reused for all four logic elements. Each one is initialized and
        // added before the next replaces it.
        var logic = new ElementLogic("AND", new NPointF(0, 0), false, 2, 1, 1, FB.FbAnd);
        logic.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, logic, Properties.Resources.String10, drawing);
        logic = new ElementLogic("OR", new NPointF(0, 0), false, 2, 1, 0, FB.FbOr);
        logic.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, logic, Properties.Resources.String11, drawing);
        logic = new ElementLogic("NOT", new NPointF(0, 0), true, 1, 1, 0, FB.FbNot);
        logic.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, logic, Properties.Resources.String12, drawing);
        logic = new ElementLogic("XOR", new NPointF(0, 0), false, 2, 1, 0, FB.FbXor);
        logic.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, logic, Properties.Resources.String13, drawing);
        var elementAriphmetic = new ElementAriphmetic("ADD", FB.FbAdd);
        elementAriphmetic.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, elementAriphmetic, elementAriphmetic.Title, drawing);
        var elementSub = new ElementAriphmetic("SUB", FB.FbSub);
        elementSub.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, elementSub, elementSub.Title, drawing);

        var elementMul = new ElementAriphmetic("MUL", FB.FbMul);
        elementMul.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, elementMul, elementMul.Title, drawing);

        var elementDiv = new ElementAriphmetic("DIV", FB.FbDiv);
        elementDiv.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, elementDiv, elementDiv.Title, drawing);

        var elementMod = new ElementAriphmetic("MOD", FB.FbMod);
        elementMod.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, elementMod, elementMod.Title, drawing);

        var elementEquals = new ElementCompare("EQ", FB.FbCmpEqu);
        elementEquals.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, elementEquals, elementEquals.Title, drawing);

        var elementGrated = new ElementCompare("GT", FB.FbCmpGrt);
        elementGrated.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, elementGrated, elementGrated.Title, drawing);

        var selectors = new ElementSEL("SEL");
        selectors.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, selectors, selectors.Title, drawing);


        var elementSHL = new ElementSHIFT("SHL", FB.FbSHL);
        elementSHL.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, elementSHL, elementSHL.Title, drawing);

        var elementShr = new ElementSHIFT("SHR", FB.FbSHR);
        elementShr.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, elementShr, elementShr.Title, drawing);

        var elementExtract = new ElementEXTRACT("EXTRACT");
        elementExtract.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, elementExtract, elementExtract.Title, drawing);

        var elementPutbit = new ElementPUTBIT("PUTBIT");
        elementPutbit.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, elementPutbit, elementPutbit.Title, drawing);

        var elementDc32 = new ElementDECODE32("DC32", FB.FbDC32);
        elementDc32.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, elementDc32, elementDc32.Title, drawing);

        var elementCd32 = new ElementDECODE32("CD32", FB.FbCD32);
        elementCd32.Initialize();
        DrawingDocument.AddElementToLibrary(functionLibrary, elementCd32, elementCd32.Title, drawing);

        functionLibrary.EndInit();

        // Cancelling every removal keeps users from deleting the template elements of this tab.
        functionLibrary.EventSinkService.NodeRemoving += args => { args.Cancel = true; };

        // Registered before BuilderExclusiveElements runs, so device elements that duplicate these
        // functions are skipped.
        _stableComponentsDocuments[NAME_GROUP_FUNCTION] = functionLibrary;

        using Stream stream = drawing.GetType().Assembly.GetManifestResourceStream("ProgramRelayFBD.Resources.fxOne.ico");
        var icon = new Icon(stream);
        // The large tab image comes from the full icon, and the small one from a 16×16 version of
        // it.
        var icon16X16 = new Icon(icon, 16, 16);
        _addLibraryComponentTab.AddTabFromDocument(functionLibrary, NAME_GROUP_FUNCTION, icon.ToBitmap(), icon16X16.ToBitmap());
    }

    /// <summary>
    /// Each block receives its second constructor argument from FunctionalBlocksDirector.From for
    /// its own class, so the block and that value are always keyed by the same type.
    /// </summary>
    private void CreateFunctionBlockLibrary(ILibraryController library, DrawingDocument drawing, Type typeLibraryDocument)
    {
        var functionBlockLibrary = (LibraryDocumentBase)Activator.CreateInstance(typeLibraryDocument);
        functionBlockLibrary.Info.Title = Properties.Resources.FunctionBlock;
        functionBlockLibrary.BeginInit();


        var elementRS = new ElementTriggerRS("RS", FunctionalBlocksDirector.From<ElementTriggerRS>());
        elementRS.Initialize();
        DrawingDocument.AddElementToLibrary(functionBlockLibrary, elementRS, elementRS.Title, drawing);

        var elementSR = new ElementTriggerSR("SR", FunctionalBlocksDirector.From<ElementTriggerSR>());
        elementSR.Initialize();
        DrawingDocument.AddElementToLibrary(functionBlockLibrary, elementSR, elementSR.Title, drawing);

        var elementRTrig = new ElementRTRIG("RTRIG", FunctionalBlocksDirector.From<ElementRTRIG>());
        elementRTrig.Initialize();
        DrawingDocument.AddElementToLibrary(functionBlockLibrary, elementRTrig, elementRTrig.Title, drawing);

        var elementFTrig = new ElementFTRIG("FTRIG", FunctionalBlocksDirector.From<ElementFTRIG>());
        elementFTrig.Initialize();
        DrawingDocument.AddElementToLibrary(functionBlockLibrary, elementFTrig, elementFTrig.Title, drawing);

        var elementDtrig = new ElementDTRIG("DTRIG", FunctionalBlocksDirector.From<ElementDTRIG>());
        elementDtrig.Initialize();
        DrawingDocument.AddElementToLibrary(functionBlockLibrary, elementDtrig, elementDtrig.Title, drawing);

        var elementTp = new ElementTimerTP("TP", FunctionalBlocksDirector.From<ElementTimerTP>());
        elementTp.Initialize();
        DrawingDocument.AddElementToLibrary(functionBlockLibrary, elementTp, elementTp.Title, drawing);

        var elementTon = new ElementTimerTON("TON", FunctionalBlocksDirector.From<ElementTimerTON>());
        elementTon.Initialize();
        DrawingDocument.AddElementToLibrary(functionBlockLibrary, elementTon, elementTon.Title, drawing);

        var elementTof = new ElementTimerTOF("TOF", FunctionalBlocksDirector.From<ElementTimerTOF>());
        elementTof.Initialize();
        DrawingDocument.AddElementToLibrary(functionBlockLibrary, elementTof, elementTof.Title, drawing);

        var elementBlink = new ElementBLINK("BLINK", FunctionalBlocksDirector.From<ElementBLINK>());
        elementBlink.Initialize();
        DrawingDocument.AddElementToLibrary(functionBlockLibrary, elementBlink, elementBlink.Title, drawing);

        var elementCounterCt = new ElementCounterCT("CT", FunctionalBlocksDirector.From<ElementCounterCT>());
        elementCounterCt.Initialize();
        DrawingDocument.AddElementToLibrary(functionBlockLibrary, elementCounterCt, elementCounterCt.Title, drawing);

        var elementCounterCtn = new ElementCounterCTN("CTN", FunctionalBlocksDirector.From<ElementCounterCTN>());
        elementCounterCtn.Initialize();
        DrawingDocument.AddElementToLibrary(functionBlockLibrary, elementCounterCtn, elementCounterCtn.Title, drawing);

        var elementCounterCtU = new ElementCounterCTU("CTU", FunctionalBlocksDirector.From<ElementCounterCTU>());
        elementCounterCtU.Initialize();
        DrawingDocument.AddElementToLibrary(functionBlockLibrary, elementCounterCtU, elementCounterCtU.Title, drawing);


        // Removal is blocked only after EndInit, in the same order as the function tab.
        functionBlockLibrary.EndInit();

        functionBlockLibrary.EventSinkService.NodeRemoving += args => { args.Cancel = true; };

        // Stored under the same key that names the tab, which lets a device element with group
        // "FunctionBlock" join it.
        _stableComponentsDocuments[NAME_GROUP_FUNCTIONBLOCK] = functionBlockLibrary;
        using Stream stream = drawing.GetType().Assembly.GetManifestResourceStream("ProgramRelayFBD.Resources.fx.ico");
        var icon = new Icon(stream);
        var icon16X16 = new Icon(icon, 16, 16);
        _addLibraryComponentTab.AddTabFromDocument(functionBlockLibrary, NAME_GROUP_FUNCTIONBLOCK, icon.ToBitmap(), icon16X16.ToBitmap());
    }

    /// <summary>
    /// The macro group is left out of the tab dictionary, so device elements are not checked
    /// against macros.
    /// </summary>
    private void CreateMacroesLibrary(DrawingDocument drawing, Type typeLibraryDocument)
    {
        _macroLibraryGroupFactory.OpenLibraryGroup(
            drawing, _libraryController.LibraryBrowser, typeLibraryDocument,
            args => { args.Cancel = !_libraryController.RemoveMacroFromCollection((NMaster)args.Child); }
        );
    }

    /// <summary>
    /// The presenter builds the ST document. This method only adds it as a tab with its icon.
    /// </summary>
    private void AddStFunctionTabToLibrary(DrawingDocument drawing)
    {
        var stDocument = _libraryController.CreateStFunctionDocument(drawing);
        // A missing icon resource throws InvalidOperationException here instead of failing later
        // in the Icon constructor.
        using var stream = drawing.GetType().Assembly.GetManifestResourceStream("ProgramRelayFBD.Resources.fxST_16.ico") ?? throw new InvalidOperationException();
        var icon = new Icon(stream);
        var icon16X16 = new Icon(icon, 16, 16);
        _addLibraryComponentTab.AddTabFromDocument(stDocument, NameGroupStFunctions, icon.ToBitmap(), icon16X16.ToBitmap());
    }
}

#endregion
