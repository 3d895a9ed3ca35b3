using System.Drawing;

namespace ProgramRelayFBD.Behaviors
{
    /// <summary>
    /// Текстовый примитив, который сам задаёт формат строки для измерения своего текста при подгонке размера элемента.
    /// </summary>
    public interface IAutoSizeTextPrimitive
    {
        StringFormat GetStringFormat();
    }
}
