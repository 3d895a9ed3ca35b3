/*
 * Value object recording a font's name, size and style, compared by all three; FromFont copies
 * these from a System.Drawing Font, so two Font objects with the same settings give equal values.
 */
using System.Collections.Generic;
using System.Drawing;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ValueObjects
{
    public sealed class FontValue : ValueObject<FontValue>
    {
        public string Name { get; }
        public float Size { get; }
        public FontStyle Style { get; }

        internal FontValue(string name, float size, FontStyle style = FontStyle.Regular)
        {
            Name = name;
            Size = size;
            Style = style;
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Name;
            yield return Size;
            yield return Style;
        }

        internal static FontValue FromFont(Font font)
        {
            return new FontValue(font.Name, font.Size, font.Style);
        }
    }
}
