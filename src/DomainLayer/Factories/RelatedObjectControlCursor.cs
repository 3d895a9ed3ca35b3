using Nevron.GraphicsCore;

namespace ProgramRelayFBD.DomainLayer.Factories
{
    /// <summary>
    /// Стили взаимодействия элементов схемы, связанных с объектами проекта (например, с переменной из таблицы).
    /// </summary>
    internal static class RelatedObjectControlCursor
    {
        /// <summary>
        /// Элемент, имя которого задаёт связанный объект и не правится на схеме: над ним обычная стрелка.
        /// Каждый раз новый стиль, так как элемент меняет свой стиль сам.
        /// </summary>
        internal static NInteractivityStyle ReadOnly => new NInteractivityStyle(string.Empty, CursorType.Arrow);
    }
}
