/*
 * Drives the program's own services against the shipped controller packet: the constructor
 * switches the thread's UI culture to English, installs the shipped packets and loads every target
 * into _targets, and each test starts from the target found under "ctl". Tests that talk to a
 * device start RelayProcess on the packet's ctl.tag at one end of a pseudo-terminal pair and open
 * a Device on the other end. They check the connection before any read or write. CRC checks
 * capture the value raised as ProgramCrcCalculatedEvent while the program is generated, then
 * compare it with the uint the restarted controller holds at 0xE000. AddMasterVariable builds a
 * slave device and a variable through the Modbus master's component. The nested classes stand in
 * for the message sinks and the programming dialog.
 */
using System.Globalization;
using Owen.General;
using Owen.MxProtocolCommon.DataConverters;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using Owen.ProgrammableRelay.ContainersVer2.Events;
using Owen.ProgrammableRelay.Helper;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.AntiCorruptionLayer;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2;
using ProgramRelayFBD.Tests.Devices;
using Xunit;

namespace ProgramRelayFBD.Tests.Containers
{
    /// <summary>
    /// The controller shipped as a device packet (BinPackets beside the program, put in the user's data at the start) is
    /// found as a packet target and deploys its utilities; against the relay's stand-in playing it, the program writes its
    /// program (stop command, the program builder's file, restart) and its firmware, reads its information, sets its password (a
    /// wrong old one is refused), reads and writes its clock through the hosts of the device settings and reads the
    /// settings its program holds (only those that differ from their defaults become changes of the project); a changed
    /// setting of a project is checked as it opens; its Modbus master takes a slave device and a variable of it, which the
    /// project's variables then hold and a program builds reading; a variable of each type of the master's page goes on the
    /// scheme, reopens and is requested by the master with its bit or registers; a program that reads one and writes another
    /// is written to it as Device > Write program writes it.
    /// </summary>
    public class ControllerTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the constructor and Dispose bracket every
        /// test. This field keeps the UI culture that Dispose restores.
        /// </summary>
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentUICulture;
        /// <summary>
        /// Filled once in the constructor; also passed on to the device-information reader and to
        /// the drawing documents of the write test.
        /// </summary>
        private readonly DeviceTargetRepository _targets = new();
        private readonly ContainersDeviceTarget _controller;

        /// <summary>
        /// The packets are installed before LoadAll so that the shipped packet is among the targets
        /// it loads.
        /// </summary>
        public ControllerTests()
        {
            // Packets are read for the language of the program's interface.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
            Program.InstallShippedPackets();
            foreach (var target in new LoadTargetsService(new UtilitiesPacketRepository()).LoadAll())
                _targets.AddTarget(target);
            // Fails the constructor, and so every test, if no "ctl" target was loaded or it is not
            // a ContainersDeviceTarget.
            _controller = Assert.IsType<ContainersDeviceTarget>(_targets.GetByDevValue("ctl"));
        }

        public void Dispose() => Thread.CurrentThread.CurrentUICulture = _culture;

        [Fact]
        public async Task WritingTheProgram_RestartsTheControllerWithTheProgramWhoseCrcTheProgramComputed()
        {
            // Deploys the packet's utilities before the generator and the program builder use the
            // description.
            _controller.Deploy();
            var description = _controller.GetDeviceDescription();
            var family = (ContainersVer2System)description.DeviceFamily;
            var generator = new ContainersGeneratorVer2(description, new GeneratorFacade(description));
            var program = generator.CreateProgram();
            program.AddFunctionalBlockToCode(FB.AND);
            // Stays 0 unless the event fires while WriteTo runs. The `using` removes the handler
            // as soon as the write ends.
            uint crc = 0;
            using (DomainEvents.RegisterHandler<ProgramCrcCalculatedEvent>(ev => crc = ev.Crc))
                generator.WriteTo(program, new MemoryStream());
            var prgFile = await new RunProgramBuilderFile(new ReadFromFileService()).Run(family);

            // `using` declarations are disposed in reverse order: the device is closed first, then
            // the relay process, then the terminal pair.
            using var line = PseudoTerminalPair.Create();
            using var relay = RelayProcess.Start(Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, "ctl.tag"), "--serial", line.RelayEnd);
            using var device = new Device { PortName = line.ProgramEnd };
            // Checks that the relay answers before anything is written; a dead relay stops the
            // test here.
            Assert.True(await device.OpenAndTestConnectionAsync(CancellationToken.None));
            var files = new WriteFileByModbusService(description);
            await files.DisableLogic(string.Empty, device, CancellationToken.None);
            await files.WriteFile(new MemoryStream(prgFile.Data), 0xFFF0, null, string.Empty, device, CancellationToken.None);
            await files.RebootDevice(string.Empty, device, CancellationToken.None);

