using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Orders the nodes of extension modules by the slot of their module, so the tree lists the
    /// modules in slot order; other nodes are compared as the base does.
    /// </summary>
    public sealed class DeviceExtensionTreeNodeComparer : NLightUIItemComparer
    {
        private readonly IDictionary<INodeContainer, IDeviceModuleModelInfo> _deviceExtensionModels;

        public DeviceExtensionTreeNodeComparer(IDictionary<INodeContainer, IDeviceModuleModelInfo> deviceExtensionModels)
        {
            _deviceExtensionModels = deviceExtensionModels;
        }

        public override int Compare(object o1, object o2)
        {
            if (o1 is TreeNodeEx node1 && o2 is TreeNodeEx node2 &&
                _deviceExtensionModels.TryGetValue(node1.ParamsContainer, out var model1) &&
                _deviceExtensionModels.TryGetValue(node2.ParamsContainer, out var model2))
            {
                return model1.SlotNumber.CompareTo(model2.SlotNumber);
            }

            return base.Compare(o1, o2);
        }
    }
}
