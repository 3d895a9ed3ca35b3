/*
 * Writes a project's configuration to a device. Load runs its steps in a fixed order: validate
 * every parameter container, write plc.l as 0, erase retained memory when the device has retain
 * storage, and optionally write the protection key. It then writes every configuration parameter
 * and finally writes plc.l as 1. Each validated container and each written parameter advances the
 * shared progress counter by one and checks for cancellation.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using ProgramRelayFBD.Properties;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.Series200
{
    public sealed class ProjectDeviceLoader : IDeviceLoader
    {
        readonly IProgrammingView _programmingView;
        readonly IProjectSettingsFacade _projectSettingsFacade;
        readonly List<IConfigurationParameters> _parameterContainers;

        /// <summary>
        /// A null view or facade throws ArgumentNullException. The containers are copied to a list
        /// once, so every later enumeration sees the same set.
        /// </summary>
        public ProjectDeviceLoader(IProgrammingView programmingView, IEnumerable<IConfigurationParameters> parameterContainers, IProjectSettingsFacade projectSettingsFacade)
        {
            _programmingView = programmingView ?? throw new ArgumentNullException("programmingView");
            _projectSettingsFacade = projectSettingsFacade ?? throw new ArgumentNullException("projectSettingsFacade");
            _parameterContainers = parameterContainers.ToList();
        }
        /// <summary>
        /// Enumerates every container's parameters to count them; ProgrammingDeviceController uses
        /// this count for its progress maximum.
        /// </summary>
        public int GetConfigurationParametersCount()
        {
            return _parameterContainers.Sum(item => item.GetConfigurationParameters().Count());
        }
        public IEnumerable<IParameter> GetConfigurationParameters()
        {
            return _parameterContainers.SelectMany(item => item.GetConfigurationParameters());
        }
        public void SetProgressMaxValue(int value)
        {
            _programmingView.SetMaximumProgress(value);
        }
        internal void ValidateConfigurationParameters(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
            foreach (var item in _parameterContainers)
            {
                cancellationToken.ThrowIfCancellationRequested();
                _programmingView.SetProgressValue(++valueProgress, Resources.String462);
                item.ValidateParameters(deviceCommunication);
            }
        }

        void StoreConfigurationParameters(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
            // The query casts each IParameter to Parameter, so a parameter of any other type
            // throws InvalidCastException when it is reached. The write message combines the
            // parameter's description, name and error text.
            foreach (var parameter in from Parameter item in _parameterContainers.SelectMany(item => item.GetConfigurationParameters()) select item)
            {
                cancellationToken.ThrowIfCancellationRequested();
                _programmingView.SetProgressValue(++valueProgress, Resources.String463);
                deviceCommunication.WriteParameter(parameter, string.Format(Resources.String258, parameter.Description, parameter.Name, parameter.Error));
            }
        }

        public void WriteConfigurationWithoutProtectionParameter(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
            Load(ref valueProgress, false, deviceCommunication, cancellationToken);
        }

        void Load(ref int valueProgress, bool useProtectionParameter, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
            // Validation runs before anything is written, so an invalid container throws before
            // plc.l is changed.
            ValidateConfigurationParameters(ref valueProgress, deviceCommunication, cancellationToken);
            var plc = new Parameter("plc.l", typeof(byte))
            {
                Value = "0"
            };
            deviceCommunication.WriteParameter(plc, string.Format(Resources.String266, Resources.String316));
            EraseRetain(deviceCommunication);
            // The key is written only when protection is requested and a key file name is
            // configured; an empty or null name skips it.
            if (useProtectionParameter)
            {
                var keyFileName = _projectSettingsFacade.GetProgramKeyFileName();
                if (!string.IsNullOrEmpty(keyFileName))
                {
                    WriteProtectionParameter(_projectSettingsFacade.GetProgramKeyValueFromFile(keyFileName), deviceCommunication);
                }
            }
            StoreConfigurationParameters(ref valueProgress, deviceCommunication, cancellationToken);
            // The same parameter object is reused for the closing write of 1. If any earlier step
            // throws or is cancelled, this write is not reached and plc.l stays 0.
            plc.Value = "1";
            deviceCommunication.WriteParameter(plc, Resources.String267);
        }

        public void WriteConfiguration(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
            // Protection is requested only when the project's device description allows setting a
            // key.
            Load(ref valueProgress, _projectSettingsFacade.GetDeviceDescription().CanSetKey, deviceCommunication, cancellationToken);
        }

        void EraseRetain(IDeviceCommunication deviceCommunication)
        {
            // Returns without writing when no storage is of retain type, including when the device
            // lists no storages at all.
            if (_projectSettingsFacade.GetDeviceDescription().Architecture.StorageDescriptions.All(item => item.StorageType != StorageType.Retain))
                return;
            var retain = new Parameter("ret.e", typeof(void), Resources.String287);
            deviceCommunication.WriteParameter(retain, string.Format(Resources.String258, retain.Description, retain.Name, retain.Error));
        }
        internal void WriteProtectionParameter(uint keyValue, IDeviceCommunication deviceCommunication)
        {
            // The key value is written as an invariant-culture decimal string.
            var edS = new Parameter("EdS", typeof(uint), Resources.KeyParameterDescription) { Value = keyValue.ToString(CultureInfo.InvariantCulture) };
            deviceCommunication.WriteParameter(edS, string.Format(Resources.String258, edS.Description, edS.Name, edS.Error));
        }

        public void WriteStreamToDevice(System.IO.Stream framesStream, IDeviceCommunication deviceCommunication)
        {
            _projectSettingsFacade.StoreToDevice(new ProgrammingPresenter(_programmingView, this, deviceCommunication, framesStream));
        }
    }
}
