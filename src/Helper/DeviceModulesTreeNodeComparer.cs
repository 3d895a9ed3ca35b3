/*
 * Orders module tree nodes by slot number when both nodes' containers expose device module model
 * info. Any other pair falls back to the base comparer. One shared object is exposed through
 * Instance.
 */
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.Helper
{
    internal sealed class DeviceModulesTreeNodeComparer:
        NLightUIItemComparer
    {
        internal static DeviceModulesTreeNodeComparer Instance => _instance;
        
        public override int Compare(object o1, object o2)
        {
            if(o1 is TreeNodeEx tree1 && o2 is TreeNodeEx tree2)
            {
                var item1 = tree1.ParamsContainer.GetModelInfo()
                    as IDeviceModuleModelInfo;
                var item2 = tree2.ParamsContainer.GetModelInfo() 
                    as IDeviceModuleModelInfo;
                // For example, slots 2 and 5 compare as negative, so slot 2 sorts first.
                if (!(item1 is null) && !(item2 is null))
                {
                    return item1.SlotNumber.CompareTo(item2.SlotNumber);
                }                
            }           
            return base.Compare(o1, o2);
        }

        public DeviceModulesTreeNodeComparer() { }
        /// <summary>
        /// Static readonly field, created once and read through Instance.
        /// </summary>
        private static readonly DeviceModulesTreeNodeComparer _instance
            = new DeviceModulesTreeNodeComparer();
    }
}
