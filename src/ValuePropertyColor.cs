/*
 * Wraps a System.Drawing.Color and shows its red, green and blue components, for example [R=255,
 * G=0, B=0]; alpha is not shown.
 */
using System;
using System.Drawing;

namespace ProgramRelayFBD
{
    [Serializable]
    public class ValuePropertyColor : ValueProperty
    {
        public ValuePropertyColor() { }
        public ValuePropertyColor(object value)
            : base(value)
        { }

        public override string ToString()
        {
            var color = (Color)this.Value;
            return string.Format("[R={0}, G={1}, B={2}]", color.R, color.G, color.B);
        }
    }
}
