/*
 * Builds the drawing primitives of a simple input or output block, and defines how its director is
 * saved. InputDescription is an immutable, serializable description of one input.
 * InputOutputDirector lays out a fixed-height rectangle with a title, then an optional input pin
 * on the left and an optional output pin on the right, registering a port for each pin it emits.
 * Its serialization writes the font as a name and a size. The reading constructor also accepts
 * data that stored a Font object or that has no width.
 */
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using Nevron.Diagram;

namespace ProgramRelayFBD.Factories.ElementBuilders
{
    [Serializable]
    public sealed class InputDescription
    {
        private readonly string _name;
        private readonly bool _visibled;
        private readonly VariableType _inputType;
        private readonly string _nameInputValue;
        /// <summary>
        /// The backing field is excluded from serialization, so a deserialized description reports
        /// false here.
        /// </summary>
        [field: NonSerialized]
        public bool IsFloating { get; }

        internal string NameInputValuePrimitive { get { return _nameInputValue; } }

        internal VariableType InputType { get { return _inputType; } }

        internal bool Visibled { get { return _visibled; } }

        internal string Name { get { return _name; } }

        internal InputDescription(string name, VariableType inputType, bool visibled = true, string nameInputValue = null, bool isFloating = false)
        {
            IsFloating = isFloating;
            _name = name;
            _visibled = visibled;
            _inputType = inputType;
            _nameInputValue = nameInputValue;
        }
    }

    [Serializable]
    internal sealed class InputOutputDirector : ElementBaseDirector, ISerializable
    {
        private readonly ElementBuilder _elementBuilder;
        [Obsolete]
        private readonly Font _font;
        /// <summary>
        /// Null means the block has no pin on that side.
        /// </summary>
        private readonly VariableType? _typeInput;
        private readonly VariableType? _typeOutput;
        private readonly float _width;
        private string _fontName;
        private float _fontSize;

        internal InputOutputDirector(ElementBuilder elementBuilder, string fontName, float fontSize, VariableType? typeInput, VariableType? typeOutput, float width = 10f)
        {
            _elementBuilder = elementBuilder;
            _fontName = fontName;
            _fontSize = fontSize;
            _typeInput = typeInput;
            _typeOutput = typeOutput;
            _width = width;
        }

        /// <summary>
        /// GetValue and GetSingle throw SerializationException when a name is missing, which the
        /// catch blocks use to recognise the older layouts.
        /// </summary>
        private InputOutputDirector(SerializationInfo info, StreamingContext sc)
        {
            _elementBuilder = (ElementBuilder)info.GetValue("_elementBuilder", typeof(ElementBuilder));
            _typeInput = (VariableType?)info.GetValue("_typeInput", typeof(VariableType?));
            _typeOutput = (VariableType?)info.GetValue("_typeOutput", typeof(VariableType?));
            try
            {
                _width = info.GetSingle("_width");
            }
            catch (SerializationException)
            {
                // Falls back to the same 10 that the public constructor uses as its default width.
                _width = 10f;
            }
            // A stored Font object wins; only when it is absent are the separate name and size
            // read, and those throw in turn if they are missing too.
            try
            {
                _font = (Font)info.GetValue("_font", typeof(Font));
                _fontName = _font.Name;
                _fontSize = _font.Size;
            }
            catch (SerializationException)
            {
                _fontName = info.GetString("_fontName");
                _fontSize = info.GetSingle("_fontSize");
            }
        }

        /// <summary>
        /// Runs as an iterator, so _ports only gains the pin ports as the caller enumerates past
        /// them. Example: top-left (20, 30) and width 10 give the rectangle (20, 30, 10, 10), an
        /// input pin from x 17.5 to 20 and an output pin from x 30 to 32.5, both at y 35.
        /// </summary>
        protected override IEnumerable<NPrimitiveModel> ConcreteBuild(Element element)
        {
            var location = element.TopLeft;
            const int height = 10;
            const float verticalPinsCenter = height / 2f;
            var primitive = _elementBuilder.BuildRectanglePrimitive(new NRectangleF(location.X, location.Y, _width, height));
            primitive.StyleSheetName = element.GetStyleName();
            yield return primitive;
            yield return
                _elementBuilder.BuildTitleTextPrimitive(element.Title, new NRectangleF(location.X, location.Y, _width, height), _fontName, _fontSize);
            if (_typeInput != null)
            {
                var verticalPosition = location.Y + verticalPinsCenter;
                const float textAlignment = -2.5f;
                var pinPrimitive = _elementBuilder.BuildPinLinePrimitive(location.X + textAlignment, verticalPosition,
                    location.X, verticalPosition, Resources.InputName + 0, _typeInput.Value, Guid.NewGuid());
                // Each side has a single pin, so both the port Id and the name suffix are 0. The
                // input uses a user-defined point index, the output the last one.
                _ports.Add(new PortConnection(pinPrimitive.UniqueId, pinPrimitive.Name,
                    PointIndexMode.UserDefined, 0, PortType.Input, _typeInput.Value) { Id = 0 });
                yield return pinPrimitive;
            }
            if (_typeOutput != null)
            {
                var verticalPosition = location.Y + verticalPinsCenter;
                const float textAlignment = 2.5f;
                var pinPrimitive = _elementBuilder.BuildPinLinePrimitive(location.X + _width, verticalPosition,
                    location.X + _width + textAlignment, verticalPosition, Resources.OutputName + 0,
                    _typeOutput.Value, Guid.NewGuid());
                _ports.Add(new PortConnection(pinPrimitive.UniqueId, pinPrimitive.Name,
                    PointIndexMode.Last, 0, PortType.Output, _typeOutput.Value) { Id = 0 });
                yield return pinPrimitive;
            }
        }

        /// <summary>
        /// Writes the font as a name and a size rather than a Font object, which is the second
        /// layout the reading constructor accepts.
        /// </summary>
        [Obsolete]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_elementBuilder", _elementBuilder);
            info.AddValue("_typeInput", _typeInput);
            info.AddValue("_typeOutput", _typeOutput);
            info.AddValue("_width", _width);
            info.AddValue("_fontName", _fontName);
            info.AddValue("_fontSize", _fontSize);
        }
    }
}
