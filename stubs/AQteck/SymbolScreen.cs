// Stand-in for the symbol screen library's settings model (AQteck.SymbolScreen).
using AQteck.SymbolScreen.Enums;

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
}
