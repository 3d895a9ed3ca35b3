/*
 * Converts project-setting store models to domain model objects and back, choosing the conversion
 * by matching the runtime type. Any type not listed in a switch throws NotSupportedException; the
 * two-way switches use the type's full name as the message. RS-485 interface and device records
 * carry a version: 1 maps to the Old model classes and 2 to the current ones. Other versions also
 * throw. The device argument is used only for the date/time presenter factory. The function
 * manager delegate is invoked only when a remote device record is converted.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Entities;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ExtensionModules;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Master;
using ProgramRelayFBD.Models;
using Owen.ExternalInterfaces;
using System;
using AQteck.InterfaceRs485.Models;
using AQteck.DeviceModules.Models;
using AQteck.InterfaceRs485;
using AQteck.SymbolScreen.Factories;
using AQteck.SymbolScreen.Models;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

public sealed class ProjectSettingTranslator
{
   /// <summary>
   /// Arms match on type in the order written, and the first match wins. An
   /// Rs485InterfaceStoreModel is passed on to the private version switch below.
   /// </summary>
   internal static IModelInfo From(BaseProjectSettingStoreModel storeModel,
      Device device, Func<NetworkVariableFunctionManager> getFunctionManager) => storeModel switch
   {
      MainDeviceStoreModel main => new DeviceModel(main.CreateDeviceSnapshot()),
      DateTimeStoreModel dateTime => new DateTimeModel(dateTime.CreateDateTimeSnapshot(), new DeviceDateTimePresenterFactory(device)),
      MappingParametersStoreModel setting => setting.CreateMappingParameterModel(),
      Rs485InterfaceStoreModel rsInterface => From(rsInterface),
      RemoteDeviceStoreModel remote => new RemoteSlaveDeviceModel(remote.CreateDeviceSnapshot(), getFunctionManager.Invoke()),
      SymbolScreenStoreModel symbol => new SymbolScreenModel(symbol.CreateSymbolScreenSnapshot(), new PresenterFactory()),
      AlgorithmPropertiesStoreModel algorithms => new AlgorithmPropertiesModel(algorithms.CreateAlgorithmPropertiesSnapshot()),
      DeviceModuleStoreModel extension => DeviceModuleModel.FromSnapshot(extension.CreateDeviceModuleModelSnapshot()),
      DeviceExtensionStoreModel extension => new DeviceExtensionModel(extension.CreateDeviceExtensionModelSnapshot()),
      InputFilterStoreModel filter => new InputFilterModel { ValueTime = filter.ValueTime },
      _ => throw new NotSupportedException(storeModel.GetType().FullName),
   };

   /// <summary>
   /// Stored ints for data type and read/write functions are converted with Enum.ToObject, which
   /// does not reject undefined values. The remaining arguments must stay in the snapshot
   /// constructor's parameter order.
   /// </summary>
   internal static Rs485VariableModel From(Rs485VariableStoreModel m) =>
       Rs485VariableModel.FromSnapshot(new Rs485VariableSnapshot(m.UniqueId, m.Name,
          (Owen.ProgrammableRelay.VariableType)Enum.ToObject(typeof(Owen.ProgrammableRelay.VariableType), m.DataType), m.Register,
          m.RegisterCount, m.BitNumber,
          (Owen.ProgrammableRelay.Rs485ReadFunction)Enum.ToObject(typeof(Owen.ProgrammableRelay.Rs485ReadFunction), m.ReadFunction),
          (Owen.ProgrammableRelay.Rs485WriteFunction)Enum.ToObject(typeof(Owen.ProgrammableRelay.Rs485WriteFunction), m.WriteFunction),
          m.StartReadingVariable, m.StartWritingVariable, m.RwStatusVariable, m.Comment, m.OwnerDeviceId, m.WritedVariableToChanged));

   /// <summary>
   /// The reverse of the first From, matched on the domain model type. Most arms go through the
   /// model's snapshot.
   /// </summary>
   internal static BaseProjectSettingStoreModel To(IModelInfo modelInfo) => modelInfo switch
   {
      DeviceModel main => MainDeviceStoreModel.From(main.CreateSnapshot()),
      DateTimeModel dateTime => DateTimeStoreModel.From(dateTime.CreateSnapshot()),
      DomainLayer.ContainersVer2.Model.MappingParameterStoreModel setting => MappingParametersStoreModel.From(setting),
      InterfaceRs485Model rsInterface => Rs485InterfaceStoreModel.From(rsInterface.CreateSnapshot()),
      OldInterfaceRs485Model rsInterface => Rs485InterfaceStoreModel.From(rsInterface.CreateSnapshot()),
      RemoteSlaveDeviceModel remote => RemoteDeviceStoreModel.From(remote.CreateSnapshot()),
      SymbolScreenModel symbol => SymbolScreenStoreModel.From(symbol.CreateSnapshot()),
      AlgorithmPropertiesModel algorithms => AlgorithmPropertiesStoreModel.From(algorithms.CreateSnapshot()),
      DeviceModuleModel extension => DeviceModuleStoreModel.From(extension.CreateSnapshot()),
      DeviceExtensionModel extension => DeviceExtensionStoreModel.From(extension.CreateSnapshot()),
      InputFilterModel filter => InputFilterStoreModel.From(filter),
      _ => throw new NotSupportedException(modelInfo.GetType().FullName),
   };

   /// <summary>
   /// Version 1 gives OldRs485DeviceModel and 2 gives Rs485DeviceModel. Any other value throws
   /// without a message.
   /// </summary>
   internal static IModelInfo From(Rs485DeviceStoreModel m) => m.Version switch
   {
      1 => new OldRs485DeviceModel(m.CreateDeviceSnapshot(), new Rs485DevicePresenterFactory()),
      2 => new Rs485DeviceModel(m.CreateDeviceSnapshot(), new Rs485DevicePresenterFactory()),
      _ => throw new NotSupportedException(),
   };

   /// <summary>
   /// Same version rule as for devices. Version 1 gives OldInterfaceRs485Model and 2 gives
   /// InterfaceRs485Model. Any other value throws.
   /// </summary>
   private static IModelInfo From(Rs485InterfaceStoreModel m) => m.Version switch
   {
      1 => new OldInterfaceRs485Model(m.CreateInterfaceSnapshot(), new InterfaceRs485PresenterFactory()),
      2 => new InterfaceRs485Model(m.CreateInterfaceSnapshot(), new InterfaceRs485PresenterFactory()),
      _ => throw new NotSupportedException(),
   };

}
