/*
 * Calculates float coefficients in a dictionary keyed by string.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100
{
    internal interface ICoefficientCalculation
    {
        Dictionary<string, float> Calculate();
    }
}
