/*
 * Edits a drawing's RS-485 network settings (interfaces, their devices and the devices' variables)
 * and keeps the document's variable manager in step. Before an interface or device is removed, a
 * check confirms that none of its variables is referenced from outside those devices and
 * variables. Each device's variables are then dropped from the document and unlinked from
 * descriptors, and the device leaves its parent's children. Adding a variable model creates a
 * local or a remote document variable, chosen by the device's Rs485Mode.
 */
using Nevron.Diagram;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    /// <inheritdoc />
    internal sealed class NetworkVariableController : BaseVariablesController, IVariableCollectionController
    {
        private readonly DrawingDocument _drawing;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

        public NetworkVariableController(DrawingDocument drawing, IProjectSettingsModelRepository projectSettingsModelRepo) 
            : base(drawing.ManagerInfoVariables)
        {
            _drawing = drawing;
            _projectSettingsModelRepo = projectSettingsModelRepo;
        }

        /// <summary>
        /// Collects the model and its children that are devices, then all of their variables. The
        /// matching document variables are those whose UniqueId equals one of these VariableIds.
        /// Removal is allowed only when every reference of those document variables targets one of
        /// the collected devices or variables. Example: one device whose variable also has a
        /// reference to some other object returns false.
        /// </summary>
        private bool CanRemoveModelInfo(IModelInfo modelInfo)
        {
            var deviceModels = modelInfo.GetModelChildren().Concat(new[] { modelInfo })
                .OfType<IRs485DeviceInfo>().ToList();
            var rs485VariableInfos = deviceModels.SelectMany(device => device.GetDeviceVariables()).ToArray();
            var idCollection = rs485VariableInfos.Select(varInfo => varInfo.VariableId);

            var remotedRs485Variables = _documentVariables.GetVariables(variable => idCollection.Contains(variable.UniqueId)).ToArray();
            return !remotedRs485Variables.Any(variableInfo => variableInfo.GetReferences()
                .Any(reference => !deviceModels.Any(reference.EqualsTarget) && !rs485VariableInfos.Any(reference.EqualsTarget)));
        }

        public void AddInterfaceInfo(IModelInfo interfaceModel)
        {
            _projectSettingsModelRepo.Add(interfaceModel);
        }

        /// <summary>
        /// Each pass removes the first child through RemoveDevice, which takes it out of its
        /// parent's children, so the count shrinks. The loop relies on GetModelChildren returning
        /// that same live list. A child that isn't an IRs485DeviceInfo makes the cast throw.
        /// </summary>
        public void RemoveInterfaceInfo(IModelInfo interfaceModel)
        {
            if (!CanRemoveModelInfo(interfaceModel))
                throw new InvalidOperationException(Resources.String580);

            var deviceModels = interfaceModel.GetModelChildren();
            while (deviceModels.Count > 0)
            {
                var deviceModel = (IRs485DeviceInfo)deviceModels[0];
                RemoveDevice(deviceModel);
            }
           
            _projectSettingsModelRepo.Remove(interfaceModel);
        }

        public void RemoveDeviceInfo(IRs485DeviceInfo deviceInfo)
        {
            if (!CanRemoveModelInfo(deviceInfo))
                throw new InvalidOperationException(Resources.String579);

            RemoveDevice(deviceInfo);
        }

        /// <summary>
        /// The device must already have ParentModelInfo set, because it is added to that parent's
        /// children. A read-only children list raises InvalidOperationException.
        /// </summary>
        public void AddDeviceInfo(IModelInfo deviceModel)
        {
            var floClass = deviceModel.ParentModelInfo.GetModelChildren();
            if (floClass.IsReadOnly)
                throw new InvalidOperationException(Owen.ExternalInterfaces.Properties.Resources.String4);

            floClass.Add(deviceModel);
        }

        /// <summary>
        /// Iterates a ToArray snapshot of the device's variables, removing each from the document
        /// and from every descriptor that references it. Descriptors lose their references to the
        /// device itself only when the parent's list actually held the device and removed it.
        /// </summary>
        private void RemoveDevice(IRs485DeviceInfo deviceInfo)
        {
            var parentInfo = ((IModelInfo)deviceInfo).ParentModelInfo;
            foreach (var variableModel in deviceInfo.GetDeviceVariables().ToArray())
            {
                // попросим активный документ - выполнить удаление переменной

                _documentVariables.RemoveByUniqueId(variableModel.VariableId);

                foreach (var variableDescriptor in variableModel.GetVariableDescriptors())
                    variableDescriptor.RemoveAllVariableReferences(variableModel);
            }

            if (parentInfo.GetModelChildren().Remove(deviceInfo))
            {
                foreach (var variableDescriptor in deviceInfo.GetVariableDescriptors())
                    variableDescriptor.RemoveAllVariableReferences(deviceInfo);
            }
        }

        /// <summary>
        /// The model is attached to the device before the document variable is created. Slave mode
        /// yields a NetworkVariableInfo; any other mode yields a RemoteNetworkVariableInfo carrying
        /// the device's group name. Setting VariableId to the new UniqueId links model and document
        /// variable, and RemoveVariable and CanRemoveModelInfo rely on that link for lookups.
        /// </summary>
        public IVariableDescriptor AddVariableDescriptorFromModel(IRs485DeviceInfo deviceInfo, 
            IRs485VariableInfo variableModel, IModuleInterfaceHost moduleInterfaceHost)
        {
            deviceInfo.AddVariableModel(variableModel);
            var deviceName = deviceInfo.GetGroupName();
            BaseVariableInfo info;
            if (deviceInfo.Mode == Rs485Mode.Slave)
                info = new NetworkVariableInfo(variableModel, _drawing.UniqueId);
            else 
                info = new RemoteNetworkVariableInfo(variableModel, deviceName, _drawing.UniqueId);

            variableModel.VariableId = info.UniqueId;
            _documentVariables.Add(info);
            return info;
        }

        /// <summary>
        /// Throws InvalidOperationException when the id is unknown. A descriptor that isn't a
        /// BaseVariableInfo makes the cast throw.
        /// </summary>
        public bool CanChangeTypeVariable(Guid variableId, VariableType newType)
        {
            var info = (BaseVariableInfo)_documentVariables.GetVariableDescriptor(variableId);
            if (info == null)
                throw new InvalidOperationException(Resources.String562);

            return CanChangeTypeVariable(info, newType);
        }

        /// <summary>
        /// When the document has no descriptor for the VariableId, document removal gets null and
        /// returns false, and the model is still removed from its device. Numeric-list references
        /// throw before the device is touched.
        /// </summary>
        public void RemoveVariable(IRs485VariableInfo variableModel)
        {
            var variableDescriptor = _documentVariables.GetVariableDescriptor(variableModel.VariableId);
            RemoveVariableFromDocument(variableDescriptor);
            RemoveVariableFromDeviceSettings(variableModel);
        }
    }
}
