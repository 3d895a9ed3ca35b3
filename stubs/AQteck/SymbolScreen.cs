// Stand-in for the symbol screen library's settings model and its view (AQteck.SymbolScreen).
using System.ComponentModel;
using AQteck.SymbolScreen.Enums;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;

namespace AQteck.SymbolScreen.Enums
{
    public enum BackLight
    {
        Off,
        On
    }
}

namespace AQteck.SymbolScreen.Models
{
    /// <summary>
    /// The saved settings of the device's symbol screen.
    /// </summary>
    public sealed class SymbolScreenSnapshot
    {
        public SymbolScreenSnapshot(BackLight backLight, int brightness, int contrast)
        {
            BackLight = backLight;
            Brightness = brightness;
            Contrast = contrast;
        }

        public BackLight BackLight { get; }

        public int Brightness { get; }

        public int Contrast { get; }
    }

    /// <summary>The settings of the device's symbol screen: its back light, brightness and contrast.</summary>
    public sealed class SymbolScreenModel : IModelInfo
    {
        private readonly INodeContainerFactory _presenterFactory;

        public SymbolScreenModel(SymbolScreenSnapshot snapshot, INodeContainerFactory presenterFactory)
        {
            _presenterFactory = presenterFactory;
            BackLight = snapshot.BackLight;
            Brightness = snapshot.Brightness;
            Contrast = snapshot.Contrast;
        }

        public BackLight BackLight { get; set; }

        public int Brightness { get; set; }

        public int Contrast { get; set; }

        [Browsable(false)]
        public bool IsModified { get; set; }

        [Browsable(false)]
        public IModelInfo ParentModelInfo => null;

        public SymbolScreenSnapshot CreateSnapshot() => new(BackLight, Brightness, Contrast);

        public IList<IModelInfo> GetModelChildren() => new List<IModelInfo>();

        public INodeContainer CreateNodeContainer(IModuleHost host) =>
            (_presenterFactory ?? throw new InvalidOperationException()).CreateNodeContainer(this, host);

        /// <summary>The screen's settings are written with the device's containers, not as parameters of their own.</summary>
        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory) => Enumerable.Empty<IParameter>();
    }
}

namespace AQteck.SymbolScreen.Factories
{
    /// <summary>Makes the settings view of the symbol screen.</summary>
    [Serializable]
    public sealed class PresenterFactory : INodeContainerFactory
    {
        public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host) =>
            new ModelNodeContainer(model, host, () => "Symbol screen");
    }
}
