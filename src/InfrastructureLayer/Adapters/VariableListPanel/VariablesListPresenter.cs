/*
 * Presents the variables of a set of variable managers as a filterable tree, and shows the
 * document references of the selected variable. SetManagers rebuilds two dictionaries keyed by
 * variable UniqueId, one of descriptors and one of tree nodes, and subscribes to the managers' add
 * and remove events, which keep both dictionaries and the visible tree in step. Filtering only
 * changes which cached nodes sit in the tree; each node is created once and reused. The selected
 * variable's ReferencesChanged event refreshes the references view. View must be assigned before
 * SetManagers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ProgramRelayFBD.MVP;
using Nevron.GraphicsCore;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableListPanel
{
	internal class VariablesListPresenter : BaseViewModel, IUpdateVariablePanelNodeService, IDisposable
	{
		private IEnumerable<IVariableManager> _managers = Enumerable.Empty<IVariableManager>();

		private readonly IScrollToElementFacade _focusFacade;
		/// <summary>
		/// Holds every known variable, visible or filtered out; _nodes uses the same keys, and the
		/// two are filled and emptied together.
		/// </summary>
		private Dictionary<Guid, CommonVariableDescriptor> _variables;
		private Dictionary<Guid, NTreeNode> _nodes;
		private string _referencesTitle = string.Format(Resources.VariableReferencesListTitle, string.Empty);
		private IVariablesListView _view;
		private NTreeNode _selectedNode;
		private string _filterValue;
		private bool _canClearFilter;
		private readonly VariableListContextMenuTool _contextMenuTool;
		private readonly ISelectVariableService _selectVariableService;
		private readonly IDeviceDescriptor _deviceDescriptorContainer;
		private readonly TooltipFactory _tooltipFactory;

		public NTreeNode SelectedNode
		{
			get => _selectedNode;
			set
			{
				// Nodes whose Tag is not a BaseVariableInfo are ignored, leaving the previous
				// selection and its subscription in place.
				var variableDesc = (value.Tag as BaseVariableInfo);
				if (variableDesc == null)
				{
					return;
				}
				// The old variable must be unsubscribed before _selectedNode changes; otherwise
				// its ReferencesChanged would keep refilling the references view from the new
				// selection.
				UnregisterCurrentVariable();
				_selectedNode = value;
				_view.RefencesView.Nodes.Clear();
				_view.RefencesView.Nodes.AddRange(GetReferences(variableDesc).Select(CreateReference).ToArray());
				variableDesc.ReferencesChanged += OnReferencesChanged;
				ReferencesTitle = string.Format(Resources.VariableReferencesListTitle, _selectedNode?.Text ?? "");
				FireNodesCountChanged();
			}
		}

		private void UnregisterCurrentVariable()
		{
			var card = (_selectedNode?.Tag as BaseVariableInfo);
			if (card != null)
			{
				card.ReferencesChanged -= OnReferencesChanged;
			}
		}

		public void ScrollToReference(TreeNode node)
		{
			// Only document references carry an element to scroll to; other tags or a null node do
			// nothing.
			if (node?.Tag is VariableReferenceFromDocument reference)
			{
				_focusFacade.ScrollToElement(reference.Element);
			}
		}

		public string FilterValue
		{
			get => _filterValue;
			set
			{
				_filterValue = value;
				// Any non-empty filter enables clearing, and FilterNodes runs before the change is
				// announced.
				_canClearFilter = !string.IsNullOrEmpty(value);
				FilterNodes();
				OnPropertyChanged("CanClearFilter");
			}
		}

		public bool CanClearFilter => _canClearFilter;

		public void ClearFilter()
		{
			FilterValue = string.Empty;
		}

		public event EventHandler NodesCountChanged;

		public string ReferencesTitle
		{
			get => _referencesTitle;
			private set
			{
				_referencesTitle = value;
				OnPropertyChanged(nameof(ReferencesTitle));
			}
		}

		public IVariablesListView View
		{
			get => _view;
			set
			{
				if (_view != null)
				{
					// The view can be set only once; a second assignment throws even with the same
					// instance.
					throw new InvalidOperationException(nameof(_view));
				}
				_view = value ?? throw new ArgumentNullException("IVariablesListView");
				_view.VariablesView.ItemNotify += OnVariablesViewItemNotify;
			}
		}

		public VariablesListPresenter(IScrollToElementFacade focusFacade, ISelectVariableService selectVariableService, 
			IDeviceDescriptor  deviceDescriptorContainer)
		{
			_focusFacade = focusFacade ?? throw new ArgumentNullException(nameof(focusFacade));
			_selectVariableService = selectVariableService;
			_deviceDescriptorContainer = deviceDescriptorContainer;
			_variables = new Dictionary<Guid, CommonVariableDescriptor>();
			_nodes = new Dictionary<Guid, NTreeNode>();
			_contextMenuTool = new VariableListContextMenuTool();
			_tooltipFactory = new TooltipFactory();
		}

		/// <summary>
		/// Requires View. Resets the selection and both views, then DisposeTreeResources
		/// unsubscribes the previous managers before _managers is replaced, so events from an old
		/// set no longer reach this presenter.
		/// </summary>
		internal void SetManagers(IEnumerable<IVariableManager> managers)
		{
			if (_view == null)
			{
				throw new InvalidOperationException(nameof(_view));
			}
			_selectedNode = null;
			DisposeTreeResources();
			_view.VariablesView.Nodes?.Clear();
			_view.RefencesView.Nodes?.Clear();
			FireNodesCountChanged();
			ReferencesTitle = string.Format(Resources.VariableReferencesListTitle, string.Empty);
			_managers = managers.ToList();
			foreach (var manager in _managers)
			{
				manager.VariablesInfoAdded += VariableManagerOnVariablesInfoAdded;
				manager.VariableInfoRemoved += VariableManagerOnVariableInfoRemoved;
			}

			// EmptyVariableInfo.Instance is skipped. ToDictionary throws if two managers report
			// the same UniqueId, and CreateNode throws for a variable with an empty name.
			_variables = _managers
				.SelectMany(doc => doc.GetVariables().Where(desc => desc != EmptyVariableInfo.Instance).Select(desc => new CommonVariableDescriptor(desc)))
				.ToDictionary(desc => desc.InfoVariable.UniqueId, desc => desc);

			_nodes = _variables.ToDictionary(v => v.Key, v => CreateNode(v.Value));
			// All nodes are added here whatever FilterValue holds; the filter is applied again
			// only when FilterValue is set.
			_view.VariablesView.Nodes.AddRange(_nodes.Values.ToArray());
		}

		public void UpdateNodeImageByVariable(BaseVariableInfo variableInfo)
		{
			// Ids not in _nodes are ignored, so updates for unknown variables do nothing.
			if (_nodes.TryGetValue(variableInfo.UniqueId, out var node))
			{
				node.Image = VariableTypeToImage(variableInfo.TypeVariable);
			}
		}

		public void UpdateNodeTextByVariable(BaseVariableInfo variableInfo)
		{
			if (_nodes.TryGetValue(variableInfo.UniqueId, out var node))
			{
				node.Text = variableInfo.NameVariable;
				// With no filter the node is always visible, so a rename only changes its text.
				if (string.IsNullOrEmpty(_filterValue))
				{
					return;
				}

				if (!_variables.TryGetValue(variableInfo.UniqueId, out var card))
				{
					throw new InvalidOperationException();
				}

				var isContain = _view.VariablesView.Nodes.Contains(node);
				// Under a filter the node is kept or re-added only when FilterByString passes and
				// FilteredBy names NameVariable. Otherwise it leaves the tree but stays in _nodes
				// for later filters.
				if (card.FilterByString(_filterValue) && card.FilteredBy.Contains("NameVariable"))
				{
					if (!isContain)
					{
						_view.VariablesView.Nodes.Add(node);
					}
				}
				else
				{
					if (isContain)
					{
						_view.VariablesView.Nodes.Remove(node);
					}
				}
			}
		}

		private void OnReferencesChanged(object sender, EventArgs eventArgs)
		{
			// Rebuilds from the selected node's variable rather than the sender;
			// BeginUpdate/EndUpdate batch the clear and refill into one redraw.
			_view.RefencesView.BeginUpdate();
			_view.RefencesView.Nodes.Clear();
			_view.RefencesView.Nodes.AddRange(GetReferences((BaseVariableInfo)_selectedNode.Tag).Select(CreateReference).ToArray());
			_view.RefencesView.EndUpdate();
			FireNodesCountChanged();
		}

		private void OnVariablesViewItemNotify(object sender, NLightUIItemNotifyData data)
		{
			switch (data.NotifyCode)
			{
				case NTreeViewExUINotifyCode.ChangeSelection:
					SelectedNode = (NTreeNode)data.Sender;
					break;
				case NTreeViewExUINotifyCode.QueryTooltipInfo:
					var queryingNode = (NTreeNode)data.Sender;
					// The full tooltip is built on demand, replacing the name-only one set by
					// CreateNode, and reads the device's current containers version each time.
					queryingNode.TooltipInfo = _tooltipFactory.CreateByVariable(queryingNode.Tag as BaseVariableInfo, _deviceDescriptorContainer.GetDeviceDescription().DeviceFamily.VersionContainers);
					break;
				case NTreeViewExUINotifyCode.RightClick:
					var node = (NTreeNode)data.Sender;
					var variableInfo = (BaseVariableInfo)node.Tag;
					_contextMenuTool.ShowContextMenu(variableInfo, _selectVariableService);
					data.Handled = true;
					break;
			}
		}

		public void ChangeContextMenuToolState(IVariableListContextMenuToolState state)
		{
			_contextMenuTool.ChangeState(state);
		}

		private void VariableManagerOnVariableInfoRemoved(object o, Guid guid)
		{
			// Descriptor and node are removed separately, so an id present in only one dictionary
			// is still cleaned up.
			if (_variables.ContainsKey(guid))
			{
				var info = _variables[guid];
				info.InfoVariable.ReferencesChanged -= OnReferencesChanged;
				info.Dispose();
				_variables.Remove(guid);
			}

			if (_nodes.ContainsKey(guid))
			{
				var node = _nodes[guid];
				if (_view.VariablesView.Nodes.Contains(node))
				{
					_view.VariablesView.Nodes.Remove(node);
				}
				// The selected variable is unsubscribed and its reference list cleared only if it
				// is the removed variable.
				BaseVariableInfo selectedVariable = (BaseVariableInfo)_selectedNode?.Tag;
				if (selectedVariable?.UniqueId == guid)
				{
					UnregisterCurrentVariable();
					_view.RefencesView.Nodes.Clear();
				}
				node.Dispose();
				_nodes.Remove(guid);
			}
		}

		/// <summary>
		/// Rejects variables with an empty name. A new node starts with only the name as tooltip;
		/// QueryTooltipInfo supplies the rest.
		/// </summary>
		private NTreeNode CreateNode(CommonVariableDescriptor desc)
		{
			if (string.IsNullOrEmpty(desc.InfoVariable.NameVariable))
			{
				throw new InvalidOperationException();
			}
			var node = new NTreeNode();
			node.Text = desc.InfoVariable.NameVariable;
			node.Tag = desc.InfoVariable;
			node.Image = VariableTypeToImage(desc.InfoVariable.TypeVariable);
			node.ImageSize = new NSize(2, 16);
			node.TooltipInfo = new NTooltipInfo { CaptionText = desc.InfoVariable.NameVariable };
			return node;
		}

		private Image VariableTypeToImage(VariableType type)
		{
			// The integer types share one image, and any type not listed falls back to the Boolean
			// image.
			return type switch
			{
				VariableType.Boolean => Resources.BooleanVariable_16,
				VariableType.UInt16 => Resources.IntegerVariable_16,
				VariableType.Int32 => Resources.IntegerVariable_16,
				VariableType.UInt32 => Resources.IntegerVariable_16,
				VariableType.Float4 => Resources.FloatVariable_16,
				_ => Resources.BooleanVariable_16
			};
		}

		private static TreeNode CreateReference(VariableReferenceFromDocument r)
		{
			return new TreeNode(r.GetPath())
			{
				Tag = r,
				ForeColor = Color.FromArgb(0, 0, 238)
			};
		}

		private void VariableManagerOnVariablesInfoAdded(object o, IEnumerable<Guid> enumerable)
		{
			// Each added id is looked up in every manager, and OfType drops null or
			// non-BaseVariableInfo results. An id known to two managers yields two descriptors,
			// and the later one overwrites the first in both dictionaries.
			var variableInfos = enumerable.SelectMany(en =>
				_managers.Select(man => man.GetVariableDescriptor(en)).OfType<BaseVariableInfo>()
					.Select(desc => new CommonVariableDescriptor(desc)));

			foreach (var desc in variableInfos)
			{
				var guid = desc.InfoVariable.UniqueId;
				// Unlike ToDictionary in SetManagers, the indexer allows an id that is already
				// present.
				_variables[guid] = desc;
				var node = CreateNode(desc);
				_nodes[guid] = node;

				// A new node is always cached, but it joins the tree only if it passes the same
				// name-based test as UpdateNodeTextByVariable.
				if (!string.IsNullOrEmpty(_filterValue))
				{
					if (!desc.FilterByString(_filterValue) || !desc.FilteredBy.Contains("NameVariable"))
					{
						continue;
					}
				}

				_view.VariablesView.Nodes.Add(node);
			}
		}

		private static IEnumerable<VariableReferenceFromDocument> GetReferences(BaseVariableInfo variable)
		{
			return variable.GetReferences().OfType<VariableReferenceFromDocument>();
		}

		private void FilterNodes()
		{
			_view.VariablesView.Suspend();
			_view.VariablesView.Nodes.Clear();
			
			// Keeps descriptors that pass FilterByString and matched either through no named field
			// or through NameVariable. Nodes come from the cache, so none are created here.
			var nodes = _variables.Values.Where(v => v.FilterByString(_filterValue))
				.Where(v => !v.FilteredBy.Any() || v.FilteredBy.Any(f => f.Equals("NameVariable")))
				.Select(v => _nodes[v.InfoVariable.UniqueId])
				.ToArray();

			_view.VariablesView.Nodes.AddRange(nodes);
			_view.VariablesView.Resume();
			_view.VariablesView.Invalidate();
		}

		private void FireNodesCountChanged()
		{
			NodesCountChanged?.Invoke(this, EventArgs.Empty);
		}

		public void Dispose()
		{
			DisposeTreeResources();
		}

		private void DisposeTreeResources()
		{
			// Dropping ReferencesChanged from every descriptor also covers the selected variable.
			foreach (var desc in _variables.Values)
			{
				desc.InfoVariable.ReferencesChanged -= OnReferencesChanged;
				desc.Dispose();
			}

			foreach (var manager in _managers)
			{
				manager.VariablesInfoAdded -= VariableManagerOnVariablesInfoAdded;
				manager.VariableInfoRemoved -= VariableManagerOnVariableInfoRemoved;
			}
			
			_variables.Clear();
			// Each node's context menu is disposed with it. Afterwards both dictionaries are
			// empty, while _managers keeps the old list until SetManagers replaces it.
			foreach (var node in _nodes.Values)
			{
				node.ContextMenu?.Dispose();
				node.Dispose();
			}
			
			_nodes.Clear();
		}
	}
}
