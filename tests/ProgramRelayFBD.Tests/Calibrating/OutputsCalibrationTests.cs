using System.Threading;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.PresentationLayer;
using Xunit;
using static ProgramRelayFBD.Tests.Calibrating.InputsCalibrationTests;

namespace ProgramRelayFBD.Tests.Calibrating
{
    /// <summary>
    /// Device > Calibration of the analog output of relay12 (Output 9, a voltage output), walked through its wizard with the
    /// relay's stand-in as the device: the minimum page drives the output to 1 V, the maximum page to 9 V by the
    /// coefficients that the minimum page read.
    /// </summary>
    public class OutputsCalibrationTests
    {
        [Fact]
        public void TheMaximumPage_DrivesTheOutputTo9V_ByTheCoefficientsOfTheMinimum()
        {
            var boxes = Calibrate((wizard, line, device) =>
            {
                // The maximum page starts to drive the output as it disables its entry: it must hold the minimum's gain by then.
                float? gain = null;
                ToTheMaximum(wizard, maximum => maximum.EnabledChanged += (_, _) => gain ??= Field<float>(wizard.Pages[2], "a0"));

                Assert.Equal(1f, gain);
                Assert.Equal(0.9f, Read(device, "a.out", 0), 5);
            });
            Assert.Empty(boxes.Select(box => box.Text));
        }

        /// <summary>
        /// A maximum measured too far from 9 V is refused by the page: the wizard shows the page's message and stays on the
        /// page with nothing written; a good maximum then finishes the calibration.
        /// </summary>
        [Fact]
        public void AMaximumTooFarOff_IsShownAndNothingWritten_ThenAGoodOneFinishes()
        {
            var boxes = Calibrate((wizard, line, device) =>
            {
                var maximum = ToTheMaximum(wizard);
                var gain = Read(device, "dac.a", 0);
                maximum.Text = "12";
                Field<Button>(wizard, "_finish").PerformClick();

                Assert.Equal(2, Field<int>(wizard, "_current"));
                Assert.Equal(gain, Read(device, "dac.a", 0));
                maximum.Text = "8,93";
                Field<Button>(wizard, "_finish").PerformClick();
                Assert.Equal(DialogResult.OK, wizard.DialogResult);
                Assert.Equal(1.00883f, Read(device, "dac.a", 0), 4);
            });
            Assert.Equal(2, boxes.Count);
            Assert.Equal(OwenSystemImages.Exclamation, boxes[0].Image);
            Assert.Contains("Output 1 cannot be calibrated: the deviation is 27,3%, more than 20%.", boxes[0].Text);
            Assert.Contains("Calibration finished.", boxes[1].Text);
        }

        /// <summary>
        /// Next on the minimum page before it has read the output's coefficients keeps the wizard there: the maximum
        /// must not be driven and computed from coefficients not yet read.
        /// </summary>
        [Fact]
        public void NextBeforeTheMinimumHasReadTheCoefficients_StaysOnTheMinimum()
        {
            Calibrate((wizard, line, device) =>
            {
                Invoke(wizard.Pages[0], "OnClickAnaloqueOutputs", null, EventArgs.Empty);
                var minimum = Field<TextBox>(wizard.Pages[1], "textMinMeasure");
                minimum.Text = "1";
                wizard.FireWizardNext();

                Assert.Equal(1, Field<int>(wizard, "_current"));
                Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return minimum.Enabled; }, TimeSpan.FromMinutes(1)));
            });
        }

        /// <summary>
        /// Takes the wizard to Output 9's maximum page with 1 V measured at the minimum, and returns the maximum's entry once
        /// that page lets it be used; beforeNext gets the entry before the wizard goes on to its page.
        /// </summary>
        private static TextBox ToTheMaximum(WizardForm wizard, Action<TextBox>? beforeNext = null)
        {
            Invoke(wizard.Pages[0], "OnClickAnaloqueOutputs", null, EventArgs.Empty);
            // Each page drives the output in the background and lets the measurement be entered once done.
            var minimum = Field<TextBox>(wizard.Pages[1], "textMinMeasure");
            Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return minimum.Enabled; }, TimeSpan.FromMinutes(1)));
            minimum.Text = "1";
            var maximum = Field<TextBox>(wizard.Pages[2], "textMaxMeasure");
            beforeNext?.Invoke(maximum);
            wizard.FireWizardNext();
            Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return maximum.Enabled; }, TimeSpan.FromMinutes(1)));
            return maximum;
        }
    }
}
