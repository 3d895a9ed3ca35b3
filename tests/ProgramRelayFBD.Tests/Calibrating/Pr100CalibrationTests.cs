/*
 * Runs the PR100 calibrators that CalibratorFactory builds from Pr100CalibrationModelsFactory's
 * models against FakeDevice, an in-memory store of parameter strings keyed by name and index. Each
 * test gets one model from CreateModel, queues the readings the device will give, runs the
 * calibrator's steps in order and then checks what is left in the store and in the Writes log.
 * Every read of "A.inn" takes the next queued reading, so the readings must be listed in the order
 * the steps measure. Writes are both logged and stored, so a value the calibrator changes and
 * later puts back shows up in Writes and also in its final stored value.
 */
using System.Globalization;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Factories;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models.Current;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models.Resistance;
using Xunit;

namespace ProgramRelayFBD.Tests.Calibrating
{
    /// <summary>
    /// Calibrating an analog input: the device's settings are saved, each reference point is
    /// measured and checked against the value the user applied, new coefficients are written and
    /// the settings put back; a reading far from the reference stops the calibration.
    /// </summary>
    public class Pr100CalibrationTests
    {
        [Fact]
        public void CurrentCalibration_WritesCoefficientsThatMapEachReadingOntoItsReference()
        {
            // Channel 1 of the two, so the coefficients checked below sit at index 4 rather than
            // 1.
            var model = CreateModel<CurrentCalibrationModel>(channel: 1);
            // The input reads 3 % low at every point; references are 5, 12 and 19 mA.
            var device = new FakeDevice(readings: new[] { 0.97f * 1 / 16, 0.97f * 8 / 16, 0.97f * 15 / 16 });
            // The input type starts at 3. The test expects the calibrator to write 11 while it
            // measures and to restore 3 at the end.
            device.Set("in-t", 1, "3");

            var calibrator = CalibratorFactory.Create(model, device);
            foreach (var step in calibrator.Steps)
            {
                // The steps are run strictly in order: each one dequeues the readings it measures
                // and relies on what the earlier steps wrote.
                step.action();
            }

            // Current coefficients of channel 1 stand at index 3 * 1 + 1.
            float a = device.GetFloat("AdC.A", 4), b = device.GetFloat("AdC.B", 4), c = device.GetFloat("AdC.C", 4);
            // With three points, a, b and c form a quadratic that maps each reading back onto its
            // normalized reference. For 12 mA: reading 0.97 × 0.5 = 0.485 must give 0.5 within
            // 1e-4.
            foreach (var reference in new[] { 5f, 12f, 19f })
            {
                var normalized = (reference - 4) / 16;
                var reading = 0.97f * normalized;
                Assert.Equal(normalized, a * reading * reading + b * reading + c, 1e-4);
            }
            // The log keeps every write, so the switch of the input type is still seen after the
            // value has been restored.
            Assert.Contains(("in-t", 1, "11"), device.Writes);
            Assert.Equal("3", device.Get("in-t", 1));
        }

        [Fact]
        public void Measurement_FarFromTheReference_StopsBeforeAnyCoefficientIsWritten()
        {
            var model = CreateModel<CurrentCalibrationModel>(channel: 0);
            // 20 % low at the first point, outside the ±10 % the validator allows.
            var device = new FakeDevice(readings: new[] { 0.8f * 1 / 16 });
            // The steps are materialized into a list so they can be run one at a time by index.
            var steps = CalibratorFactory.Create(model, device).Steps.ToList();

            steps[0].action();
            steps[1].action();
            // Only one reading is queued. If the calibrator read "A.inn" again before rejecting,
            // Dequeue would throw InvalidOperationException rather than CalibrationException, and
            // the assertion would fail.
            Assert.Throws<CalibrationException>(() => steps[2].action());
            // No name starting with "AdC." may be written, so the coefficients stay as they were.
            Assert.DoesNotContain(device.Writes, w => w.Name.StartsWith("AdC."));
        }

