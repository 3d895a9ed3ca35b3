/*
 * Turns a chosen calibration model into wizard pages and runs the preparation steps that come
 * before them. CreateFollowingPages builds the calibrator from the model and device and stores it
 * in _calibrator. PrepareToCalibrate reads that field, so CreateFollowingPages must run first.
 * Steps are grouped by number: described steps become numbered info pages, and the highest group's
 * actions go to a final page. The undescribed steps that lead each lower group are the ones
 * PrepareToCalibrate runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Factories;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Views;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters
{
    public class CalibrationPointsSettingsPresenter : ICalibrationPointsSettingsPresenter
    {        
        private ICalibrationModel _model;
        private readonly Device _device;
        private readonly DeviceDescription _description;
        private ICalibrator _calibrator;

        public string SensorName
        {
            get
            {
                return _model.ToString();
            }
        }


        public IEnumerable<CalibrationPoint> CalibrationPoints
        {
            get { return _model.CalibrationPoints; }
        }

        public CalibrationPointsSettingsPresenter(ICalibrationModel model, Device device, DeviceDescription description)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            _device = device;
            _description = description;
        }

        public IEnumerable<IWizardPage> CreateFollowingPages()
        {
            _calibrator = CalibratorFactory.Create(_model, _device);
            // Leading steps without a description are dropped here; they are the preparation
            // actions that PrepareToCalibrate runs instead of showing.
            var allSteps = _calibrator.Steps.SkipWhile(s => string.IsNullOrEmpty(s.description)).ToList();
            var userSteps = allSteps.Where(s => !string.IsNullOrEmpty(s.description)).ToList();
            var wizardPages = new List<IWizardPage>(allSteps.Count);

            // Each described step gets its own page numbered from 1, so with three described steps
            // the pages read 1, 2 and 3 of 3.
            for (var i = 0; i < userSteps.Count; i++)
            {
                var step = userSteps[i];
                var action = step.action;
                var description = step.description;
                wizardPages.Add(new InfoPage(action, description, i + 1, userSteps.Count, _model.FilterTime, 
                    _calibrator.CancelCalibration));
            }

            var minGroup = allSteps.Min((s) => s.group);

            // The lowest group is left out before the highest is looked up. The highest group must
            // therefore differ from the lowest, or First finds nothing and throws.
            var finalSteps = allSteps.Where((s) => s.group != minGroup ).GroupBy(s => s.group);
            var tempSteps = new List<Action>();

            var maxGroup = allSteps.Max((s) => s.group);

            tempSteps.AddRange(finalSteps.First((g) => g.Key == maxGroup)
                .Select((s) => s.action));

            wizardPages.Add(new FinalStep(tempSteps, _calibrator.CancelCalibration,
                _calibrator.ErrorRestore, _model.ToString()));
            return wizardPages;
        }        

        public void PrepareToCalibrate()
        {
            var lst = _calibrator.Steps.ToList();
            var maxStep = lst.Max(s => s.group);
            // Every group but the highest contributes its leading run of undescribed steps, in the
            // order the groups first appear. If group 0 holds a and b (no text) then c (text), and
            // group 1 holds d, only a and b run.
            var finalSteps = lst.Where(s => s.group != maxStep).GroupBy(s => s.group);
            var tempSteps = new List<Action>();

            foreach (var group in finalSteps)
            {
                tempSteps.AddRange(group.TakeWhile(s => String.IsNullOrEmpty(s.description))
                    .Select(s => s.action));
            }

            foreach (var step in tempSteps)
            {
                step();
            }
        }
    }
}
