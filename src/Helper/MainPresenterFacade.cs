/*
 * Gives the generator side access to data held by the form presenter, the drawing document and the
 * project settings repository. GetDeviceModuleInfos walks the extension module models in slot
 * order and resolves a parameter factory for each one. It builds their input and output parameters
 * from element ids on the active layer, then pairs each module with its hardware description and
 * device configuration. Master Modbus data comes from RS-485 interfaces in that mode. The CRC
 * initial value and the visualization allocation size are delegated to the presenter.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using Nevron.Diagram;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Helper;
using Owen.ProgrammableRelay.Interfaces;
using Owen.ProgrammableRelay.LowLevelStructures;
using Owen.ProgrammableRelay.MasterModbusStructures;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProgramRelayFBD.Helper
{
    /// <summary>
    /// Реализация класса фасада к Presenter.
    /// </summary>
    internal sealed class MainPresenterFacade : IUserInterfaceFacade
    {
        private readonly FormPresenter _presenter;
        private readonly DrawingDocument _project;
        private readonly IDeviceModuleParametersResolver _moduleParametersResolver;
        private readonly IGeneratorFacade _generatorFacade;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

        /// <inheritdoc/>
        public IGeneratorFacade GeneratorFacade => _generatorFacade;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainPresenterFacade"/> class.
        /// </summary>
        /// <param name="presenter">Объект презентора.</param>
        /// <param name="project">Экземпляр класса проекта.</param>
        /// <param name="moduleParametersResolver">Экземпляр класса <see cref="IDeviceModuleParametersResolver"/>.</param>
        /// <param name="generatorFacade">Экземпляр класса <see cref="IGeneratorFacade"/>.</param>
        /// <param name="projectSettingsModelRepo">Экземпляр класса <see cref="IProjectSettingsModelRepository"/>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="generatorFacade"/> is <see langword="null"/>.</exception>
        public MainPresenterFacade(FormPresenter presenter, DrawingDocument project, IDeviceModuleParametersResolver moduleParametersResolver, IGeneratorFacade generatorFacade, IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            _presenter = presenter;
            _project = project;
            _moduleParametersResolver = moduleParametersResolver;
            // Only the generator facade is null-checked here; the other dependencies are stored as
            // given.
            _generatorFacade = generatorFacade ?? throw new ArgumentNullException(nameof(generatorFacade));
            _projectSettingsModelRepo = projectSettingsModelRepo;
        }

        /// <inheritdoc/>
        public IEnumerable<IDeviceModuleModelInfo> GetSortedDeviceModuleModels() => _projectSettingsModelRepo.GetDeviceExtensionModels().OrderBy(key => key.SlotNumber).ToList();

        /// <inheritdoc/>
        public IEnumerable<MasterModbusInfo> GetMasterModbusInfos(CompositeGenerator generator) =>
            _projectSettingsModelRepo.GetRs485Interfaces().Where(item => item.Mode == Rs485Mode.MasterModbus).Select(interfaceInfo => new MasterModbusInfo(((IModelInfo)interfaceInfo).GetModelChildren().OfType<IModbusDeviceInfo>(), _project.GetVariablesSource(), _generatorFacade, generator)
            { SlotNumber = interfaceInfo.SlotNumber });

        /// <inheritdoc/>
        public IEnumerable<ExtensionModuleInfo> GetDeviceModuleInfos(DeviceDescription deviceDescription, IEnumerable<DeviceDescription> moduleDescriptions, CompositeGenerator compositeGenerator)
        {
            // Because the method is an iterator, this check runs on the first MoveNext, not when
            // the method is called.
            if (compositeGenerator == null)
            {
                throw new ArgumentNullException(nameof(compositeGenerator));
            }

            // The models are taken as a list once, already sorted by SlotNumber.
            var models = GetSortedDeviceModuleModels().ToList();
            // The device's code page is handed to every DeviceModuleStructure built below.
            var enc = Encoding.GetEncoding(deviceDescription.CodePage);
            var modules = moduleDescriptions.ToList();

            var parameterFactory = _presenter.DeviceParameterFactory;
            // One configuration set is created per enumeration and searched by slot for each
            // module.
            var devices = _presenter.CreateDevicesConfiguration();
            foreach (var moduleModelInfo in models)
            {
                // Inputs and outputs are resolved separately from the model's identifier lists; a
                // null result skips the module without error.
                var moduleParams = _moduleParametersResolver.ResolveModuleParamertersFactory(moduleModelInfo, deviceDescription).CreateModuleParameters(GetParameters(moduleModelInfo.InputIdentificators, _project, parameterFactory), GetParameters(moduleModelInfo.OutputIdentificators, _project, parameterFactory), _generatorFacade);
                if (moduleParams != null)
                {
                    // The description's Dev is matched to HardwareDev ignoring case, and the first
                    // match wins.
                    var moduleDescription = modules.FirstOrDefault(item => string.Equals(item.Dev, moduleModelInfo.HardwareDev, StringComparison.OrdinalIgnoreCase));
                    if (moduleDescription == null)
                    {
                        throw new InvalidOperationException(string.Format(Owen.ExternalInterfaces.Properties.Resources.ModuleDescriptionNotFound, moduleModelInfo.HardwareDev));
                    }
                    // Device configurations are numbered one higher than model slots: model slot 0
                    // matches configuration slot 1. Address keeps the zero-based SlotNumber.
                    var slotIndex = moduleModelInfo.SlotNumber + 1;
                    // A module with no configuration at the shifted slot stops the enumeration
                    // with an exception.
                    var device = devices.GetModuleDeviceConfigurations().FirstOrDefault(item => item.SlotNumber == slotIndex) ?? throw new InvalidOperationException();
                    // VerValue is "V" plus the configuration's DeviceVersion, encoded with a fixed
                    // code page rather than the device's code page in enc.
                    yield return new ExtensionModuleInfo(new DeviceModuleStructure((IDeviceModuleModel)moduleModelInfo, _generatorFacade, enc, compositeGenerator) { Address = moduleModelInfo.SlotNumber, Function = 1u
                    , VerValue = Encoding.GetEncoding(1251).GetBytes("V" + device!.DeviceVersion)
                    }, moduleDescription, moduleParams);
                }
            }
        }

        /// <summary>
        /// Each id is looked up on the active layer and cast to IDynamicElement, so an element of
        /// another type throws InvalidCastException. Parameters are flattened in id order and
        /// evaluated lazily by the consumer.
        /// </summary>
        private static IEnumerable<IParameter> GetParameters(IEnumerable<Guid> identificators, NDrawingDocument drawing, IDeviceParameterFactory parameterFactory)
        {
            var getStructureParameters = new GetDeviceStructureParametersService();
            return identificators.Select(item => drawing.ActiveLayer!.GetChildFromUniqueId(item)).Cast<IDynamicElement>().SelectMany(item => getStructureParameters.Get(item.Properties, parameterFactory));
        }

        /// <inheritdoc/>
        public uint GetCrcInitialiValue()
        {
            var fileName = _presenter.GetProgramKeyFileName();
            // A null or empty key file name yields uint.MaxValue instead of a value read from a
            // file.
            return !string.IsNullOrEmpty(fileName) ? _presenter.GetProgramKeyValueFromFile(fileName) : uint.MaxValue;
        }

        /// <inheritdoc/>
        public int GetVisualizationAllocatedSize(ICollection<byte> visualizationData, ICollection<byte> constantData) => (_presenter.VisualizationModule ?? throw new InvalidOperationException()).GetAllocatedSize(visualizationData, constantData);
    }
}