        [Fact]
        public void ResistanceCalibration_SwitchesEachRangeBeforeMeasuringItAndRecalculatesItsCoefficients()
        {
            var model = CreateModel<ResistanceCalibrationModel>(channel: 0);
            var references = model.CalibrationPoints.Select(p => p.Value).ToArray();
            // The lower two ranges scale a raw reading r as d * r + E; the device reads 2 % high.
            var device = new FakeDevice(readings: references.Select(r => 1.02f * r).ToArray());
            // Every range starts from d = 1 and E = 0. Left unset, Get would give "0" for both.
            for (var range = 0; range < 3; range++)
            {
                device.Set("AdC.d", range, "1");
                device.Set("AdC.E", range, "0");
            }

            foreach (var step in CalibratorFactory.Create(model, device).Steps)
            {
                step.action();
            }

            // Only the first three mode writes are checked, so writes made later to restore the
            // mode are ignored.
            var modes = device.Writes.Where(w => w.Name == "in.m").Select(w => w.Value).Take(3);
            Assert.Equal(new[] { "0", "1", "2" }, modes);
            for (var range = 0; range < 2; range++)
            {
                float d = device.GetFloat("AdC.d", range), e = device.GetFloat("AdC.E", range);
                // Range r owns the points 2r and 2r + 1. Example: if d = 1 / 1.02 ≈ 0.980392 and E
                // = 0, then d × 1.02 × reference gives the reference back. The tolerance is
                // relative: 1e-4 of the reference.
                foreach (var reference in references.Skip(2 * range).Take(2))
                {
                    Assert.Equal(reference, d * 1.02f * reference + e, reference * 1e-4);
                }
            }
        }

        private static T CreateModel<T>(int channel) where T : ICalibrationModel
        {
            // Single throws unless exactly one of the models made for two channels is of type T.
            var model = Pr100CalibrationModelsFactory.CreateModels(totalChannelsCount: 2).OfType<T>().Single();
            model.SelectedChannels = new[] { channel };
            model.FilterTime = 0.01f;
            return model;
        }

        /// <summary>
        /// A device's parameters in memory; each read of the input value "A.inn" gives the next of
        /// the readings.
        /// </summary>
        private sealed class FakeDevice : IParametersCommunication
        {
            /// <summary>
            /// Keyed by name and index, so the same name with different indexes holds separate
            /// values.
            /// </summary>
            private readonly Dictionary<(string, int), string> _values = new();
            private readonly Queue<float> _readings;

            public FakeDevice(IEnumerable<float> readings)
            {
                _readings = new Queue<float>(readings);
            }

            public List<(string Name, int Index, string Value)> Writes { get; } = new();

            public void Set(string name, int index, string value) => _values[(name, index)] = value;

            /// <summary>
            /// A parameter that was never set reads as "0".
            /// </summary>
            public string Get(string name, int index) => _values.TryGetValue((name, index), out var value) ? value : "0";

            /// <summary>
            /// Parses with the current culture, the culture ReadParameter also uses to format
            /// readings.
            /// </summary>
            public float GetFloat(string name, int index) => float.Parse(Get(name, index), CultureInfo.CurrentCulture);

            public bool ReadParameter(Parameter p)
            {
                // The "R" format round-trips the float exactly. Any index of "A.inn" takes a
                // reading, and an empty queue makes Dequeue throw.
                p.Value = p.Name == "A.inn" ? _readings.Dequeue().ToString("R", CultureInfo.CurrentCulture) : Get(p.Name, p.Index);
                return true;
            }

            public bool WriteParameter(Parameter p)
            {
                Writes.Add((p.Name, p.Index, p.Value));
                // Stored as well as logged, so later reads see the written value.
                Set(p.Name, p.Index, p.Value);
                return true;
            }

            /// <summary>
            /// All stops at the first false, but ReadParameter always returns true, so every
            /// parameter is read.
            /// </summary>
            public bool OpenAndRead(IEnumerable<Parameter> parameters) => parameters.All(ReadParameter);

            public bool OpenAndRead(Parameter p) => ReadParameter(p);

            /// <summary>
            /// ToList makes every write happen now; left as a lazy Select, nothing would be written
            /// until someone enumerated the result.
            /// </summary>
            public IEnumerable<bool> OpenAndWrite(IEnumerable<Parameter> parameters) => parameters.Select(WriteParameter).ToList();

            public bool OpenAndWrite(Parameter p) => WriteParameter(p);

            /// <summary>
            /// A reset is handled as a plain write of the parameter's current value.
            /// </summary>
            public bool ResetParameter(Parameter p) => WriteParameter(p);
        }
    }
}
