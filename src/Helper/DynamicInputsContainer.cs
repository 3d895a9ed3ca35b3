/*
 * Builds and caches the inputs node of a document's navigation tree. When the active layer holds
 * dynamic input elements, each child is a group node named by a localized group name, listing each
 * element's own tree node ordered by slot and then by index. Otherwise it may yield one input
 * filter node, backed by a model kept in the project settings repository. GetTreeNode builds the
 * root lazily, ResetChildTreeNodes rebuilds its children in place, and Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Proxies;
using ProgramRelayFBD.Views;
using Resources = ProgramRelayFBD.Properties.Resources;

namespace ProgramRelayFBD.Helper
{
internal sealed class DynamicInputsContainer : INodeContainer
{
    #region Fields

    private readonly DrawingDocument _document;
    private readonly IProjectSettingsModelRepository _deviceAdjustmentOptionsRepo;
    private bool _disposed;
    /// <summary>
    /// Null until the first GetTreeNode call, and ResetChildTreeNodes does nothing while it is
    /// null.
    /// </summary>
    private TreeNodeEx _treeNode;
    private readonly IModuleHost _moduleHost;

    #endregion

    #region Properties

    public Control TopControl => null;

    public Control Content => null;

    #endregion

    #region Constructors and Destructors

    public DynamicInputsContainer(DrawingDocument document, IProjectSettingsModelRepository deviceAdjustmentOptionsRepo, IModuleHost host)
    {
        _document = document;
        _deviceAdjustmentOptionsRepo = deviceAdjustmentOptionsRepo;
        _moduleHost = host;
    }

    #endregion

    #region Members

    public void UpdateTreeNodeText()
    {
    }

    /// <summary>
    /// Always throws, so the error out value is never set.
    /// </summary>
    public void UpdateModelFromParameters(out string error)
    {
        throw new NotSupportedException();
    }

    public NTreeNode GetTreeNode()
    {
        // Built and expanded only once, and later calls return the same instance, so
        // ResetChildTreeNodes changes the node already on screen.
        if (_treeNode == null)
        {
            _treeNode = CreateTreeNode();
            _treeNode?.Expand();
        }

        return _treeNode;
    }

    private TreeNodeEx CreateTreeNode()
    {
        var treeNode = new TreeNodeEx(this) {Text = Resources.Inputs};
        // ToArray runs the lazy iterator to its end, which also disposes the proxy it opens.
        treeNode.Nodes.AddRange(CreateChildTreeNodes().ToArray());

        return treeNode;
    }

    private IEnumerable<IGrouping<string, BaseInputDynamicElement>> GetElementGroups(IEnumerable<BaseInputDynamicElement> nodes, DynamicInOutProxy dynamicInOutProxy)
    {
        var device = _document.DeviceDescription;
        var moduleLoader = _moduleHost as IModuleDescriptionSource;

        // ToDictionary throws if two grouped input descriptions share a VariableIndex.
        var inputGroups = device.InputDescriptions.Where(item => !string.IsNullOrEmpty(item.GroupName))
            .ToDictionary(key => key.VariableIndex, element => element.GroupName);

        var moduleInputGroups =
            moduleLoader?.GetModuleDescriptions()
                .ToDictionary(key => key.Dev, element => element.InputDescriptions.ToDictionary(key => key.VariableIndex));

        // A host that is not an IModuleDescriptionSource leaves this null, and an empty map makes
        // every module lookup fall back to the proxy.
        if (moduleInputGroups == null)
        {
            moduleInputGroups = new Dictionary<string, Dictionary<int, InOutDescription>>();
        }

        return nodes
            .GroupBy(key =>
            {
                // A module input takes the group name from its hardware device's description at
                // its index, or from the proxy's module when either lookup fails. For example,
                // with no entry for index 3, the name comes from GetModule. The chosen name is
                // then passed through SubString with the current UI culture.
                if (key is ModuleInputElement moduleInput)
                {
                    return moduleInputGroups.TryGetValue(moduleInput.DeviceModuleModel.HardwareDev, out var moduleDesc)
                        ? (moduleDesc.TryGetValue(moduleInput.Index, out var description)
                            ? description.GroupName
                            : dynamicInOutProxy.GetModule(key, _moduleHost).GroupName).SubString(CultureInfo.CurrentUICulture)
                        : dynamicInOutProxy.GetModule(key, _moduleHost).GroupName.SubString(CultureInfo.CurrentUICulture);
                }

                // Other inputs use the device's own input description for their index, or else
                // fall back to the proxy's module.
                return (inputGroups.TryGetValue(key.Index, out var value)
                    ? value
                    : dynamicInOutProxy.GetModule(key, _moduleHost).GroupName).SubString(CultureInfo.CurrentUICulture);
            })
            .OrderBy(group => group.Key);
    }

    private IEnumerable<NTreeNode> CreateChildTreeNodes()
    {
        var nodes = _document.ActiveLayer.Nodes;
        // Materialized so the count check and the grouping both work on one snapshot.
        var dynamicInputNodes = nodes.OfType<BaseInputDynamicElement>().ToList();

        if (dynamicInputNodes.Count > 0)
        {
            using (var dynamicProxy = new DynamicInOutProxy())
            {
                foreach (var elementGroup in GetElementGroups(dynamicInputNodes, dynamicProxy))
                {
                    TreeNodeEx devicesGroupNode = new TreeNodeEx(this) {Text = elementGroup.Key};

                    // Elements outside a module get slot -1, which sorts ahead of any nonnegative
                    // slot. The order is then base inputs, then slot 1, then slot 2, each by
                    // Index.
                    var slotGroups = elementGroup.GroupBy(key => key is ModuleInputElement module ? (int)module.DeviceModuleModel.SlotNumber : -1).OrderBy(key => key.Key);
                    foreach (var slotGroup in slotGroups)
                    {
                        foreach (var element in slotGroup.OrderBy(key => key.Index))
                        {
                            // When CreateNodeContainer returns null, the element is skipped, but
                            // its group node is still yielded.
                            dynamicProxy.GetModule(element, _moduleHost)
                                .CreateNodeContainer(element.Properties.Model)
                                ?.GetTreeNode()
                                .Do(node =>
                                {
                                    // Newlines are removed so the title fits on one tree line.
                                    node.Text = element.Title.Replace(Environment.NewLine, string.Empty);
                                    devicesGroupNode.Nodes.Add(node);
                                });
                        }
                    }

                    yield return devicesGroupNode;
                }
            }
        }
        else
        {
            // With no dynamic inputs, a device that cannot filter input gets no children.
            if (!_document.DeviceDescription.CanFilterInput)
            {
                yield break;
            }

            if (!nodes.OfType<ElementInput>().Any())
            {
                // Thrown during enumeration, so it surfaces from CreateTreeNode or
                // ResetChildTreeNodes.
                throw new NotSupportedException(Resources.InputTypeNotSupported);
            }
            var model =
                _deviceAdjustmentOptionsRepo
                    .GetOnlyOneModel<InputFilterModel>();
            if (model == null)
            {
                model = new InputFilterModel();
                // Stored so that later rebuilds reuse this model rather than creating another.
                _deviceAdjustmentOptionsRepo.Add(model, null);
            }
            var view = new InputFilterView(new InputFilterPresenter(model));
            yield return new TreeNodeEx(view) { Text = Owen.ProgrammableRelay.Properties.Resources.String7 };
        }
    }

    internal void ResetChildTreeNodes()
    {
        if (_treeNode == null) return;

        _treeNode.Nodes.Clear();
        _treeNode.Nodes.AddRange(CreateChildTreeNodes().ToArray());
        // Unlike the first build, which expands only the root, this expands every level.
        _treeNode.ExpandAll();
    }

    #endregion

    public IModelInfo GetModelInfo()
    {
        return null;
    }

    public ValidationResult ValidateData()
    {
        return ValidationResult.Success;
    }

    public void Dispose()
    {
        // A second call does nothing.
        if (_disposed)
        {
            return;
        }

        // Only the tree node is released; the document, repository and host are not.
        _treeNode?.Dispose();
        _disposed = true;
    }
}
}
