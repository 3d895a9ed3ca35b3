/*
 * Coordinates the device settings dialog. It reacts to tree notifications, validates and commits
 * parameter containers, reads parameters from the device, and keeps the view model's content and
 * read-button state in step. Node containers come from the components provider and are created
 * lazily on first use, and some members check whether that has happened before touching them.
 * SetTreeNodeCollection must be given the view's tree before validation, commit and selection
 * lookups see real nodes; until then they work on an empty collection. Validation failures are
 * handled by container version: versions 0 and 1 block, version 2 asks the user, and any other
 * version throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ProgramRelayFBD.MVP;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings
{
    public sealed class DeviceSettingsPresenter : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Cancelled in Dispose, so a read continuation still pending at that point does not run
        /// UpdateModels.
        /// </summary>
        private readonly CancellationTokenSource
            _cancellationTokenSource =
                new CancellationTokenSource();

        private readonly FormPresenter _mainPresenter;
        private readonly IDeviceSettingComponentsProvider _componentsFacade;
        private readonly List<DeviceDescription> _moduleDescriptions;
        private readonly Device _device;
        private readonly DrawingDocument _projectDocument;
        /// <summary>
        /// Built on first access through _componentsFacade; IsRootContainersModified and Dispose
        /// check IsValueCreated so they never force creation.
        /// </summary>
        private readonly Lazy<List<INodeContainer>> _lazyNodeContainers;
        private NTreeNodeCollection _nodeCollection;
        /// <summary>
        /// Captured on the creating thread; the selection-changing handler posts its messages
        /// through it, so the presenter must be created on a thread that has a synchronization
        /// context.
        /// </summary>
        private readonly SynchronizationContext _syncContext;
        private bool _disposed;
        public DeviceSettingsViewModel ViewModel { get; }

        public DeviceSettingsPresenter(FormPresenter mainPresenter,
            IEnumerable<DeviceDescription> moduleDescriptions,
            Func<DeviceSettingsPresenter, IDeviceSettingComponentsProvider> componentsFacadeFactory)
        {
            if (componentsFacadeFactory == null)
                throw new ArgumentNullException(nameof(componentsFacadeFactory));

            ViewModel = new DeviceSettingsViewModel();
            _mainPresenter = mainPresenter;
            _moduleDescriptions = moduleDescriptions.ToList();
            _nodeCollection = new NTreeNodeCollection();
            _device = mainPresenter.View.Device;
            _projectDocument = mainPresenter.View.GetProjectDocument();
            // The factory receives this presenter before _lazyNodeContainers and _syncContext are
            // assigned, so it must not call members that rely on them; a null result throws
            // InvalidOperationException.
            _componentsFacade = componentsFacadeFactory(this) ?? throw new InvalidOperationException();
            _lazyNodeContainers = new Lazy<List<INodeContainer>>(() => _componentsFacade.CreateNodeContainers().ToList());
            _syncContext = SynchronizationContext.Current;
        }

        internal void HandleTreeInterfacesItemNotify(NLightUIItemNotifyData data,
            IEnumerable<NTreeNode> selectedNodes, IWin32Window owner)
        {
            switch (data.NotifyCode)
            {
                case NLightUINotifyData.ItemNotifySelectionChange:
                    if (data.Sender is TreeNodeEx treeNodeEx)
                    {
                        var container = treeNodeEx.ParamsContainer;
                        if (container is IActivatedView activatedView)
                        {
                            activatedView.OnActivatedView();
                        }

                        // Shows the selected container's controls. The read button is enabled only
                        // when its model has at least one parameter that is not write-only; for
                        // example, a model whose parameters are all WriteOnly disables it, and a
                        // node without a model does too.
                        ViewModel.CurrentTopContent = container.TopControl;
                        ViewModel.CurrentMainContent = container.Content;

                        var modelInfo = container.GetModelInfo();
                        ViewModel.ReadButtonEnabled = modelInfo != null && modelInfo.GetDeviceParameters(
                            new DeviceParameterFactory()).Any(item => !item.WriteOnly);
                    }

                    break;

                case NLightUINotifyData.ItemNotifyRButtonDown:
                    if (data.Sender is TreeNodeEx clickedNode)
                    {
                        var contextMenu = clickedNode.ContextCommands;
                        if (contextMenu.Count <= 0)
                        {
                            break;
                        }

                        // A short-lived menu borrows the node's commands and has them removed
                        // again before it is disposed; nodes without commands show no menu.
                        using (var localContextMenu = new NContextMenu())
                        {
                            localContextMenu.Commands.AddRange(contextMenu.ToArray());
                            localContextMenu.Show(Cursor.Position);
                            localContextMenu.Commands.Clear();
                        }
                    }

                    break;

                // Before the selection moves, each currently selected node that also belongs to
                // this presenter's tree is validated, and each invalid one posts its own message.
                case NLightUINotifyData.ItemNotifySelectionChanging:
                    // The sender must be a TreeNodeEx here; any other type throws
                    // InvalidCastException.
                    var selectedElement = (TreeNodeEx)data.Sender;
                    var selectedNodeList = selectedNodes.ToList();

                    foreach (var treeNode in _nodeCollection.GetAllTreeNodes().Intersect(selectedNodeList)
                                 .OfType<TreeNodeEx>())
                    {
                        var resultValidation = treeNode.ParamsContainer.ValidateData();
                        if (resultValidation.IsSuccessful)
                            continue;

                        switch (_projectDocument.DeviceDescription.DeviceFamily.VersionContainers)
                        {
                            // Versions 0 and 1 cancel the change and post an OK message, so the
                            // user stays on the invalid node.
                            case 0:
                            case 1:
                                data.Cancel = true;
                                _syncContext.Post(_ => _mainPresenter.ShowMessage(resultValidation.Message,
                                    MessageBoxButtons.OK, OwenSystemImages.Exclamation, owner), null);
                                break;

                            // Version 2 cancels the change immediately and lets the posted Yes/No
                            // dialog decide afterwards. Yes deactivates the previously selected
                            // nodes and marks the sender node selected in code. No leaves the
                            // selection where it was.
                            case 2:
                                _syncContext.Post(_ =>
                                {
                                    var dialogResult = _mainPresenter.ShowMessage(resultValidation.Message,
                                        MessageBoxButtons.YesNo, OwenSystemImages.Exclamation, owner);
                                    if (dialogResult != DialogResult.Yes)
                                        return;

                                    CancelIfDeactivatedTreeNodes(selectedNodeList);

                                    selectedElement.Selected = true;
                                }, null);

                                data.Cancel = true;
                                break;

                            default:
                                throw new NotSupportedException();
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Commits every container first. A commit failure cancels closing and shows details, but
        /// validation still runs afterwards. Only the first invalid node is reported: versions 0
        /// and 1 cancel closing, while version 2 cancels only if the user does not answer Yes.
        /// </summary>
        internal void HandleFormClosing(FormClosingEventArgs e, IWin32Window owner)
        {
            try
            {
                CommitNodeContainerChanges();
            }
            catch (Exception exception)
            {
                e.Cancel = true;

                ShowErrorMessageWithDetails(exception, owner);
            }

            foreach (var treeNode in _nodeCollection.GetAllTreeNodes().OfType<TreeNodeEx>())
            {
                var resultValidation = treeNode.ParamsContainer.ValidateData();
                if (resultValidation.IsSuccessful)
                    continue;

                switch (_projectDocument.DeviceDescription.DeviceFamily.VersionContainers)
                {
                    case 0:
                    case 1:
                        e.Cancel = true;
                        _mainPresenter.ShowMessage(resultValidation.Message, MessageBoxButtons.OK,
                            OwenSystemImages.Exclamation, owner);
                        return;

                    case 2:
                        var dialogResult = _mainPresenter.ShowMessage(resultValidation.Message, MessageBoxButtons.YesNo,
                            OwenSystemImages.Exclamation, owner);

                        if (dialogResult != DialogResult.Yes)
                        {
                            e.Cancel = true;
                            return;
                        }

                        return;

                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Returns subscriptions only when the provider implements the version-2 subscriber
        /// interface, otherwise an empty sequence, so callers can dispose the result without
        /// checking.
        /// </summary>
        internal IEnumerable<IDisposable> RegisterEventHandlers()
        {
            return (_componentsFacade as ProgramRelayFBD.ApplicationLayer.ContainersVer2.IEventHandlerSubscriber)
                ?.RegisterEventHandlers() ?? Enumerable.Empty<IDisposable>();
        }

        internal void SetTreeNodeCollection(NTreeNodeCollection treeNodeCollection)
        {
            _nodeCollection = treeNodeCollection ?? throw new ArgumentNullException(nameof(treeNodeCollection));
        }

        /// <summary>
        /// Forces creation of the node containers and returns the tree node of the first container
        /// of type T, or null when none matches.
        /// </summary>
        internal NTreeNode GetTreeNodeFromContainer<T>() where T : INodeContainer
        {
            var result = _lazyNodeContainers.Value.OfType<T>().FirstOrDefault();

            return result?.GetTreeNode();
        }

        internal IEnumerable<INodeContainer> GetNodeContainers()
        {
            return _lazyNodeContainers.Value;
        }

        /// <summary>
        /// Parameters are gathered on the calling thread before the background task starts. Because
        /// the continuation uses FromCurrentSynchronizationContext, the caller must be on a thread
        /// with a synchronization context. The continuation runs there and either rethrows a read
        /// failure, so the returned task fails, or updates the node's models from the read values.
        /// </summary>
        public Task ReadParametersAsync(NTreeNode selectedNode)
        {
            // ArrayList wraps the single node so the same non-generic helpers serve one node or
            // many.
            ArrayList nodes = new ArrayList { selectedNode };

            var parameters = GetParameters(nodes);
            var context = SynchronizationContext.Current;

            return Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The button state is posted rather than set because this delegate runs on
                        // a thread-pool thread; the finally block re-enables it and closes the
                        // port even when reading throws.
                        context.Post(_ => { ViewModel.ReadButtonEnabled = false; }, null);

                        _device.TryOpenPort();
                        ReadParametersFromDevice(parameters);
                    }
                    finally
                    {
                        _device.TryClosePort();
                        context.Post(_ => { ViewModel.ReadButtonEnabled = true; }, null);
                    }
                }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default)
                .ContinueWith(t =>
                    {
                        // A failed read rethrows the AggregateException, so UpdateModels is
                        // skipped and the returned task carries the error.
                        if (t.Exception is { } exception)
                            throw exception;

                        UpdateModels(nodes);
                    }, _cancellationTokenSource.Token, TaskContinuationOptions.None,
                    TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Lazily flattens the device parameters of each node's model. It skips items that are not
        /// TreeNodeEx and nodes without a model, and uses the main presenter's parameter factory.
        /// </summary>
        internal IEnumerable<IParameter> GetParameters(IEnumerable nodes)
        {
            return nodes.OfType<TreeNodeEx>()
                .Select(treeNodeEx => treeNodeEx.ParamsContainer)
                .Select(paramsContainer => paramsContainer.GetModelInfo())
                .Where(modelInfo => modelInfo != null)
                .SelectMany(modelInfo => modelInfo.GetDeviceParameters(_mainPresenter.DeviceParameterFactory));
        }

        /// <summary>
        /// Needed to fill settings info
        /// </summary>
        internal static IEnumerable<IModelInfo> GetInterfaceModels(IEnumerable nodes)
        {
            // An iterator, so nothing runs until it is enumerated. Works depth first: each
            // writable children list is cleared and refilled with the models of the node's child
            // nodes, and read-only lists stay unchanged. A node without a model yields nothing,
            // but its subtree is still walked; the results go into an empty array, whose read-only
            // list discards them.
            foreach (NTreeNode tree in nodes)
            {
                var modelInfo = (tree as TreeNodeEx)?.ParamsContainer.GetModelInfo();

                var children = modelInfo == null
                    ? new IModelInfo[] { }
                    : modelInfo.GetModelChildren();

                // A model that reports null children instead of an empty list stops the walk with
                // an exception.
                if (children == null)
                    throw new InvalidOperationException(Resources.String574);

                if (!children.IsReadOnly)
                {
                    children.Clear();
                }

                foreach (IModelInfo node in GetInterfaceModels(tree.Nodes))
                {
                    if (!children.IsReadOnly)
                    {
                        children.Add(node);
                    }
                }

                if (modelInfo != null)
                    yield return modelInfo;
            }
        }

        /// <summary>
        /// Lazily yields the models of every node in the tree, skipping nodes that are not
        /// TreeNodeEx or have no model.
        /// </summary>
        internal IEnumerable<IModelInfo> GetAllModelInfos()
        {
            return _nodeCollection.GetAllTreeNodes().Select(item => (item as TreeNodeEx)?.ParamsContainer.GetModelInfo())
                .Where(item => item != null);
        }

        /// <summary>
        /// Returns false until the containers exist, since nothing can have been modified before
        /// then; otherwise true if either root container is present and modified.
        /// </summary>
        internal bool IsRootContainersModified()
        {
            if (!_lazyNodeContainers.IsValueCreated)
                return false;

            var deviceInterfacesContainer =
                _lazyNodeContainers.Value.OfType<DeviceInterfacesContainer>().FirstOrDefault();
            var deviceModulesContainer = _lazyNodeContainers.Value.OfType<DeviceModulesContainer>().FirstOrDefault();

            return deviceInterfacesContainer is { IsModified: true } || deviceModulesContainer is { IsModified: true };
        }

        internal NTreeNode GetSelectedTreeNode()
        {
            return _nodeCollection.GetAllTreeNodes().OfType<TreeNodeEx>().FirstOrDefault(item => item.Selected);
        }

        /// <summary>
        /// Repeated calls return at once. The pending read continuation is cancelled first,
        /// containers are disposed only if they were created, then the provider's modules, and the
        /// token source last.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _cancellationTokenSource?.Cancel();

            if (_lazyNodeContainers.IsValueCreated)
                foreach (var nodeContainer in _lazyNodeContainers.Value)
                {
                    nodeContainer.Dispose();
                }

            _componentsFacade.DisposeModules();

            _cancellationTokenSource?.Dispose();

            _disposed = true;
        }

        /// <summary>
        /// Matches the module's HardwareDev against the known descriptions ignoring case; with no
        /// match the main presenter receives a null description.
        /// </summary>
        internal void AddDeviceModuleElements(IDeviceModuleModelInfo moduleInfo)
        {
            var description = _moduleDescriptions.FirstOrDefault(item =>
                string.Equals(item.Dev, moduleInfo.HardwareDev, StringComparison.OrdinalIgnoreCase));

            _mainPresenter.AddDeviceModuleElements(moduleInfo, description);
        }

        internal bool RemoveDeviceModuleElements(IDeviceModuleModelInfo moduleInfo)
        {
            var service = new RemoveDeviceExtensionService();

            return service.RemoveFromProject(moduleInfo, _mainPresenter.View.GetProjectDocument());
        }

        /// <summary>
        /// Casting through object lets T stay unconstrained; if the found element is not a T, the
        /// cast throws InvalidCastException.
        /// </summary>
        internal T GetElement<T>(Guid elementId)
        {
            return (T)(object)_projectDocument.ActiveLayer.GetChildFromUniqueId(elementId);
        }

        internal IEnumerable<NTreeNode> GetTreeNodes()
        {
            return _componentsFacade.GetTreeNodes(_lazyNodeContainers.Value);
        }

        internal IEnumerable<IInterfaceModule> GetModuleInterfaces()
        {
            return _componentsFacade.GetModuleInterfaces();
        }

        internal void CreateDefaultComponents()
        {
            _componentsFacade.CreateDefaultComponents();
        }

        /// <summary>
        /// ToList snapshots the containers before any Commit runs, so a commit that changes the
        /// tree does not disturb the enumeration.
        /// </summary>
        internal void CommitNodeContainerChanges()
        {
            foreach (var commitUserChanges in _nodeCollection.GetAllTreeNodes().OfType<TreeNodeEx>()
                         .Select(item => item.ParamsContainer).ToList().OfType<ICommitUserChanges>())
            {
                commitUserChanges.Commit();
            }
        }

        internal void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner)
        {
            _mainPresenter.ShowErrorMessageWithDetails(exception, owner);
        }

        internal void ShowView(IDeviceSetingsView view, IWin32Window owner)
        {
            view.ShowDialog(this, owner);
        }

        /// <summary>
        /// Keeps reading after a failure and collects one line per failed parameter, using its
        /// Description or else its Name; an empty list counts as one error. Any error throws a
        /// single exception. For example, two failed reads give the read-error header followed by
        /// two lines. Each parameter must be a Parameter for the cast to succeed.
        /// </summary>
        private void ReadParametersFromDevice(IEnumerable<IParameter> parameters)
        {
            var errCounter = 0;
            var errText = new System.Text.StringBuilder();

            var paramsList = new List<IParameter>(parameters);
            if (paramsList.Count == 0)
            {
                errText.Append(Resources.EmptyParamList);
                errCounter++;
            }
            else
            {
                foreach (var parameter in paramsList)
                {
                    if (!_device.ReadParameter((Parameter)parameter))
                    {
                        errText.AppendLine($"{parameter.Description ?? parameter.Name}: {parameter.Error}");
                        errCounter++;
                    }
                }
            }

            if (errCounter > 0)
            {
                throw new InvalidOperationException($"{Resources.CommandReadError}{Environment.NewLine}{errText}");
            }
        }

        /// <summary>
        /// Every container is updated even when earlier ones report errors; the error texts are
        /// joined without separators and thrown together afterwards.
        /// </summary>
        private static void UpdateModels(IEnumerable nodes)
        {
            var errors = new System.Text.StringBuilder();
            foreach (var paramsContainer in nodes.OfType<TreeNodeEx>().Select(nt => nt.ParamsContainer))
            {
                paramsContainer.UpdateModelFromParameters(out var errResultRead);

                if (!string.IsNullOrEmpty(errResultRead))
                {
                    errors.Append(errResultRead);
                }
            }

            var errResult = errors.ToString();
            if (!string.IsNullOrEmpty(errResult))
            {
                throw new InvalidOperationException(errResult);
            }
        }

        /// <summary>
        /// Calls OnDeactivatedView on the container of each node whose container supports
        /// activation.
        /// </summary>
        internal static void CancelIfDeactivatedTreeNodes(IEnumerable<NTreeNode> treeNodes)
        {
            foreach (var container in treeNodes.OfType<TreeNodeEx>().Select(item => item.ParamsContainer).OfType<IActivatedView>())
            {
                container.OnDeactivatedView();
            }
        }
    }
}
