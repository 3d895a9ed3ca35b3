/*
 * Checks that the Variables table, the Variables panel, the scheme and the search service stay
 * linked. Each test builds a drawing document or a relay8.tag project, puts variables in its
 * ManagerInfoVariables and elements on its active layer, then drives a presenter or view. It then
 * checks an element's title, a reference list, a tooltip or the stroke style of an element's
 * lines. NewPresenter builds the main window's FormPresenter by reflection and fills every
 * constructor argument. RenamingTable renames a variable when the table is shown, and PanelTree
 * moves the pointer over the panel's first node so its tooltip can be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableListPanel;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Views;
using Xunit;

namespace ProgramRelayFBD.Tests.Variables
{
    /// <summary>
    /// Device > Variables table: while the table is open, a variable renamed in it is renamed on the scheme by the
    /// handlers that also rename it in the Variables panel, as when a variable is picked from the table; a variable's
    /// references name the elements that use it; the pointer resting on a variable in the panel shows its tooltip.
    /// </summary>
    public class VariablesTableLinkageTests
    {
        [Fact]
        public void VariableRenamedInTheTable_IsRenamedOnTheScheme()
        {
            var drawing = new DrawingDocument.Builder<DrawingDocument>(new DeviceDescription()).GetResult();
            var variable = new VariableInfo(VariableType.Bool) { NameVariable = "A" };
            drawing.ManagerInfoVariables.Add(variable);
            // The element is bound to the variable and placed on the active layer, so the rename
            // has an element on the scheme to reach.
            var element = VariableElementFactory.Instance.CreateVariableElement(variable, false, new NPointF(100, 100));
            drawing.ActiveLayer.AddChild(element);
            // RenamingTable sets the name to B inside Show, which stands for the user editing the
            // name while the table is open.
            var table = new RenamingTable(variable);
            var presenter = NewPresenter(table);

            // The test passes only if this call reaches RenamingTable.Show, the one place where
            // the name becomes B, and the rename reaches the element before the call returns.
            presenter.ShowVariablesTable(drawing, string.Empty);

            Assert.Equal("B", element.Title);
        }

        [Fact]
        public void VariableReferences_NameTheElementsThatUseTheVariable()
        {
            var drawing = new DrawingDocument.Builder<DrawingDocument>(new DeviceDescription()).GetResult();
            var variable = new VariableInfo(VariableType.Bool) { NameVariable = "A" };
            drawing.ManagerInfoVariables.Add(variable);
            // The element is created with an empty string and is bound to the variable only after
            // it is on the layer, through VariableDescriptor on its property.
            var element = VariableElementFactory.Instance.CreateReadingElement(string.Empty);
            drawing.ActiveLayer.AddChild(element);
            ((ElementVariable.PropertyElementVar)element.Property).VariableDescriptor = variable;

            // The table's "Show variable references" opens this view of the variable's references.
            using var view = new VariableReferenceCollectorView(
                new VariableReferenceCollectorPresenter(variable.GetReferences(), string.Empty, new ActionCommand(() => { })), false);
            // Single fails the test unless the view holds exactly one ListBox.
            var list = view.Controls.OfType<ListBox>().Single();

            // Items are compared by their display text through GetItemText, and exactly one entry
            // equal to the element's ToString is expected.
            Assert.Equal(new[] { element.ToString() }, list.Items.Cast<object>().Select(list.GetItemText));
        }

        [Fact]
        public void VariableRestedOnInThePanel_ShowsItsNameAndTypeAsATooltip()
        {
            var drawing = new DrawingDocument.Builder<DrawingDocument>(new DeviceDescription()).GetResult();
            drawing.ManagerInfoVariables.Add(new VariableInfo(VariableType.Bool) { NameVariable = "Pump1" });
            using var tree = new PanelTree();
            var panel = new VariablesListPresenter(Fake.Of<IScrollToElementFacade>(), null!,
                Fake.Of<IDeviceDescriptor>(new Dictionary<string, object> { ["GetDeviceDescription"] = new DeviceDescription() }))
            {
                View = Fake.Of<IVariablesListView>(new Dictionary<string, object> { ["get_VariablesView"] = tree, ["get_RefencesView"] = new NTreeView() })
            };
            // SetManagers fills the tree from the given variable managers, so the tree's first
            // node is Pump1, the only variable.
            panel.SetManagers(new[] { drawing.ManagerInfoVariables });

            // RestOnTheFirstNode needs the node added by SetManagers; if the tree were empty,
            // Nodes[0] would throw.
            var tooltip = tree.RestOnTheFirstNode();

            Assert.Contains("Pump1", tooltip);
            // Contains checks the name and the type's display name separately, so neither their
            // order nor the text around them is fixed.
            Assert.Contains(VariableType.Bool.ToDisplayName(), tooltip);
        }

        [Fact]
        public void ReferringElementClickedInThePanel_IsMarkedFound()
        {
            // A real project for the shipped relay8.tag device, with no network devices and the
            // remaining arguments null.
            var project = ProjectFactory.Create(ShippedDevices.Load("relay8.tag"), new NoNetworkDevices(), null, null, null, null);
            using var view = new DrawingView(null, null, project, null, null);
            var variable = new VariableInfo(VariableType.Bool) { NameVariable = "Pump1" };
            project.ManagerInfoVariables.Add(variable);
            var element = VariableElementFactory.Instance.CreateReadingElement(string.Empty);
            project.ActiveLayer.AddChild(element);
            ((ElementVariable.PropertyElementVar)element.Property).VariableDescriptor = variable;
            using var tree = new PanelTree();
            using var references = new NTreeView();
            // Unlike the other panel tests, this one passes a ScrollDrawingViewService, so a
            // clicked reference can act on the project's scheme.
            var panel = new VariablesListPresenter(new ScrollDrawingViewService(Fake.Of<IObjectPropertyView>()), null!,
                Fake.Of<IDeviceDescriptor>(new Dictionary<string, object> { ["GetDeviceDescription"] = new DeviceDescription() }))
            {
                View = Fake.Of<IVariablesListView>(new Dictionary<string, object> { ["get_VariablesView"] = tree, ["get_RefencesView"] = references })
            };
            panel.SetManagers(new[] { project.ManagerInfoVariables });

            // The variable picked in the panel lists its referring elements; one of them is clicked.
            panel.SelectedNode = tree.Nodes.Single(node => node.Tag == variable);
            // references.Nodes[0] exists only if picking the variable listed its referring
            // element; clicking it is expected to mark that element.
            panel.ScrollToReference(references.Nodes[0]);

            // Marked means each path primitive of the element has exactly the
            // NativeMethods.StyleHighlight instance as its stroke style; Assert.All also passes
            // when there are no path primitives.
            Assert.All(element.Primitives.Nodes.OfType<NPathPrimitive>(), line => Assert.Same(NativeMethods.StyleHighlight, line.Style.StrokeStyle));
        }

        [Fact]
        public void AnotherVariableRemoved_ThePickedVariablesReferencesStillFollowTheScheme()
        {
            var drawing = new DrawingDocument.Builder<DrawingDocument>(new DeviceDescription()).GetResult();
            var variable = new VariableInfo(VariableType.Bool) { NameVariable = "Pump1" };
            var other = new VariableInfo(VariableType.Bool) { NameVariable = "Pump2" };
            drawing.ManagerInfoVariables.Add(variable);
            drawing.ManagerInfoVariables.Add(other);
            using var tree = new PanelTree();
            using var references = new NTreeView();
            var panel = new VariablesListPresenter(Fake.Of<IScrollToElementFacade>(), null!,
                Fake.Of<IDeviceDescriptor>(new Dictionary<string, object> { ["GetDeviceDescription"] = new DeviceDescription() }))
            {
                View = Fake.Of<IVariablesListView>(new Dictionary<string, object> { ["get_VariablesView"] = tree, ["get_RefencesView"] = references })
            };
            panel.SetManagers(new[] { drawing.ManagerInfoVariables });
            // The variable is picked before the other one is removed and before it gets its
            // element, so the reference list must change after the pick.
            panel.SelectedNode = tree.Nodes.Single(node => node.Tag == variable);

            // The other variable is deleted in the table, then the picked one is used on the scheme.
            drawing.ManagerInfoVariables.Remove(other);
            var element = VariableElementFactory.Instance.CreateReadingElement(string.Empty);
            drawing.ActiveLayer.AddChild(element);
            ((ElementVariable.PropertyElementVar)element.Property).VariableDescriptor = variable;

            // Exactly one reference node is expected, for the element bound after the removal.
            Assert.Equal(1, references.Nodes.Count);
        }

        [Fact]
        public void FoundElement_IsMarkedAgainWhenTheSearchResumesOrStarts()
        {
            var project = ProjectFactory.Create(ShippedDevices.Load("relay8.tag"), new NoNetworkDevices(), null, null, null, null);
            using var view = new DrawingView(null, null, project, null, null);
            var element = VariableElementFactory.Instance.CreateReadingElement(string.Empty);
            project.ActiveLayer.AddChild(element);
            // The service is fetched by type and cast, so InvalidCastException is thrown if it is
            // not a SearchService.
            var search = (SearchService)project.GetServiceOfType(typeof(SearchService));

            // Find, pause, then resume: after Resume the found element must carry the highlight
            // again.
            search.FindElementById(element.UniqueId);
            search.Pause();
            search.Resume();
            Assert.All(element.Primitives.Nodes.OfType<NPathPrimitive>(), line => Assert.Same(NativeMethods.StyleHighlight, line.Style.StrokeStyle));

            // A search made while the service is stopped is marked when it starts.
            search.Stop();
            // While stopped, the find is expected to be held and then applied by Start.
            search.FindElementById(element.UniqueId);
            search.Start();
            Assert.All(element.Primitives.Nodes.OfType<NPathPrimitive>(), line => Assert.Same(NativeMethods.StyleHighlight, line.Style.StrokeStyle));
        }

        /// <summary>The panel's tree, with the pointer resting on its first node.</summary>
        private sealed class PanelTree : TreeViewDragDrop
        {
            public string RestOnTheFirstNode()
            {
                // Without a native handle the tree's nodes have no bounds, so the pointer position
                // computed below would not land on the node.
                CreateHandle();
                // The cast binds to TreeView.Nodes even if the derived class declares its own
                // Nodes.
                var node = ((TreeView)this).Nodes[0];
                // OnMouseMove is called directly with no button pressed, one pixel inside the
                // node's top-left corner, so no real pointer event is needed.
                OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, node.Bounds.X + 1, node.Bounds.Y + 1, 0));
                // The tooltip is read from the node itself, where the mouse-move handling is
                // expected to have put it.
                return node.ToolTipText;
            }
        }

        /// <summary>The table as the user works it: the variable is renamed while it is open.</summary>
        private sealed class RenamingTable : IShowVariablesManager
        {
            private readonly BaseVariableInfo _variable;

            public RenamingTable(BaseVariableInfo variable) => _variable = variable;

            /// <summary>
            /// Renaming is the whole of Show; it returns at once, as a closed table would.
            /// </summary>
            public void Show(ManagerVariablesPresenter presenter, IVariableReferenceService variableReferenceService, ConfigVariablesViewModel configVariablesViewModel, IWin32Window owner)
                => _variable.NameVariable = "B";

            /// <summary>
            /// Throwing here fails any test that takes the variable-picking path instead of Show.
            /// </summary>
            public VariableInfoBaseDecorator SelectVariable(ManagerVariablesPresenter presenter, IVariableReferenceService variableReferenceService, ConfigVariablesViewModel configVariablesViewModel, IWin32Window owner)
                => throw new NotSupportedException();
        }

        /// <summary>The main window's presenter, with the table and, where given, the pages of the table and the project's settings.</summary>
        internal static FormPresenter NewPresenter(IShowVariablesManager? table, IVariablePageFactory? pages = null, IProjectSettingsModelRepository? settings = null)
        {
            // Single requires FormPresenter to have exactly one public instance constructor, the
            // only kind GetConstructors returns.
            var constructor = typeof(FormPresenter).GetConstructors().Single();
            // The keys name members of IShowViewServices; a null table is stored as null under
            // GetShowVariablesManagerService.
            var views = new Dictionary<string, object> { ["GetShowVariablesManagerService"] = table! };
            if (pages != null)
                views["GetVariablePageFactory"] = pages;
            // Checks run in order: IShowViewServices gets a Fake answering from views, then the
            // given settings repository, any other interface gets Fake.Of, a real
            // StatusPanelIndicatorsPresenter is built over fakes, and anything else is an
            // uninitialized object with default fields and no constructor run. For example, a null
            // settings argument falls through to the interface case.
            var arguments = constructor.GetParameters().Select(p => p.ParameterType == typeof(IShowViewServices)
                    ? new Fake(p.ParameterType, views).GetTransparentProxy()
                    : p.ParameterType == typeof(IProjectSettingsModelRepository) && settings != null ? settings
                    : p.ParameterType.IsInterface ? Fake.Of(p.ParameterType)
                    : p.ParameterType == typeof(StatusPanelIndicatorsPresenter) ? new StatusPanelIndicatorsPresenter(Fake.Of<IInitializeIndicatorsService>(), Fake.Of<IFormView>())
                    : FormatterServices.GetUninitializedObject(p.ParameterType)).ToArray();
            var presenter = (FormPresenter)constructor.Invoke(arguments);
            // The presenter handles a deployed-target event, whose target answers
            // GetDeviceDescription with a new DeviceDescription, before any caller gets it.
            presenter.Handle(new DeviceTargetWasDeployedEvent((IDeviceTarget)new Fake(typeof(IDeviceTarget), new Dictionary<string, object> { ["GetDeviceDescription"] = new DeviceDescription() }).GetTransparentProxy()));
            return presenter;
        }
    }
}
