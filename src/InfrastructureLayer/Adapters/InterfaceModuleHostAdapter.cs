/*
 * Acts as the host for RS-485 interface modules in the device settings tree: it builds the context
 * menu that replaces or removes an interface node, keeps slot numbers unique when one is swapped,
 * and hands out free slot numbers and free Modbus addresses. It also lazily creates the variable
 * controller and function manager that are shared between calls. Replace and remove both drop the
 * old model's variables through the variable collection controller before detaching and disposing
 * the tree node. Device template files with the .dvtp extension are converted under a progress
 * form, and each source file is moved aside to a backup name.
 */
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.BoundaryObjects;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.Presenters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ExtensionMethods = Owen.ExternalInterfaces.ExtensionMethods;
using Resources = Owen.ExternalInterfaces.Properties.Resources;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class InterfaceModuleHostAdapter : BaseHostAdapter, IModuleInterfaceHost, ISelectVariableDescriptor
    {
        private readonly DeviceSettingsPresenter _deviceSettingsPresenter;
        private readonly IRunProjectJsonConverter _runProjectJsonConverter;
        /// <summary>
        /// Created on the first call to GetVariableCollectionController and reused by every later
        /// call.
        /// </summary>
        private IVariableCollectionController _variableCollectionController;
        /// <summary>
        /// Created once by GetVariableFunctionManager; later calls return this instance whatever
        /// the current master description holds.
        /// </summary>
        private NetworkVariableFunctionManager _variableFunctionManager;

        private readonly GetFreeModbusAddressService _getFreeModbusAddressService;
        private readonly IShowProgressForm _showProgressForm;
        private readonly IMoveFileService _moveFileService;
        private readonly IGetAvailableFileNameService _getAvailableFileNameService;

        public InterfaceModuleHostAdapter(FormPresenter host,
            DeviceSettingsPresenter deviceSettingsPresenter,
            IProjectSettingsModelRepository projectSettingsModelRepo,
            IRunProjectJsonConverter runProjectJsonConverter,
            IShowProgressForm showProgressForm,
            IGetAvailableFileNameService getAvailableFileNameService,
            IMoveFileService moveFileService) : base(host, projectSettingsModelRepo)
        {
            _deviceSettingsPresenter = deviceSettingsPresenter;
            _runProjectJsonConverter = runProjectJsonConverter ?? throw new ArgumentNullException(nameof(runProjectJsonConverter));

            _showProgressForm = showProgressForm;
            _moveFileService = moveFileService ?? throw new ArgumentNullException(nameof(moveFileService));
            _getAvailableFileNameService = getAvailableFileNameService ?? throw new ArgumentNullException(nameof(getAvailableFileNameService));

            _getFreeModbusAddressService = new GetFreeModbusAddressService();
        }

        /// <summary>
        /// Swaps two slots: the sender's interface now holds newNumber, so the first other
        /// interface that already uses newNumber is given oldNumber. For example, if the sender
        /// moves from slot 2 to slot 3, the interface in slot 3 becomes slot 2.
        /// </summary>
        public void OnSlotNumberSwaped(INodeContainer sender, int oldNumber, int newNumber)
        {
            var root = sender.GetTreeNode();
            if (root == null)
                throw new ArgumentException();

            // The search starts at RootParent so every node in the tree is checked, and it skips
            // the sender's own node because that node already holds newNumber.
            foreach (var node in new[] { root.RootParent }.GetAllTreeNodes().Where(item => item != root))
            {
                if (node is TreeNodeEx modeNodeEx)
                {
                    if (modeNodeEx.ParamsContainer.GetModelInfo() is IRs485InterfaceInfo interfaceEx)
                    {
                        if (newNumber == interfaceEx.SlotNumber)
                        {
                            interfaceEx.SlotNumber = oldNumber;
                            modeNodeEx.ParamsContainer.UpdateTreeNodeText();
                            // Only the first conflicting interface is renumbered, and its node
                            // text is refreshed to show the new slot.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a replace group with one entry per module that can be both added and removed,
        /// then a remove command.
        /// </summary>
        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            var list = new List<NCommand>();
            var commandGroup = new NCommand(new NCommandProperties { Text = Resources.ReplaceInterface });
            commandGroup.Properties.ImageInfo.Image = Resources.replace;
            var moduleInterfaces = _deviceSettingsPresenter.GetModuleInterfaces().Where(m => m.CanRemove && m.CanAdd);
            foreach (var moduleInterface in moduleInterfaces)
            {
                var command = new NCommand(new NCommandProperties { Text = moduleInterface.GetTypeName() });
                command.Properties.ImageInfo.Image = moduleInterface.GetIcon();
                // Each click handler captures its own module instance.
                var newInterface = moduleInterface;
                command.Click += delegate
                {
                    try
                    {
                        ReplaceInterface(newInterface, ownerNode);
                    }
                    catch (ArgumentException exception)
                    {
                        // Argument and invalid-operation failures from ReplaceInterface are shown
                        // to the user as a message; any other exception type is not caught here.
                        ShowMessage(exception.GetBaseException().Message,
                            MessageBoxButtons.OK,
                            OwenSystemImages.Exclamation);
                    }
                    catch (InvalidOperationException exception)
                    {
                        ShowMessage(exception.GetBaseException().Message,
                            MessageBoxButtons.OK,
                            OwenSystemImages.Exclamation);
                    }
                };
                commandGroup.Commands.Add(command);
            }

            // Returning here also leaves out the remove command, so removal is offered only when
            // at least one replacement module exists.
            if (commandGroup.Commands.Count == 0)
                return list.ToArray();

            list.Add(commandGroup);

            commandGroup = new NCommand(new NCommandProperties { Text = global::ProgramRelayFBD.Properties.Resources.RemoveInterface });
            commandGroup.Properties.ImageInfo.Image = Resources.remove_device;
            commandGroup.Click += delegate
            {
                try
                {
                    RemoveInterface(ownerNode);
                }
                catch (InvalidOperationException exception)
                {
                    ShowMessage(exception.Message,
                        MessageBoxButtons.OK,
                        OwenSystemImages.Exclamation);
                }
            };
            list.Add(commandGroup);
            return list.ToArray();
        }

        public IVariableCollectionController GetVariableCollectionController()
        {
            // The controller is bound to the project document that exists at the time of the first
            // call.
            return _variableCollectionController ?? (_variableCollectionController = new NetworkVariableController(_host.View.GetProjectDocument(), _projectSettingsModelRepo));
        }

        /// <summary>
        /// Does nothing when the node has no NTreeNode parent. Otherwise the interface's variables
        /// are removed first, then its child nodes are disposed, and finally the node is detached
        /// and disposed.
        /// </summary>
        private void RemoveInterface(TreeNodeEx ownerNode)
        {
            if (!(ownerNode.Parent is NTreeNode parentNode))
                return;

            GetVariableCollectionController().RemoveInterfaceInfo(ownerNode.ParamsContainer.GetModelInfo());
            ((NTreeNode)ownerNode).GetAllChildTreeNodes().DisposeTreeNodes();
            parentNode.Nodes.Remove(ownerNode);
            ownerNode.Dispose();
        }

        /// <summary>
        /// Puts the new interface at the old node's position and slot. Every check that can throw
        /// runs before anything is removed, so a failed replace leaves the tree unchanged.
        /// </summary>
        private void ReplaceInterface(IInterfaceModule newInterface, TreeNodeEx oldTreeNode)
        {
            var interfacesNode = _deviceSettingsPresenter.GetTreeNodeFromContainer<DeviceInterfacesContainer>();
            if (interfacesNode == null)
                throw new ArgumentNullException(nameof(interfacesNode), global::ProgramRelayFBD.Properties.Resources.String575 + newInterface);
            var nodes = interfacesNode.Nodes;
            // The index is taken before the removal so that Insert puts the new node back where
            // the old one was.
            int index = nodes.IndexOf(oldTreeNode);
            var oldModel = oldTreeNode.ParamsContainer.GetModelInfo() ?? throw new ArgumentException(global::ProgramRelayFBD.Properties.Resources.String581);
            if (!(oldModel is IRs485InterfaceInfo modelInfo))
                throw new InvalidOperationException(global::ProgramRelayFBD.Properties.Resources.String576);

            GetVariableCollectionController().RemoveInterfaceInfo(oldModel);

            nodes.Remove(oldTreeNode);
            oldTreeNode.Dispose();
            // The new model is created with the old interface's slot number, so the slot
            // assignment is kept.
            var treeNode = newInterface.CreateNodeContainer(newInterface.CreateModel(new DeviceInfo(modelInfo.SlotNumber))).GetTreeNode();
            nodes.Insert(index, treeNode);
        }

        public uint GetFreeSlotNumber()
        {
            // Collects the slot numbers of every RS-485 interface and asks GetFreeIndex for an
            // unused one, bounded by the device's slot count; if no slot is free, the method
            // throws.
            var numberList = _host.GetDeviceOptions<IRs485InterfaceInfo>().Select(item => (uint)item.SlotNumber);
            uint deviceSlotCount = (uint)GetDeviceDescription().SlotCount;
            if (numberList.GetFreeIndex(out uint index, deviceSlotCount))
                return index;
            throw new InvalidOperationException(string.Format(global::ProgramRelayFBD.Properties.Resources.SlotCountOverflow, deviceSlotCount));
        }

        public NetworkVariableFunctionManager GetVariableFunctionManager()
        {
            // When the device has no Modbus master, the manager is built with empty read and write
            // function lists.
            var master = GetDeviceDescription().MasterModbus;
            return master != null
                ? _variableFunctionManager ?? (_variableFunctionManager = new NetworkVariableFunctionManager(master.ReadFunctions, master.WriteFunctions))
                : _variableFunctionManager ?? (_variableFunctionManager = new NetworkVariableFunctionManager(Array.Empty<Rs485ReadFunction>(), Array.Empty<Rs485WriteFunction>()));
        }

        public object GetInterfaceDefaultSettings()
        {
            return Rs485InterfaceConfig.LoadConfig();
        }

        public void SetInterfaceDefaultSettings(object data)
        {
            Rs485InterfaceConfig.SaveConfig(data);
        }

        public string GetInitialNetDeviceLocalDirectory()
        {
            return Brand.Current.LocalNetDevicesPath;
        }

        public bool GetFreeModbusAddress(IRs485DeviceInfo deviceModel, VariableType variableType, IEnumerable<StorageDescription> storages, out uint register, out uint bit)
        {
            // The device's existing variables are converted to network variable data and passed to
            // the address search. Devices in SlaveMaster mode use the remote-device search, and
            // all other modes use the self-device search.
            var networkVariables = deviceModel.GetDeviceVariables().Select(NetworkVariableData.FromRs485Variable);
            return deviceModel.Mode == Rs485Mode.SlaveMaster
                ? _getFreeModbusAddressService.GetForRemoteDevice(variableType, networkVariables, storages, out register, out bit)
                : _getFreeModbusAddressService.GetForSelfDevice(variableType, networkVariables, storages, out register, out bit);
        }

        public async Task<IEnumerable<string>> RunDeviceTemplateConverter(IEnumerable<string> fileNames)
        {
            // Pairs each name with whether its extension is .dvtp, ignoring case. If no name is a
            // template, the names are returned unchanged and no progress form is shown.
            var fileNameList = fileNames.Select(item => (item, Path.GetExtension(item).Equals(".dvtp", StringComparison.InvariantCultureIgnoreCase))).ToList();

            if (!fileNameList.Any(item => item.Item2))
                return fileNameList.Select(item => item.item);

            var progressViewModel = new ProgressViewModel
            {
                Text = Properties.Resources.ReformatProject_Progress,
                IsMarqueStyle = true
            };

            // Conversion runs under a marquee progress form. The result keeps the input order:
            // names of other files pass through, and each template is replaced by the name of its
            // converted file.
            return await _showProgressForm.Show(progressViewModel, Brand.Current.AppTitle, async () => await RunAsync(fileNameList).ToListAsync());

            async IAsyncEnumerable<string> RunAsync(IEnumerable<(string item, bool)> files)
            {
                foreach (var item in files)
                {
                    if (!item.Item2)
                    {
                        yield return item.Item1;
                        continue;
                    }

                    // The converted output goes to a free name with the dvtpe extension next to
                    // the source. For example, a.dvtp converts to a.dvtpe, or to whatever free
                    // variant of that name the service returns.
                    var oldFileName = _getAvailableFileNameService.Get(Path.ChangeExtension(item.item, "dvtpe"));
                    await _runProjectJsonConverter.Run(item.item, oldFileName);

                    // The source is then moved to a free backup name such as "a (old).dvtp" in the
                    // same directory. A path with no directory part throws here, after the
                    // conversion has already run.
                    var backupFileName = _getAvailableFileNameService.Get(Path.Combine(Path.GetDirectoryName(item.item) ?? throw new InvalidOperationException(), Path.GetFileNameWithoutExtension(item.item) +
                                " (old)" + Path.GetExtension(item.item)));
                    _moveFileService.Move(item.item, backupFileName);

                    yield return oldFileName;
                }
            }
        }
    }
}
