using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels;

namespace ProgramRelayFBD.Macroes
{
    /// <summary>
    /// Представляет снимок выхода макроса.
    /// </summary>
    public sealed class MacroOutputSnapshot
    {
        /// <summary>
        /// Получает снимок элемента
        /// </summary>
        public ElementOutputSnapshot ElementOutputSnapshot { get; }

        /// <summary>
        /// Получает имя выхода макроса
        /// </summary>
        public string OutputName { get; }

        /// <summary>
        /// Конструктор, создающий снимок выхода макроса
        /// </summary>
        /// <param name="elementOutputSnapshot">Снимок выхода</param>
        /// <param name="outputName">Имя выхода макроса</param>
        public MacroOutputSnapshot(ElementOutputSnapshot elementOutputSnapshot, string outputName)
        {
            // Holds the base element state together with the full output name, which can be longer
            // than the shortened title on the block.
            ElementOutputSnapshot = elementOutputSnapshot;
            OutputName = outputName;
        }
    }
}