            // The logic container of the packet gives the program's CRC parameter its register.
            var parameters = new ModbusParametersCommunicationService(device.ConnectionService.CreateModbusConnection(device),
                device.ConnectionService.CreateModbusMaster(device, -1));
            // Without this check, an event that never fired would leave 0, and a register that
            // also read 0 would pass.
            Assert.NotEqual(0u, crc);
            // Reads four bytes from the register at 0xE000 as a uint.
            Assert.Equal(crc, await parameters.ReadParameter(0xE000, 4, typeof(uint)));
        }

        [Fact]
        public async Task WritingTheFirmware_GivesTheControllerTheVersionOfThePacketsFirmware()
        {
            var description = _controller.GetDeviceDescription();
            var firmware = new FirmwareFileRepository(new DeviceDescriptionFileRepository()).LoadByDeviceDescription(description);
            using var line = PseudoTerminalPair.Create();
            // The relay starts at version 0.9, and the next assertion makes sure this differs from
            // the packet's firmware, so the final check proves the write changed the version.
            using var relay = RelayProcess.Start(Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, "ctl.tag"), "--serial", line.RelayEnd, "--version", "0.9");
            using var device = new Device { PortName = line.ProgramEnd };
            Assert.True(await device.OpenAndTestConnectionAsync(CancellationToken.None));
            var versions = new ProgramRelayFBD.ApplicationLayer.ContainersVer2.ReadDeviceFirmwareVersionService();
            Assert.NotEqual(firmware.Version, await versions.ReadByDevice(device, description.Name));

            // As Device > Write firmware writes it: stop, the firmware file, restart.
            var files = new WriteFileByModbusService(description);
            await files.DisableLogic(string.Empty, device, CancellationToken.None, false);
            await files.WriteFile(new MemoryStream(firmware.Data), 0x90, null, string.Empty, device, CancellationToken.None, 10000, false);
            await files.RebootDevice(string.Empty, device, CancellationToken.None, false);

            // Read again after the restart; it must now equal the version in the packet's firmware
            // file.
            Assert.Equal(firmware.Version, await versions.ReadByDevice(device, description.Name));
        }

        [Fact]
        public async Task DeviceInformation_ShowsTheControllersNameVersionAndNumber()
        {
            _controller.Deploy();
            using var line = PseudoTerminalPair.Create();
            // The name, the version and the serial number passed here are what the assertions
            // below look for.
            using var relay = RelayProcess.Start(Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, "ctl.tag"), "--serial", line.RelayEnd,
                "--version", "1.2", "--serial-number", "12345678");
            using var device = new Device { PortName = line.ProgramEnd };
            Assert.True(await device.OpenAndTestConnectionAsync(CancellationToken.None));

            var service = DeviceInformationReaderServiceFactory.CreateByConnectedDescription(_controller.GetDeviceDescription(), null!,
                new ProgramRelayFBD.InfrastructureLayer.Adapters.ProjectSettingsModelRepository(), _targets, device);
            // Materialized so the three assertions enumerate the lines only once.
            var lines = (await service.GetDeviceInformation()).ToList();

            // EndsWith matches the value whatever label text comes before it on the line.
            Assert.Contains(lines, item => item.EndsWith("ctl"));
            Assert.Contains(lines, item => item.EndsWith("1.2"));
            Assert.Contains(lines, item => item.EndsWith("12345678"));
        }

        [Fact]
        public async Task DeviceSettings_SetTheControllersPassword_AndReadAndWriteItsClock()
        {
            _controller.Deploy();
            var description = _controller.GetDeviceDescription();
            using var line = PseudoTerminalPair.Create();
            using var relay = RelayProcess.Start(Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, "ctl.tag"), "--serial", line.RelayEnd,
                "--clock", "57360,57362,57364,57365");
            using var device = new Device { PortName = line.ProgramEnd };
            Assert.True(await device.OpenAndTestConnectionAsync(CancellationToken.None));

            // With NoMessages, any message the host tries to show throws InvalidOperationException
            // and fails the test.
            var password = new PasswordContainerHost(description, device,
                new CheckDevicePasswordService(new DevicesPasswordRepository(), null!, new WriteFileByModbusService(description)), new NoMessages());
            Assert.True(await password.IsNotPasswordProtected(CancellationToken.None));
            // Before any password is set, a wrong old one is refused too.
            await Assert.ThrowsAsync<System.Security.Cryptography.CryptographicException>(() => password.SetNewPasswordForDevice("1234", "4321", CancellationToken.None));
            // The old password is empty because the device has none yet.
            await password.SetNewPasswordForDevice("1234", string.Empty, CancellationToken.None);
            Assert.False(await password.IsNotPasswordProtected(CancellationToken.None));
            // Checked on the device as well as through the host, so a change seen only by the host
            // would fail.
            Assert.True(await device.IsPasswordMatch("1234", CancellationToken.None));

            // The clock's registers come from the clock container of the packet.
            var clock = new DateTimeContainerHost(new NoMessages(), device, new TimeContainerFactory(description, new DescriptionItemFileRepository()));
            var time = new DateTime(2030, 5, 6, 7, 8, 9);
            // Written with an offset of three hours; the read-back below is compared with the same
            // wall-clock time.
            await clock.WriteDateTimeAsync(new RealDateTime(time, TimeSpan.FromHours(3)));
            // The device's clock keeps running between the write and the read, so the read-back
            // may be a few seconds later but never earlier. Example: 07:08:11 gives 2 s, which is
            // inside 0..5.
            Assert.InRange(((await clock.ReadDateTimeAsync()).Date - time).TotalSeconds, 0, 5);
        }

        [Fact]
        public async Task DeviceSettings_ReadTheSettingsOfTheWrittenProgram_KeepOnlyTheChangedOnes_AndRefuseAValueOutOfItsRange()
        {
            _controller.Deploy();
            var description = _controller.GetDeviceDescription();
            var family = (ContainersVer2System)description.DeviceFamily;
            var files = new DescriptionItemFileRepository();
            var containers = new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.ContainerRepository(new ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters.ContainerTemplateRepository(files), files,
                new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceDescriptionRepository(description, new ProgramRelayFBD.InfrastructureLayer.Adapters.ProjectSettingsModelRepository()));
            // A program written with the cycle time changed to 300, as writing a program puts a project's changes in its containers.
            var settings = containers.LoadContainerByName("Settings");
            // Parameter 4096 is the cycle time: the page cell and the stored change checked below,
            // and the open-project test's message, all concern it.
            settings.UpdateDescriptorNodeValues(new[] { new Owen.DeviceContainersVer2.ValueObjects.DescriptionNodeValue(4096, "DEFAULT", "300") });
            containers.StoreContainer(settings);
            var generator = new ContainersGeneratorVer2(description, new GeneratorFacade(description));
            // The output stream is discarded; the build is run so the program builder that follows
            // takes the containers holding the changed value.
            generator.WriteTo(generator.CreateProgram(), new MemoryStream());
            var prgFile = await new RunProgramBuilderFile(new ReadFromFileService()).Run(family);
            // Rolled back right after the build, so that only the device's program holds 300 while
            // the container files are back to their shipped values.
            new ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings.RollBackContainerChangesService(files).RollBackByContainerName("Settings", family);
            using var line = PseudoTerminalPair.Create();
            using var relay = RelayProcess.Start(Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, "ctl.tag"), "--serial", line.RelayEnd);
            using var device = new Device { PortName = line.ProgramEnd };
            Assert.True(await device.OpenAndTestConnectionAsync(CancellationToken.None));
            await new WriteFileByModbusService(description).WriteFile(new MemoryStream(prgFile.Data), 0xFFF0, null, string.Empty, device, CancellationToken.None);
            await new WriteFileByModbusService(description).RebootDevice(string.Empty, device, CancellationToken.None);

            // The page of the settings container, made by the module that the settings load from InputOutputModules, with the program's host of a new
            // project's settings, as File > New makes them.
            using var modules = new System.ComponentModel.Composition.Hosting.CompositionContainer(
                new System.ComponentModel.Composition.Hosting.DirectoryCatalog(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InputOutputModules")));
            // Single throws unless exactly one exported module carries the family's module name.
            var module = (IModelFactory)modules.GetExports<Owen.ExternalInterfaces.Interfaces.IModule, IExportMetadata>().Single(item => item.Metadata.ModuleName == family.ContainerParametersModuleName).Value;
            var projectSettings = new ProgramRelayFBD.InfrastructureLayer.Adapters.ProjectSettingsModelRepository();
            var project = ProjectFactory.Create(description, new NoNetworkDevices(), null, null, null, projectSettings);
            foreach (var model in new ModelInfoCollectionBuilder(description).AddContainersVer2DeviceModel(project).Build())
                projectSettings.Add(model);
            var host = new ContainerParametersHost(new NoMessages(), description, project.ManagerInfoVariables, null!, null!, null!, projectSettings,
                new LinkerDescriptionItemRepository(files, family), new ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters.ContainerTemplateRepository(files));
            var deviceId = projectSettings.GetMainDeviceInstance().UniqueId;
            var parameters = module.CreateModel(new Owen.ExternalInterfaces.BoundaryObjects.DeviceInstanceInfo(deviceId, -1));
            parameters.CreateNodeContainer(host);
            // The parent model's node container is made with the same host before the child's
            // page; the page is the only child, and Single fails otherwise.
            using var page = parameters.GetModelChildren().Single().CreateNodeContainer(host);
            // The first row's third cell is the cycle time: its value is checked against 300 and
            // then edited.
            var cycleTime = ((System.Windows.Forms.DataGridView)page.Content).Rows[0].Cells[2];

            using var posts = new PostsToThisThread();
            var view = WindowStandIn.Create<IFormView>(new Dictionary<string, object> { ["Device"] = device });
            using var deviceSettings = new ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings.DeviceSettingsPresenter(
                WindowStandIn.MainPresenter(view, ("_deviceParameterFactory", (object)new ProgramRelayFBD.Factories.DeviceParameterFactory())), Array.Empty<DeviceDescription>(),
                _ => WindowStandIn.Create<ProgramRelayFBD.DomainLayer.Factories.IDeviceSettingComponentsProvider>(new Dictionary<string, object>()));
            var read = deviceSettings.ReadParametersAsync(page.GetTreeNode());
            // The test pumps Windows Forms messages with Application.DoEvents instead of waiting
            // on the task, so work the read posts back to this thread can still run.
            while (!read.IsCompleted)
                System.Windows.Forms.Application.DoEvents();
            // A faulted read leaves its exception here; a failed read would otherwise show only as
            // a wrong cell value.
            Assert.Null(read.Exception);
            Assert.Equal("300", cycleTime.Value);
            // Only the value that differs from its default became a change of the project: the address read back is its default.
            Assert.Equal(new[] { "4096=300" }, host.LoadStoreModels(deviceId).OfType<Owen.DeviceContainersVer2.IContainerModel>()
                .SelectMany(item => item.GetValues()).Select(item => $"{item.ParameterId}={item.Value}"));

            cycleTime.Value = "5000";
            // 5000 is outside the cycle time's range; the open-project test below rejects the same
            // value.
            Assert.False(page.ValidateData().IsSuccessful);
        }

        [Fact]
        public void AContainerChangedInTheSettings_IsStoredInItsFile_AndRollsBackToTheShippedOne()
        {
            _controller.Deploy();
            var description = _controller.GetDeviceDescription();
            var family = (ContainersVer2System)description.DeviceFamily;
            var files = new DescriptionItemFileRepository();
            var containers = new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.ContainerRepository(new ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters.ContainerTemplateRepository(files), files,
                new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceDescriptionRepository(description,
                    new ProgramRelayFBD.InfrastructureLayer.Adapters.ProjectSettingsModelRepository()));
            // Path of the Clock container's detail file under the family's base directory; with no
            // base directory it sits directly in the device folder.
            var file = Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, family.BaseDirectory ?? string.Empty,
                family.GetContainerDescriptionByName("Clock").DetailDescriptorFileName);
            // Loads the file again on every call, so each check sees what is on disk rather than
            // the object in memory.
            string Read(string property) => files.Load(file).First().GetPropertyValue(property);
            // The shipped value, taken before any change, is what the rollback must restore.
            var shipped = Read("ID");

            var clock = containers.LoadContainerByName("Clock");
            clock.GetAllSections().First().SetPropertyValue("ID", "31");
            containers.StoreContainer(clock);
            // StoreContainer wrote the new ID through to the file.
            Assert.Equal("31", Read("ID"));

            new ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings.RollBackContainerChangesService(files).RollBackByContainerName("Clock", family);
            Assert.Equal(shipped, Read("ID"));
        }

        [Fact]
        public async Task AProjectWithAChangedSetting_Opens_WhileOneOutOfItsRangeIsReported()
        {
            // As opening a project checks the changes of its containers against the shipped ones.
            _controller.Deploy();
            var description = _controller.GetDeviceDescription();
            var messages = new WrittenMessages();
            var files = new DescriptionItemFileRepository();
            // The link descriptions are loaded asynchronously below and passed to the handler as
            // its linker entries.
            var links = new LinkerDescriptionItemRepository(files, (ContainersVer2System)description.DeviceFamily);
            var handler = new ContainerChangedEventHandler(new ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters.ContainerTemplateRepository(files),
                new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceDescriptionRepository(description, new ProgramRelayFBD.InfrastructureLayer.Adapters.ProjectSettingsModelRepository()),
                new Owen.DeviceContainersVer2.FindDescriptorSectionService(), new LinkerEntriesRepository(await links.LoadLinkDescriptionItemsAsync()),
                new FindParameterPropertyService(new Owen.DeviceContainersVer2.FindPropertySectionService()), new TypeConverterProvider(),
                new ProgramRelayFBD.ApplicationLayer.ProjectSerialization.OpenProjectCommand(ProgramRelayFBD.ApplicationLayer.ProjectSerialization.StorageFormat.Json, "cycle.owle", messages, null!, null!));
            // Builds a change event with one change: parameter 4096 of the Settings container set
            // to the given value.
            ProgramRelayFBD.DomainLayer.ContainersVer2.Events.ContainerChangedEvent CycleTime(string value) => new(new[]
            {
                new ProgramRelayFBD.DomainLayer.ContainersVer2.Events.ContainerParameterChangedEvent(new ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects.ContainerChanges("Settings",
                    new[] { new Owen.DeviceContainersVer2.ValueObjects.DescriptionNodeValue(4096, "DEFAULT", value) }))
            }, description);

            await handler.Handle(CycleTime("250"));
            // An in-range value is taken without any message.
            Assert.Empty(messages);

            await Assert.ThrowsAsync<AggregateException>(() => handler.Handle(CycleTime("5000")));
            // Exactly one message is written, and it names the cycle time.
            Assert.Contains("Cycle time, ms", Assert.Single(messages));
        }

        [Fact]
        public void ModbusMaster_TakesASlaveDeviceAndAVariableOfIt_IntoTheProjectsVariables()
        {
            // The manager gets a real variable repository; its other dependencies are passed as
            // null!.
            var variables = new VariableInfoManager(null!, new ProgramRelayFBD.DomainLayer.VariableInfoRepository(), null!);
            var (description, variable) = AddMasterVariable(variables, Guid.NewGuid());

            // A variable read with a register function and written with none.
            Assert.Same(variable, Assert.Single(variables.GetVariables().OfType<ProgramRelayFBD.Helper.RemoteNetworkVariableInfo>()));
            // OxO3 is the function the helper passes in, and it is expected back as F03.
            Assert.Equal(Rs485ReadFunction.F03, variable.VariableModel.ReadFunction);

            // The build reads it through an input of the master's container, an integer of its one register.
            var program = new ContainersGeneratorVer2(description, new GeneratorFacade(description)).CreateProgram();
            // Exactly one additional input is generated for the variable.
            Assert.Single(new GenerateAdditionalInputOfRemoteVariable(new LogicAdditionalVariableRepository(), new CompilingVariableInfoRepository())
                .Generate(variable, new DataCompiler(program)));
            // The helper creates the variable as a Dword, yet the test expects its real variable
            // in the program to be a SignedInteger.
            Assert.Equal(VariableType.SignedInteger, ProgramRelayFBD.DomainLayer.ContainersVer2.Model.AdditionalInputVariable.FromRemoteVariable(variable).GetRealVariable(program).Template.ValueType);
        }

        [Fact]
        public void ModbusMasterVariable_OfEachTypeTheMasterPageOffers_GoesOnTheScheme_Reopens_AndIsRequestedByItsRegisters()
        {
            var description = _controller.GetDeviceDescription();
            var project = ProjectFactory.Create(description, new NoNetworkDevices(), null, null, null, null);
            var column = (System.Windows.Forms.DataGridViewComboBoxColumn)new VariablesRemoteDevicePresenter(0, new List<IRs485DeviceInfo>(), project,
                null!, new ProgramRelayFBD.ApplicationLayer.ProjectSession.VariablesPageConfig(), new SaveFileOnDiskService()).GetTypeVariableColumn();
            // The types come from the type column's data source, in its order; the loop below
            // takes the first three.
            var offered = ((IEnumerable<ComboBoxItem>)column.DataSource).Select(item => (VariableType)item.Value).ToList();

            var records = new List<string>();
            // Four cases: the first offered type with one register, the second with one and then
            // with two, the third with two.
            foreach (var (type, registers) in new[] { (offered[0], 1), (offered[1], 1), (offered[1], 2), (offered[2], 2) })
            {
                // Chosen in the type column, whose change the master's add-on is told of.
                var (_, variable) = AddMasterVariable(project.ManagerInfoVariables, project.UniqueId);
                variable.TypeVariable = type;
                ((RemoteVariableModel)variable.VariableModel).RegisterCount = registers;
                // The result is discarded; the call is there for its check, and an exception would
                // fail the test.
                VariableTranslator.To(type);

                // Dropped on the scheme, and read back from the saved project.
                var element = (ElementNetReading)VariableElementFactory.Instance.CreateElementByVariableInfo(variable, false);
                project.ActiveLayer.AddChild(element);
                ((IVariableDescriptorContainer)element).SetVariableDescriptor(null, variable);
                // The variable is rebuilt from its snapshot as the saved project would rebuild it;
                // an exception would fail the test.
                _ = new ProgramRelayFBD.Helper.RemoteNetworkVariableInfo(variable.CreateSnapshot());

                // Written: the master's container takes a node for it, and the request for the node is packed.
                var program = new ContainersGeneratorVer2(description, new GeneratorFacade(description)).CreateProgram();
                var nodes = new MasterContainerNodeRepository(program);
                new AddMasterContainerNodeService(program, nodes).AddByRemoteVariable(variable);
                var node = nodes.GetByRemoteVariable(variable);
                // The master's container describes the node by its type too.
                ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects.ParameterType.FromVariableType(node.VariableType);
                var request = new MasterRequest(node.VariableAddress, node.VariableType, 3, 0, 0, Period.FromValue(1000));
                // A single slave at address 1 on one RS-485 interface, with the node's request.
                // Only the last string the packer returns is kept.
                records.Add(MasterModbusPacker.PackMasterMode(new DeviceMasterMode(new[] { new SlaveDevice(1, "RS-485",
                    ProgramRelayFBD.DomainLayer.ContainersVer2.Master.InterfaceType.RS485, null, 0, ProgramRelayFBD.DomainLayer.ContainersVer2.Master.ModbusProtocol.Rtu,
                    1000, new[] { request }, 3, 0) }, new[] { new DeviceInterface("RS-485", 8) }, 1)).Last());
            }

            // A bit, one register, then two registers for the long integer and the float.
            Assert.Equal(new[] { "01P_", "01P_", "02P_", "02P_" }, records.Select(record => record.Substring(record.Length - 4)));
        }

        [Fact]
        public async Task AProgramThatReadsAndWritesModbusMasterVariables_IsWrittenToTheController()
        {
            _controller.Deploy();
            var description = _controller.GetDeviceDescription();
            var family = (ContainersVer2System)description.DeviceFamily;
            var settings = new ProgramRelayFBD.InfrastructureLayer.Adapters.ProjectSettingsModelRepository();
            var project = ProjectFactory.Create(description, new NoNetworkDevices(), null, null, null, settings);
            // The scheme's view, whose window takes the test's thread for Windows Forms: the test's own awaits stay as they were.
            var context = SynchronizationContext.Current;
            using var view = new DrawingView(null, null, project, null, null);
            SynchronizationContext.SetSynchronizationContext(context);
            // An integer the master reads from its slave on a net reading element, and a float and an integer it writes on net writing elements
            // (each on a slave of its own at address 1, so the written integer takes register 2: a written variable's node is named by both).
            foreach (var (type, written) in new[] { (VariableType.Dword, false), (VariableType.Float, true), (VariableType.Dword, true) })
            {
                // The project's settings repository is passed in, so the compiler and the builders
                // below see the slaves and variables added here.
                var (_, variable) = AddMasterVariable(project.ManagerInfoVariables, project.UniqueId, settings);
                variable.TypeVariable = type;
                if (written)
                    ((RemoteVariableModel)variable.VariableModel).WriteFunction = Rs485WriteFunction.F16;
                if (written && type == VariableType.Dword)
                    ((RemoteVariableModel)variable.VariableModel).Register = 2;
                // The written flag picks a net writing element rather than a reading one.
                var element = VariableElementFactory.Instance.CreateElementByVariableInfo(variable, written);
                project.ActiveLayer.AddChild(element);
                ((IVariableDescriptorContainer)element).SetVariableDescriptor(null, variable);
            }

            // Device > Write program: the project's compiler, and the environment that builds and writes a controller's program.
            var answers = new Dictionary<string, object>();
            // The form and the presenter refer to each other, so the form is made first and its
            // "Presenter" entry added afterwards to the same dictionary.
            var form = WindowStandIn.Create<IFormView>(answers);
            answers["Presenter"] = WindowStandIn.MainPresenter(form, ("_currentDeviceDescription", (object)description));
            var files = new DescriptionItemFileRepository();
            var templates = new ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters.ContainerTemplateRepository(files);
            var mappings = new MappingParameterRepository(settings);
            var additional = new LogicAdditionalVariableRepository();
            var compiler = new ContainersCompilerVer2Factory(form, new ContainersGeneratorVer2Factory(new GeneratorFacade(description), additional, settings, null!),
                new LinkerDescriptionItemRepository(files, family), additional, mappings, new ProgramRelayFBD.InfrastructureLayer.Adapters.ST.FunctionRepository(),
                settings, templates, new ProgramRelayFBD.InfrastructureLayer.Adapters.DrawingDocumentRepository(_targets, settings)).CreateCompiler(view, description);

            using var line = PseudoTerminalPair.Create();
            using var relay = RelayProcess.Start(Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, "ctl.tag"), "--serial", line.RelayEnd);
            using var device = new Device { PortName = line.ProgramEnd };
            Assert.True(await device.OpenAndTestConnectionAsync(CancellationToken.None));
            var writeFiles = new WriteFileByModbusService(description);
            // The same record repository goes to the write service and to the building
            // environment.
            var records = new AdditionalFileRecordRepository();
            var write = new WriteCurrentProgramService(device, family, new CheckDevicePasswordService(new DevicesPasswordRepository(), null!, writeFiles), writeFiles,
                records, new RunProgramBuilderFile(new ReadFromFileService()));
            var messages = new WrittenMessages();
            uint crc = 0;
            // As in the program, the write runs on the thread of its windows.
            SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
            using (var posts = new PostsToThisThread())
            using (DomainEvents.RegisterHandler<ProgramCrcCalculatedEvent>(ev => crc = ev.Crc))
            {
                var writing = new ExternalBuildingEnvironmentFactory(form, mappings, settings, files, templates, new RunProgramBuilderFile(new ReadFromFileService()))
                    .Create(write, records).WriteUserProgram(compiler, null!, new ProgrammingView(), description, Array.Empty<IConfigurationParameters>(), messages);
                while (!writing.IsCompleted)
                    System.Windows.Forms.Application.DoEvents();
                // On failure, the assertion message lists every message collected during the
                // write.
                Assert.True(writing.Result, string.Join(Environment.NewLine, messages));
            }
            SynchronizationContext.SetSynchronizationContext(context);

            // The controller restarted with the program whose CRC the program computed.
            Assert.True(await device.OpenAndTestConnectionAsync(CancellationToken.None));
            var parameters = new ModbusParametersCommunicationService(device.ConnectionService.CreateModbusConnection(device),
                device.ConnectionService.CreateModbusMaster(device, -1));
            Assert.NotEqual(0u, crc);
            Assert.Equal(crc, await parameters.ReadParameter(0xE000, 4, typeof(uint)));
        }

        /// <summary>Settings > Modbus master: a slave device on the RS-485 line and a variable of it, as the master's add-on adds them to the project's variables.</summary>
        private (DeviceDescription Description, ProgramRelayFBD.Helper.RemoteNetworkVariableInfo Variable) AddMasterVariable(VariableInfoManager variables, Guid project,
            ProgramRelayFBD.InfrastructureLayer.Adapters.ProjectSettingsModelRepository? settings = null)
        {
            var description = _controller.GetDeviceDescription();
            // A fresh repository unless the caller passes its own, as the write test does so the
            // compiler shares it.
            settings ??= new ProgramRelayFBD.InfrastructureLayer.Adapters.ProjectSettingsModelRepository();
            var events = new CommandProcessor.EventAggregator(null!, null!);
            // The synchronize service is what puts the added variable into the given manager under
            // the project's id.
            var master = new RemoteSlaveDevicesComponent(new RemoteVariableModelRepository(settings), new RemoteSlaveDeviceModelRepository(settings),
                new SynchronizeWithVariableManagerService(variables, project, events),
                new Owen.ExternalInterfaces.NetworkVariableFunctionManager(description.MasterModbus.ReadFunctions, description.MasterModbus.WriteFunctions),
                new GetFirstAvailableModbusAddressService(new GetFreeModbusAddressService()), events);
            var slave = Guid.NewGuid();

            // The slave uses RTU on the RS-485 interface named "RS-485".
            master.AddNewSlaveDevice(new SlaveDeviceData(slave, "Slave 1", ProgramRelayFBD.DomainLayer.ContainersVer2.Master.InterfaceType.RS485, "RS-485", 1, string.Empty, 3,
                ProgramRelayFBD.DomainLayer.ContainersVer2.Master.ModbusProtocol.Rtu, System.Net.IPAddress.Loopback, 502, false, false, 1000, Array.Empty<Guid>()));
            // Added as a Dword named "speed", read with OxO3, on the slave just made.
            master.AddNewVariable(new RemoteVariableData(Guid.NewGuid(), "speed", VariableType.Dword, 0, 0, string.Empty,
                RemoteVariableData.ModbusFunction.OxO3, 1000, Guid.Empty, false, 1), slave);

            // Last, because the manager may already hold variables added earlier in the same test.
            var variable = variables.GetVariables().OfType<ProgramRelayFBD.Helper.RemoteNetworkVariableInfo>().Last();
            // Checks the variable belongs to the slave just added, not to an earlier one.
            Assert.Equal(slave, variable.VariableModel.DeviceModelInfo.UniqueId);
            return (description, variable);
        }

        /// <summary>The messages written while a project opens.</summary>
        private sealed class WrittenMessages : List<string>, ProgramRelayFBD.ApplicationLayer.IMessageAdapter
        {
            public bool IsPrompt => false;

            public void WriteMessage(string message) => Add(message);

            /// <summary>
            /// Keeps the given message, or else the exception's own message.
            /// </summary>
            public void WriteMessage(Exception exception, string? message = null) => Add(message ?? exception.Message);

            public void WriteInformationMessage(string message) => Add(message);
        }

        /// <summary>The dialog that Device > Write program shows while it writes: its work starts as it is shown.</summary>
        private sealed class ProgrammingView : IProgrammingView
        {
            private EventHandler? _load;

            public System.Windows.Forms.Form Window => null!;

            public CancellationToken CancellationToken => CancellationToken.None;

            /// <summary>
            /// Handlers are combined, and all of them run when the dialog is shown.
            /// </summary>
            public void SubscribeToLoadEvent(EventHandler loadEventHandler) => _load += loadEventHandler;

            public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner)
            {
                // Runs the load handlers synchronously and returns at once, without showing a
                // window.
                _load?.Invoke(this, EventArgs.Empty);
                return System.Windows.Forms.DialogResult.None;
            }

            public void Close(System.Windows.Forms.DialogResult result) { }

            public void SetMaximumProgress(int value) { }

            public void SetProgressValue(int value, string? message = null) { }

            public void StartMarqueeProgress() { }

            public void Dispose() { }
        }

        /// <summary>The hosts' messages: none is expected.</summary>
        private sealed class NoMessages : IShowingMessage
        {
            /// <summary>
            /// Every message throws, so a host that shows anything fails the test with the
            /// message's text.
            /// </summary>
            public System.Windows.Forms.DialogResult ShowMessage(string text, System.Windows.Forms.MessageBoxButtons buttons, System.Drawing.Image image,
                System.Windows.Forms.IWin32Window? owner = null, AQteck.MessageBox.IHyperLinkProcessor? hyperLinkProcessor = null) =>
                throw new InvalidOperationException(text);

            public void ShowNotification(string title, string message, System.Drawing.Image image) => throw new InvalidOperationException(message);

            public void ShowErrorMessageWithDetails(Exception exception, System.Windows.Forms.IWin32Window? owner = null) => throw exception;
        }
    }
}
