// Stand-in for the maker's framework: the inputs and outputs of devices with containers (Owen.ProgrammableRelay.ContainersVer2.InputOutputDescriptions).
namespace Owen.ProgrammableRelay.ContainersVer2.InputOutputDescriptions
{
    /// <summary>An input or output whose settings are a container of parameters, named by <see cref="InOutDescription.ContainerName"/>.</summary>
    [Serializable]
    public class InputOutputDescription : InOutDescription
    {
        /// <summary>Id of the parameter that chooses the pin's mode, if it has one.</summary>
        public int? ModeParamId { get; set; }

        /// <summary>Ids of the parameters shown among the quick settings, split by semicolons or commas.</summary>
        public string QuickSettingParameterIDs { get; set; }

        public ParameterMap ParameterMap { get; set; } = new();
    }

    /// <summary>The variable type the pin takes in each value of its mode parameter.</summary>
    [Serializable]
    public class ParameterMap
    {
        public List<ParameterMapEntry> Entries { get; set; } = new();

        public VariableType? GetTypeByModeValue(string modeValue) =>
            Entries.FirstOrDefault(item => string.Equals(item.ModeValue, modeValue?.Trim(), StringComparison.Ordinal))?.VariableType;
    }

    [Serializable]
    public class ParameterMapEntry
    {
        public string ModeValue { get; set; }

        public VariableType VariableType { get; set; }
    }
}
