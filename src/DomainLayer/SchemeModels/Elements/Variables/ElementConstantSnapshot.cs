namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables
{
    /// <summary>
    /// Saved state of a constant block.
    /// </summary>
    public sealed class ElementConstantSnapshot
    {
        #region constructors

        public ElementConstantSnapshot(
            ElementSnapshot elementSnapshot,
            object value,
            uint version)
        {
            ElementSnapshot = elementSnapshot;
            // The value is boxed as object; its type is taken from the code that created it.
            Value = value;
            Version = version;
        }

        #endregion

        #region properties

        public ElementSnapshot ElementSnapshot { get; }

        /// <summary>
        /// Возвращает или задаёт значение константы.
        /// </summary>
        public object Value { get; }

        /// <summary>
        /// Специальное свойство, предназначенное для автоматического обновления константы в случае пересборки скрипта.
        /// </summary>
        public uint Version { get; }

        #endregion
    }
}
