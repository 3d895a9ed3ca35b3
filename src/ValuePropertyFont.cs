/*
 * Holds a FontValue and controls its own serialization. GetObjectData writes the font name, size
 * and style as separate entries, and the private constructor reads them back. If those entries are
 * missing, the constructor instead reads a Font stored under the base class's value field name and
 * converts it with FontValue.FromFont.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using ProgramRelayFBD.DomainLayer.ValueObjects;

namespace ProgramRelayFBD
{
    [Serializable]
    public class ValuePropertyFont : ValueProperty, ISerializable
    {
        public ValuePropertyFont() { }

        public ValuePropertyFont(FontValue value)
            : base(value)
        { }

        #region Сериализация
        private ValuePropertyFont(SerializationInfo info, StreamingContext sc)
        {
            try
            {
                var fontName = info.GetString("fontName");
                var fontSize = info.GetSingle("fontSize");
                var fontStyle = (FontStyle)info.GetValue("fontStyle", typeof(FontStyle));
                value = new FontValue(fontName, fontSize, fontStyle);
            }
            catch (SerializationException)
            {
                // Reading a missing entry throws SerializationException, which leads here. The
                // bounds are neither written nor read, so they stay null after deserialization.
                value = FontValue.FromFont((Font)info.GetValue("ValueProperty+value", typeof(Font)));
            }
        }

        public override string ToString()
        {
            var font = (FontValue) this.Value;
            return font.Name + ", " + font.Size;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            var font = (FontValue)this.value;
            info.AddValue("fontName", font.Name);
            info.AddValue("fontSize", font.Size);
            info.AddValue("fontStyle", font.Style);
        }
        #endregion Сериализация
    }
}
