// Stand-in for the extension modules library's model and its saved state (AQteck.DeviceModules.Models).
using System.ComponentModel;
using System.Windows.Forms;
using AQteck.MessageBox;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;

namespace AQteck.DeviceModules.Models
{
    /// <summary>
    /// The saved state of an extension module in a slot of the device.
    /// </summary>
    public sealed class DeviceModuleModelSnapshot
    {
        public DeviceModuleModelSnapshot(Guid uniqueId, string hardwareDev, uint slotNumber, Guid[] inputIdentificators,
            Guid[] outputIdentificators, string name, Guid statusVariableUId)
        {
            UniqueId = uniqueId;
            HardwareDev = hardwareDev;
            SlotNumber = slotNumber;
            InputIdentificators = inputIdentificators;
            OutputIdentificators = outputIdentificators;
            Name = name;
            StatusVariableUId = statusVariableUId;
        }

        public Guid UniqueId { get; }

        public string HardwareDev { get; }

        public uint SlotNumber { get; }

        public Guid[] InputIdentificators { get; }

        public Guid[] OutputIdentificators { get; }

        public string Name { get; }

        public Guid StatusVariableUId { get; }
    }

    /// <summary>An extension module in a slot of the device: its hardware, name and the ids of its inputs and outputs.</summary>
    public sealed class DeviceModuleModel : IDeviceModuleModelInfo, Owen.ProgrammableRelay.Interfaces.IDeviceModuleModel
    {
        private DeviceModuleModel(DeviceModuleModelSnapshot snapshot)
        {
            UniqueId = snapshot.UniqueId;
            HardwareDev = snapshot.HardwareDev;
            SlotNumber = snapshot.SlotNumber;
            InputIdentificators = (snapshot.InputIdentificators ?? Array.Empty<Guid>()).ToList();
            OutputIdentificators = (snapshot.OutputIdentificators ?? Array.Empty<Guid>()).ToList();
            Name = snapshot.Name;
            StatusVariableUId = snapshot.StatusVariableUId;
        }

        [Browsable(false)]
        public Guid UniqueId { get; }

        public string Name { get; }

        public string HardwareDev { get; }

        public uint SlotNumber { get; set; }

        [Browsable(false)]
        public List<Guid> InputIdentificators { get; }

        [Browsable(false)]
        public List<Guid> OutputIdentificators { get; }

        /// <summary>The program variable that gets the state of the exchange with the module.</summary>
        [Browsable(false)]
        public Guid StatusVariableUId { get; set; }

        [Browsable(false)]
        public bool IsModified { get; set; }

        /// <summary>A module is a setting of the device itself.</summary>
        [Browsable(false)]
        public IModelInfo ParentModelInfo => null;

        public static DeviceModuleModel FromSnapshot(DeviceModuleModelSnapshot snapshot) =>
            new(snapshot ?? throw new ArgumentNullException(nameof(snapshot)));

        public DeviceModuleModelSnapshot CreateSnapshot() =>
            new(UniqueId, HardwareDev, SlotNumber, InputIdentificators.ToArray(), OutputIdentificators.ToArray(), Name, StatusVariableUId);

        public IList<IModelInfo> GetModelChildren() => new List<IModelInfo>();

        /// <summary>
        /// The module's node, named with its slot counted from 1 as the program names its inputs and outputs; its menu removes
        /// the module through a host of modules.
        /// </summary>
        public INodeContainer CreateNodeContainer(IModuleHost host)
        {
            var container = new ModelNodeContainer(this, host, () => $"{Name} ({SlotNumber + 1})");
            if (host is IDeviceModuleHost modules)
            {
                var remove = new NCommand(new NCommandProperties { Text = Owen.ExternalInterfaces.Properties.Resources.Remove });
                remove.Click += (_, _) =>
                {
                    try
                    {
                        modules.RemoveDeviceModule(this);
                        container.Dispose();
                    }
                    catch (InvalidOperationException e)
                    {
                        modules.ShowMessage(e.Message, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
                    }
                };
                ((TreeNodeEx)container.GetTreeNode()).ContextCommands.Add(remove);
            }
            return container;
        }

        /// <summary>A module's settings go to the device with its inputs and outputs, not as parameters of their own.</summary>
        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory) => Enumerable.Empty<IParameter>();

        public override string ToString() => Name;
    }
}
