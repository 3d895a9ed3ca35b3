// Stand-in for the Modbus master add-on (MasterModbus.Main): the node of the device settings where the master's slave devices
// and their variables are set up, through the commands the program's host answers.
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using CommandProcessor;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.BoundaryObjects;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFbd.Messages;
using ProgramRelayFbd.Messages.CommandResults;
using ProgramRelayFbd.Messages.Commands.Master;

namespace MasterModbus.Main
{
    /// <summary>
    /// The master's slave devices in a list, each added with the next free address on the first interface of the device; a
    /// variable (a register) is added to the chosen one. The host keeps both and gives them their registers.
    /// </summary>
    public sealed class MasterModule : IModule
    {
        private IModuleHost _host;

        public void Initialize(IModuleHost host) => _host = host;

        public string GetTypeName() => "Modbus master";

        public Image GetIcon() => null;

        public IModelInfo CreateModel(DeviceInfo deviceInfo) => null;

        public INodeContainer CreateNodeContainer(IModelInfo model) => new MasterNode(_host, (ICommandProcessor)_host, GetTypeName());

        private sealed class MasterNode : INodeContainer
        {
            private readonly IModuleHost _host;
            private readonly ICommandProcessor _commands;
            private readonly TreeNodeEx _treeNode;
            private readonly ListBox _slaves = new() { Width = 300, Height = 150, DisplayMember = nameof(SlaveDeviceData.Name) };

            public MasterNode(IModuleHost host, ICommandProcessor commands, string title)
            {
                _host = host;
                _commands = commands;
                _treeNode = new TreeNodeEx(this) { Text = title };
                var addSlave = new Button { Text = "Add slave device", AutoSize = true };
                var addVariable = new Button { Text = "Add variable", AutoSize = true };
                addSlave.Click += (_, _) => Run(() => new AddNewSlaveDeviceCommand(new SlaveDeviceData(Guid.NewGuid(), $"Slave {_slaves.Items.Count + 1}",
                    InterfaceType.RS485, ModbusProtocol.Rtu, _slaves.Items.Count + 1, "RS-485", 3, 1000, IPAddress.Loopback, 502, string.Empty, false, false,
                    Array.Empty<Guid>())));
                addVariable.Click += (_, _) =>
                {
                    if (_slaves.SelectedItem is SlaveDeviceData slave)
                        Run(() => new AddNewVariableToSlaveDeviceCommand(slave.UniqueId, new RemoteNetworkVariableData(Guid.NewGuid(),
                            $"{slave.Name.Replace(' ', '_')}_var{slave.Variables.Length + 1}", VariableType.Dword, 0, 0, string.Empty,
                            ModbusFunction.FunctionHoldingRegister, 1000, 1, Guid.Empty, false)));
                };
                var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, Dock = DockStyle.Fill, WrapContents = false };
                panel.Controls.AddRange(new Control[] { new Label { Text = "Slave devices", AutoSize = true }, _slaves, addSlave, addVariable });
                Content = panel;
                Reload();
            }

            public Control TopControl => null;

            public Control Content { get; }

            public NTreeNode GetTreeNode() => _treeNode;

            public IModelInfo GetModelInfo() => null;

            public void UpdateTreeNodeText()
            {
            }

            public void UpdateModelFromParameters(out string error) => error = null;

            public ValidationResult ValidateData() => ValidationResult.Success;

            public void Dispose() => Content.Dispose();

            /// <summary>Sends the command; a result that is not a success is shown as the host's message.</summary>
            private void Run(Func<Command> createCommand)
            {
                var result = _commands.Handle(createCommand());
                if (result is ErrorResult error)
                    _host.ShowMessage(error.Exception.GetBaseException().Message, MessageBoxButtons.OK, null);
                else if (result is not SuccessfulResult)
                    _host.ShowMessage(result.ToString(), MessageBoxButtons.OK, null);
                Reload();
            }

            private void Reload()
            {
                var selected = (_slaves.SelectedItem as SlaveDeviceData)?.UniqueId;
                _slaves.Items.Clear();
                if (_commands.Handle(new GetSlaveDevicesCommand()) is GetSlaveDevicesResult devices)
                    _slaves.Items.AddRange(devices.SlaveDevices.Cast<object>().ToArray());
                _slaves.SelectedItem = _slaves.Items.Cast<SlaveDeviceData>().FirstOrDefault(item => item.UniqueId == selected);
            }
        }
    }
}
