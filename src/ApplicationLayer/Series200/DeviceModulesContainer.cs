/*
 * Represents the extension-modules node in the project tree and offers a context menu for adding
 * modules that the device family supports. Clicking a menu entry creates a model for the host's
 * current free slot, adds its node under this one and refreshes the dynamic input and output
 * containers. IsModified is set by these clicks and, after AttachToEvents, by any change to the
 * child node collection. Dispose removes that subscription.
 */
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.BoundaryObjects;
using Owen.ProgrammableRelay.Series200;
using ProgramRelayFBD.Properties;
using AQteck.MessageBox;

namespace ProgramRelayFBD.ApplicationLayer.Series200
{
	internal sealed class DeviceModulesContainer : INodeContainer, IDisposable
	{
		readonly TreeNodeEx _treeNode;
		readonly IDeviceModuleHost _moduleDeviceHost;
		readonly DeviceModulesProxy _deviceModulesProxy;
		readonly IAddOnsInstallerFacade _addOnsInstallerFacade;
		readonly List<INodeContainer> _nodeContainers;
		bool _disposed;
		bool _isModified;

		public DeviceModulesContainer(DeviceModulesProxy deviceModulesProxy, AddOnsInstallerFacade factoryFacade, IEnumerable<INodeContainer> nodeContainers, IDeviceModuleHost moduleDeviceHost)
		{
			_deviceModulesProxy = deviceModulesProxy;
			_addOnsInstallerFacade = factoryFacade;
			_nodeContainers = nodeContainers.ToList();
		    _moduleDeviceHost = moduleDeviceHost;
			_treeNode = new TreeNodeEx(this, GetContextMenuCommands(_deviceModulesProxy)) {Text=Resources.ExtensionModules};
			
		}

	    public bool IsModified
	    {
	        get { return _isModified; }
	        set { _isModified = value; }
	    }

	    /// <summary>
	    /// An iterator, so its body runs only when the commands are enumerated. A module is offered
	    /// when it implements IEquatable&lt;string&gt; and equals one of the family's HardwareDev
	    /// values; modules that do not implement it are left out. All matching modules go under one
	    /// parent command, and nothing is yielded when none match.
	    /// </summary>
	    IEnumerable<NCommand> GetContextMenuCommands(DeviceModulesProxy deviceModulesProxy)
		{
			var commands = new List<NCommand>();
		    var ids = ((Owen.ProgrammableRelay.Series200.Series200System)_moduleDeviceHost.GetDeviceDescription().DeviceFamily).DeviceModules.Select(item => item.HardwareDev).ToList();
		    foreach (var module in deviceModulesProxy.GetDeviceModules(_moduleDeviceHost).Where(module => ids.Any(item => (module as IEquatable<string>)?.Equals(item) == true)))
			{
				var nCommand =new NCommand(new NCommandProperties(){Text = module.GetTypeName()});
				nCommand.Properties.ImageInfo.Image = module.GetIcon();
			    var mod = module;
				nCommand.Click += delegate
				{
					using (_addOnsInstallerFacade.CreateWaitCursor())
					{
						// An InvalidOperationException from adding a module is shown as a message
						// instead of propagating. The node is still expanded and marked modified
						// afterwards.
						try
						{
							AddModule(_treeNode.Nodes, mod);
						}
						catch (InvalidOperationException e)
						{
						    _moduleDeviceHost.ShowMessage(e.Message, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
						}
					}
					_treeNode.Expand();
				    _isModified = true;
				};
				commands.Add(nCommand);
			}
			if (commands.Count > 0)
			{
				var nCommand = new NCommand(new NCommandProperties(){Text = Resources.AddExtensionModule});
				nCommand.Commands.AddRange(commands.ToArray());
				yield return nCommand;
			}
		}

		void AddModule(NTreeNodeCollection nodes, IModule deviceModule)
		{
			// The free slot is read at click time, so each added module takes the slot that is
			// free at that moment.
			var freeSlotNumber = _moduleDeviceHost.GetFreeSlotNumber();
			var container = deviceModule.CreateNodeContainer(deviceModule.CreateModel(new DeviceInfo((int)freeSlotNumber)));
			nodes.Add(container.GetTreeNode());
			// Only the first dynamic input container and the first dynamic output container are
			// reset, so their child nodes are rebuilt after the new module is added.
			_nodeContainers.OfType<DynamicInputsContainer>().FirstOrDefault()?.ResetChildTreeNodes();
			_nodeContainers.OfType<DynamicOutputsContainer>().FirstOrDefault()?.ResetChildTreeNodes();
		}

		public NTreeNode GetTreeNode()
		{
			return _treeNode;
		}

		/// <summary>
		/// This container has no model of its own: it returns no model info, and its validation
		/// always succeeds.
		/// </summary>
		public IModelInfo GetModelInfo()
		{
			return null;
		}

		public ValidationResult ValidateData()
		{
			return ValidationResult.Success;
		}

		public Control TopControl
		{
			get { return null; }
		}

		public Control Content
		{
			get { return null; }
		}

		public void Dispose()
		{
			// Repeated calls do nothing. The handler is detached before the tree node is disposed.
			if(_disposed)
				return;
			_treeNode.Nodes.Changed -= OnNodeCollectionChanged;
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

		public void AttachToEvents()
		{
			_treeNode.Nodes.Changed += OnNodeCollectionChanged;
		}

		void OnNodeCollectionChanged(object sender, EventArgs e)
		{
			_isModified = true;
		}
	}
}
