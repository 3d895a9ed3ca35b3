/*
 * Represents the interfaces branch of a device tree. Its node's context menu holds an
 * add-interface submenu with one command per interface module that reports CanAdd. Clicking a
 * command asks the host for a free slot, lets the module build a model and node container for it,
 * and appends that node under this branch. An InvalidOperationException during this is shown to
 * the user as a message. The container has no controls, model or devices of its own and always
 * validates as successful. It tracks changes through additions and, once AttachToEvents is called,
 * through removals of child nodes.
 */
using AQteck.MessageBox;
using Nevron.UI.WinForm.Controls;

using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.BoundaryObjects;
using Owen.ExternalInterfaces.Interfaces;

using ProgramRelayFBD.Properties;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class DeviceInterfacesContainer : INodeContainer
    {
        private readonly TreeNodeEx _treeNode;
        private bool _disposed;

        private readonly InterfaceModulesProxy _interfaceModulesProxy;
        private readonly IModuleInterfaceHost _moduleInterfaceHost;

        private bool _isModified;

        public bool IsModified
        {
            get => _isModified;
            set => _isModified = value;
        }

        public Control TopControl => null;

        public Control Content => null;

        public DeviceInterfacesContainer(InterfaceModulesProxy interfaceModulesProxy, IModuleInterfaceHost moduleInterfaceHost)
        {
            _interfaceModulesProxy = interfaceModulesProxy;
            _moduleInterfaceHost = moduleInterfaceHost;

            // The menu is built here, so the commands reflect the modules the proxy returns at
            // construction time.
            var interfaces = new TreeNodeEx(this, GetContextMenuCommands())
            {
                Text = Resources.Interfaces,
            };

            _treeNode = interfaces;
        }

        private NCommand[] GetContextMenuCommands()
        {
            var result = new List<NCommand>();
            var interfaces = new List<NCommand>();
            foreach (var module in _interfaceModulesProxy.GetModuleInterfaces().Where(m => m.CanAdd))
            {
                var cmd = new NCommand(new NCommandProperties()
                {
                    Text = module.GetTypeName()
                });
                cmd.Properties.ImageInfo.Image = module.GetIcon();
                var interfaceModule = module;

                // The handler reads _treeNode, which is assigned only after this method returns,
                // so it relies on clicks happening after construction.
                cmd.Click += (_, _) =>
                {
                    try
                    {
                        AddNewInterface(_treeNode.Nodes, interfaceModule);
                    }
                    catch (InvalidOperationException ex)
                    {
                        _moduleInterfaceHost.ShowMessage(ex.Message, icon: OwenSystemImages.Exclamation);
                    }
                    // These run after the try block, whether the add succeeded or the message was
                    // shown.
                    _treeNode.Expand();
                    _isModified = true;
                };
                interfaces.Add(cmd);
            }

            // With no addable modules the node gets an empty command array instead of an empty
            // submenu.
            if (interfaces.Count > 0)
            {
                var interfacesCmd = new NCommand(new NCommandProperties()
                {
                    Text = Resources.AddInterface
                });
                interfacesCmd.Commands.AddRange(interfaces.ToArray());
                result.Add(interfacesCmd);
            }
            return result.ToArray();
        }

        private void AddNewInterface(NTreeNodeCollection nodes, IInterfaceModule moduleInterface)
        {
            var slot = _moduleInterfaceHost.GetFreeSlotNumber();
            // The host's slot number is cast to int because DeviceInfo takes an int slot.
            var parameters = moduleInterface.CreateModel(new DeviceInfo((int)slot));
            var node = moduleInterface.CreateNodeContainer(parameters);

            nodes.Add(node.GetTreeNode());
        }

        public NTreeNode GetTreeNode()
        {
            return _treeNode;
        }

        /// <summary>
        /// As an iterator with only yield break, this returns an empty sequence, never null.
        /// </summary>
        public IEnumerable<IRs485DeviceInfo> GetDevicesInfo()
        {
            yield break;
        }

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
            // The flag turns repeated Dispose calls into no-ops, so the tree node is disposed
            // once.
            if (_disposed)
            {
                return;
            }
            _treeNode.Dispose();
            _disposed = true;
        }

        public void UpdateTreeNodeText()
        {
        }

        public void UpdateModelFromParameters(out string error)
        {
            error = string.Empty;
        }

        private void OnNodeCollectionChanged(object sender, EventArgs e)
        {
            _isModified = true;
        }

        /// <summary>
        /// Until this is called, removing a child node does not set the modified flag. Each call
        /// adds another subscription, which only sets the same flag again.
        /// </summary>
        public void AttachToEvents()
        {
            _treeNode.Nodes.AfterRemove += OnNodeCollectionChanged;
        }
    }
}
