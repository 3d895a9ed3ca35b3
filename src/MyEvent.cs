using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Событие изменения значения свойства, которое хранится вместе со значением.
    /// Обработчики не сохраняются с ним.
    /// </summary>
    [Serializable]
    public sealed class MyEvent
    {
        [field: NonSerialized]
        public event EventHandler ValueChanged;

        /// <summary>
        /// Вызывает обработчики <see cref="ValueChanged"/>.
        /// </summary>
        public void OnValueChanged(object sender, EventArgs e)
        {
            ValueChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Снимает все обработчики.
        /// </summary>
        public void Release()
        {
            ValueChanged = null;
        }
    }
}
