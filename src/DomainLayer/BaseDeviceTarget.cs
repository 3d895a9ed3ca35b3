namespace ProgramRelayFBD.DomainLayer
{
    using Owen.ProgrammableRelay;
    using System.Drawing;

    /// <summary>
    /// A device that a project can target: its description, group and image. Targets that carry
    /// files of their own override Deploy and CleanupDeployment; the others have nothing to deploy.
    /// </summary>
    public abstract class BaseDeviceTarget : IDeviceTarget
    {
        private readonly DeviceDescription _deviceDescription;

        protected BaseDeviceTarget(DeviceDescription deviceDescription)
        {
            _deviceDescription = deviceDescription;
        }

        public string GroupName => _deviceDescription.GroupName;

        public Image Image { get; protected set; }

        public string GetDevParameterValue() => _deviceDescription.Dev;

        public DeviceDescription GetDeviceDescription() => _deviceDescription;

        public virtual void Deploy()
        {
        }

        public virtual void CleanupDeployment()
        {
        }
    }
}
