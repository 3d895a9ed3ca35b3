/*
 * Object-typed value with min and max bounds, a setter that returns bool, an export value and
 * type, and change notification.
 */
namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface IValueProperty
    {
        object Value { get; set; }
        object MinValue { get; set; }
        object MaxValue { get; set; }

        bool SetValue(object value);
        object GetExportValue();
        void PerformValueChanged();
        string GetExportType();
    }
}
