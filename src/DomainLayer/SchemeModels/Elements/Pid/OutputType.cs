/*
 * PID output kinds, numbered 0 to 2 in order, each tagged with a MyDescription string.
 */
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Pid
{
    public enum OutputType 
    {
        [MyDescription("PID_PowerOutputType")]
        Power,
        [MyDescription("PID_ValveDiscreteOutputType")]
        ValveDiscrete,
        [MyDescription("PID_ValveAnalogOutputType")]
        ValveAnalog
    }
}
