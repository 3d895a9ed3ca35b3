/*
 * An element whose count is a ValueProperty that can be read and set.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD
{
    public interface IValueElementCounter
    {
        ValueProperty Count { get; set; }
    }
}
