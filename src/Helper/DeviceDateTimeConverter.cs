/*
 * Reads a parameter's text as a DateTime and writes it by reflection into the named property of
 * the model. On failure it returns false with an error message.
 */
using System.Reflection;
using Owen.ExternalInterfaces;
using Properties = Owen.ExternalInterfaces.Properties;

namespace ProgramRelayFBD.Helper
{
    internal sealed class DeviceDateTimeConverter : ParameterValueBaseConverter
    {
        public DeviceDateTimeConverter(IParameter parameter, object model, string propertyName)
            :base(parameter, model, propertyName)
        {
        }

        public override bool UpdateModel(out string error)
        {
            var result = true;
            error = string.Empty;
            // The property is looked up by name on the model's runtime type.
            var property = _model.GetType().GetProperty(_propertyName);
            
            try
            {                
                // Parsing uses the current culture. Both a parse failure and a failing SetValue
                // end in the catch below.
                var newValue =
                    DateTime.Parse(_parameter.Value);
                property.SetValue(_model, newValue);
            }
            catch (Exception exception)
            {
                // The message starts with a bold prefix and the property name, followed by the
                // exception text.
                error = $"<b>{Owen.ExternalInterfaces.Properties.Resources.ReadFromParameterError} {_propertyName}.</b> {exception.Message}";
                result = false;
            }
            return result;
        }
    }
}
