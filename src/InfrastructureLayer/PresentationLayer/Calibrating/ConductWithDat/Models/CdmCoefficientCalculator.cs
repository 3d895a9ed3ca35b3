/*
 * Solves for three coefficients from three reference resistances entered in kilohms and the
 * voltages measured at each. Each resistance is first turned into conductance. A uses all three
 * points, B uses A with the middle and high points, and C uses A and B with the high point, so
 * callers must compute them in that order. Equal inputs make denominators zero, which in double
 * arithmetic gives infinity or NaN rather than an exception.
 */
namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models
{
    internal static class CdmCoefficientCalculator
    {
        public static double CalculateCdmA(
            double userLowKOhmInput, double userMidKOhmInput, double userHighKOhmInput,
            double lowVoltage, double midVoltage, double highVoltage)
        {
            var lowSiem = KOhmToSiemens(userLowKOhmInput);
            var midSiem = KOhmToSiemens(userMidKOhmInput);
            var highSiem = KOhmToSiemens(userHighKOhmInput);

            // The denominator is zero when two points share a voltage and the third matches, or
            // when conductances coincide; the result then becomes NaN or infinity.
            return (lowSiem * (midVoltage - highVoltage) + midSiem * (highVoltage - lowVoltage) +
                    highSiem * (lowVoltage - midVoltage)) /
                   (lowSiem * midSiem * (lowVoltage - midVoltage) + lowSiem * highSiem * (highVoltage - lowVoltage) +
                    midSiem
                    * highSiem * (midVoltage - highVoltage));
        }

        public static double CalculateCdmB(
            double userMidKOhmInput, double userHighKOhmInput, double midVoltage, double highVoltage, double cdmA)
        {
            var midSiem = KOhmToSiemens(userMidKOhmInput);
            var highSiem = KOhmToSiemens(userHighKOhmInput);

            // The denominator is zero when A is zero or the middle and high resistances are equal.
            return (midVoltage - highVoltage + midSiem * cdmA * midVoltage - highSiem * cdmA * highVoltage) /
                   (midSiem * cdmA - highSiem * cdmA);
        }

        public static double CalculateCdmC(double userHighKOhmInput, double highVoltage, double cdmA, double cdmB)
        {
            var highSiem = KOhmToSiemens(userHighKOhmInput);

            return highSiem * cdmA * cdmB - highSiem * cdmA * highVoltage - highVoltage;
        }

        private static double KOhmToSiemens(double KOhm)
        {
            // Kilohms to siemens as 1/(R·1000): 2 kOhm gives 0.0005 S, and 0 gives infinity.
            return 1 / (KOhm * 1000);
        }
    }
}
