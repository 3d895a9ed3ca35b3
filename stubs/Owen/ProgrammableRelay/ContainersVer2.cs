// Stand-in for the maker's framework: device families with containers, and what their descriptions hold (Owen.ProgrammableRelay.ContainersVer2).
using Owen.ProgrammableRelay.Containers;
using DescriptionItemNames = Owen.DeviceContainersVer2.DescriptionItem;

namespace Owen.ProgrammableRelay.ContainersVer2
{
    /// <summary>A family of devices whose settings live in containers of parameters.</summary>
    [Serializable]
    public class ContainersVer2System : DeviceFamily
    {
        public string UtilsPacketVersion { get; set; }

        public string ProgramBuilderFileName { get; set; }

        public string VisualizationContainerName { get; set; }

        /// <summary>The family's file of links between containers, from the folder of device packages.</summary>
        public string LinkFileName { get; set; }

        /// <summary>The name of the module that shows the family's containers of parameters.</summary>
        public string ContainerParametersModuleName { get; set; }

        /// <summary>Id of the parameter (M0x0d) that holds the slot number of an extension module.</summary>
        public string SlotParameterId { get; set; }

        public uint ProgramCrcParameterId { get; set; }

        public int UserProgramMaxSize { get; set; }

        public RamCalculatingInfo Ram { get; set; }

        public List<InterfaceDescription> DeviceInterfaces { get; set; } = new();

        /// <summary>The parameters of containers that the device's information shows besides its name, version and number; none when null.</summary>
        public DeviceInformationOptionalParameters DeviceInformationOptionalParameters { get; set; }
    }

    /// <summary>The containers whose parameters the device's information shows.</summary>
    [Serializable]
    public class DeviceInformationOptionalParameters
    {
        public List<DeviceInformationOptionalContainer> Containers { get; set; } = new();
    }

    /// <summary>A container, by its id in the family, and those of its parameters the device's information shows.</summary>
    [Serializable]
    public class DeviceInformationOptionalContainer
    {
        public uint Id { get; set; }

        public List<DeviceInformationParameter> DeviceInformationParameters { get; set; } = new();
    }

    /// <summary>A parameter of a container by its id (M0x0d).</summary>
    [Serializable]
    public class DeviceInformationParameter
    {
        public int Uid { get; set; }
    }

    /// <summary>Searches over the families of devices.</summary>
    public static class ContainersVer2SystemExtensions
    {
        /// <summary>The family that has the named container, and the container's description.</summary>
        public static (ContainersVer2System system, ContainerDescription container) FindContainerDescriptionByName(this IEnumerable<ContainersVer2System> systems, string containerName)
        {
            foreach (var system in systems)
            {
                var container = system.GetContainerDescriptionByName(DescriptionItemNames.GetTemplateContainerName(containerName));
                if (container != null) return (system, container);
            }

            throw new KeyNotFoundException(containerName);
        }
    }

    /// <summary>Sizes the system's RAM is counted from.</summary>
    [Serializable]
    public class RamCalculatingInfo
    {
        public int InputSize { get; set; }

        public int OutputSize { get; set; }

        public int CacheDescriptorSize { get; set; }

        public int ModbusRegisterSize { get; set; }

        public int ArchiveRecordSize { get; set; }

        public int AllocateDynamicMemoryAlignment { get; set; } = 4;
    }

    /// <summary>A network interface of a device: its name, the numbers of its inputs and outputs, -1 for none.</summary>
    [Serializable]
    public class InterfaceDescription
    {
        public string Name { get; set; }

        public int InputNumber { get; set; } = -1;

        public int OutputNumber { get; set; } = -1;

        /// <summary>The parameter that sets the interface's mode: master or slave.</summary>
        public ParameterDescription InterfaceModeParameter { get; set; } = new();

        /// <summary>The parameter that sets the pause between the master's requests.</summary>
        public ParameterDescription IntervalBetweenRequests { get; set; } = new();
    }

    /// <summary>A parameter of a container named by the container and the parameter's id; empty when the description names none.</summary>
    [Serializable]
    public class ParameterDescription
    {
        public string ContainerName { get; set; }

        public uint ParameterUId { get; set; }

        public bool IsEmpty() => string.IsNullOrEmpty(ContainerName);
    }

    /// <summary>Where a parameter stands: its container and its id there.</summary>
    public class ParameterLocation : IEquatable<ParameterLocation>
    {
        public ParameterLocation(string containerName, int parameterId)
        {
            ContainerName = containerName;
            ParameterId = parameterId;
        }

        public string ContainerName { get; }

        public int ParameterId { get; }

        public bool Equals(ParameterLocation other) =>
            other != null && ContainerName == other.ContainerName && ParameterId == other.ParameterId;

        public override bool Equals(object obj) => Equals(obj as ParameterLocation);

        public override int GetHashCode() => (ContainerName ?? string.Empty).GetHashCode() ^ ParameterId;

        public override string ToString() => $"{ContainerName}:{ParameterId}";
    }
}

namespace Owen.ProgrammableRelay.Containers
{
    /// <summary>Ids of the containers whose job the program knows, as the family's container descriptions give them.</summary>
    public enum ContainerDescriptionIdEnum
    {
        /// <summary>The container that holds the names and hashes of the files written with the program.</summary>
        SetupConsistenceData = 100
    }

    /// <summary>A container of parameters a device family has.</summary>
    [Serializable]
    public class ContainerDescription
    {
        public string Name { get; set; }

        public uint Id { get; set; }

        public bool Hidden { get; set; }

        public string DetailDescriptorFileName { get; set; }

        public int InitialSystemRamValue { get; set; }

        public int InitialSystemRetainValue { get; set; }

        public override string ToString() => Name;
    }
}

namespace Owen.ProgrammableRelay.Series200
{
    /// <summary>A family of devices with extension modules on a bus.</summary>
    [Serializable]
    public class Series200System : DeviceFamily
    {
        public List<DeviceModuleDescription> DeviceModules { get; set; } = new();

        public List<Rs485InterfaceDescription> DeviceInterfaces { get; set; } = new();
    }

    /// <summary>An extension module the family supports, by the DEV of its hardware.</summary>
    [Serializable]
    public class DeviceModuleDescription
    {
        public string HardwareDev { get; set; }

        public string Name { get; set; }

        /// <summary>Library, relative to the program's folder, that holds the module's factory.</summary>
        public string Library { get; set; }

        /// <summary>Full name of the factory type in that library.</summary>
        public string ModuleFactory { get; set; }

        /// <summary>Full name of the type in that library that makes the module's parameters; empty when it has none.</summary>
        public string ParametersFactory { get; set; }
    }
}
