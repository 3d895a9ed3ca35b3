/*
 * Builds the "Outputs" tree node that lists the output dynamic elements on the document's active
 * layer. They are grouped first by group name, then by module slot, and each child node comes from
 * the node container of the element's module. The root node is created lazily on the first
 * GetTreeNode call and cached in _treeNode. ResetChildTreeNodes rebuilds its children in place.
 * Group names come from device output descriptions, module output descriptions or the module's own
 * group name, each passed through SubString with the current UI culture. Dispose releases the
 * cached node.
 */
#nullable enable
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.Proxies;
using ProgramRelayFBD.Properties;
using Nevron.Dom;
using System.Windows.Forms;

namespace ProgramRelayFBD.Helper
{
    internal sealed class DynamicOutputsContainer : INodeContainer, IDisposable
    {
        private readonly DrawingDocument _document;
        /// <summary>
        /// Cached root node, null until the first GetTreeNode call; while it is null,
        /// ResetChildTreeNodes returns without doing anything.
        /// </summary>
        private TreeNodeEx? _treeNode;
        private readonly IModuleHost _moduleHost;
        [NonSerialized]
        private bool _disposed;

        public DynamicOutputsContainer(DrawingDocument document, IModuleHost host)
        {
            _document = document;
            _moduleHost = host;
        }

        public Control? TopControl => null;
        public Control? Content => null;
        public void UpdateTreeNodeText() { }
        public void UpdateModelFromParameters(out string error) =>
            throw new NotSupportedException();

        public NTreeNode GetTreeNode()
        {
            // The node is built once; later calls return the same instance, so children change
            // only through ResetChildTreeNodes.
            if (_treeNode is null)
            {
                _treeNode = CreateTreeNode();
                _treeNode?.Expand();
            }
            return _treeNode!;
        }

        private TreeNodeEx CreateTreeNode()
        {
            TreeNodeEx button = new(this, Array.Empty<NCommand>());
            button.Text = Resources.Outputs;
            button.Nodes.AddRange(CreateChildTreeNodes().ToArray());

            return button;
        }

        /// <summary>
        /// Lookup order for a ModuleOutputElement: the module description matched by HardwareDev,
        /// then its entry for the element's Index, otherwise the proxy module's GroupName. Other
        /// elements use device-level output descriptions keyed by VariableIndex, falling back to
        /// the proxy module's GroupName. Groups are ordered by key.
        /// </summary>
        private IEnumerable<IGrouping<string, BaseOutputDynamicElement>> GetElementGroups(IEnumerable<BaseOutputDynamicElement> nodes, DynamicInOutProxy dynamicInOutProxy)
        {
            var deviceDescription = _document.DeviceDescription;
            var modulehost = _moduleHost as IModuleDescriptionSource;

            // Only descriptions with a non-empty GroupName are kept, so elements without one fall
            // through to the module's GroupName; a repeated VariableIndex among these makes
            // ToDictionary throw.
            var outputGroups = deviceDescription.OutputDescriptions.Where(item => !string.IsNullOrEmpty(item.GroupName)).ToDictionary(key => key.VariableIndex, element => element.GroupName);
            // When the host is not an IModuleDescriptionSource, the empty dictionary sends every
            // module element to the proxy fallback.
            var moduleOutputGroups = modulehost is not null ? modulehost.GetModuleDescriptions()
                .ToDictionary(key => key.Dev, element => element.OutputDescriptions
                .ToDictionary(key => key.VariableIndex)) : new();

            return nodes
                .GroupBy(key =>
                {
                    if (key is ModuleOutputElement model)
                    {
                        if (!moduleOutputGroups.TryGetValue(model.DeviceModuleModel.HardwareDev, out var modDescription))
                        {
                            // This fallback applies the same culture SubString step as the other
                            // branches.
                            return dynamicInOutProxy.GetModule(key, _moduleHost).GroupName.SubString(CultureInfo.CurrentUICulture);
                        }
                        return (modDescription.TryGetValue(model.Index, out var description) ? description.GroupName : dynamicInOutProxy.GetModule(key, _moduleHost).GroupName).SubString(CultureInfo.CurrentUICulture);
                    }
                    else
                    {
                        return (outputGroups.TryGetValue(key.Index, out var item) ? item : dynamicInOutProxy.GetModule(key, _moduleHost).GroupName).SubString(CultureInfo.CurrentUICulture);
                    }
                }).OrderBy(group => group.Key);
        }

        /// <summary>
        /// Lazy iterator: the proxy is disposed only when enumeration finishes, and both callers
        /// drain it with ToArray.
        /// </summary>
        private IEnumerable<NTreeNode> CreateChildTreeNodes()
        {
            var els = _document.ActiveLayer.Nodes.OfType<BaseOutputDynamicElement>().ToList();
            // With no output elements, no proxy is created and nothing is yielded.
            if (els.Count > 0)
            {
                using (var dynamicInOutProxy = new DynamicInOutProxy())
                {
                    foreach (var module in GetElementGroups(els, dynamicInOutProxy))
                    {
                        var node = new TreeNodeEx(this, Array.Empty<NCommand>())
                        {
                            Text = module.Key
                        };
                        // Non-module elements get slot -1, so within a group they sort before
                        // module slots; for example, keys -1, 0, 2 appear in that order.
                        foreach (var item in module.GroupBy(key => key is ModuleOutputElement model ? (int)model.DeviceModuleModel.SlotNumber : -1).OrderBy(key =>
                         key.Key))
                        {
                            // Elements are ordered by Index, and those whose Properties.Model is
                            // null are skipped.
                            foreach (var element in item.OrderBy(key => key.Index).Select(el => (el, model: el.Properties.Model)).Where(a => a.model is not null).Select(a => a.el))
                            {
                                var container = dynamicInOutProxy.GetModule(element, _moduleHost).CreateNodeContainer(element.Properties.Model!);
                                if (container != null)
                                {
                                    var child = container.GetTreeNode();
                                    // Titles may span several lines; newlines are stripped so the
                                    // tree label stays on one line.
                                    child.Text = element.Title.Replace(Environment.NewLine, string.Empty);
                                    node.Nodes.Add(child);
                                }
                            }
                        }
                        // Group nodes that received no children are left out.
                        if (node.Nodes.Count > 0)
                        {
                            yield return node;
                        }
                    }
                }
            }
        }

        internal void ResetChildTreeNodes()
        {
            if (_treeNode is null)
            {
                return;
            }

            // Clearing first keeps the rebuilt list from being appended to the old one; ExpandAll
            // then opens every level, whereas creation only expands the root.
            _treeNode.Nodes.Clear();
            _treeNode.Nodes.AddRange(CreateChildTreeNodes().ToArray());
            _treeNode.ExpandAll();
        }

        public IModelInfo? GetModelInfo() => null;

        public ValidationResult ValidateData() => ValidationResult.Success;

        /// <summary>
        /// Repeated calls do nothing after the first one.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _treeNode?.Dispose();
            _disposed = true;
        }
    }
}
