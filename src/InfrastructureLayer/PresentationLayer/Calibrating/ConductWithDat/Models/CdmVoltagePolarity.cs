/*
 * Voltage polarity choices: Positive 0, Negative 1.
 */
namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models
{
    enum CdmVoltagePolarity
    {
        Positive,
        Negative
    }
}
