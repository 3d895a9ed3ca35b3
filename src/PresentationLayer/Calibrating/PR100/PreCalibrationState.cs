/*
 * Keeps controller parameter values taken before calibration so they can be written back later.
 * The constructor stores cloned items of two sets: the set to restore after calibration and the
 * set to restore after a bad measurement. Save must run first and succeed. It reads both sets from
 * the controller through the shared communication object. Only after that do Restore and
 * RestoreError stop throwing; each writes one of the two sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AQteck.MessageBox;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100
{
    internal class PreCalibrationState
    {
        private readonly IEnumerable<Parameter> _parameters;
        private readonly IEnumerable<Parameter> _onErrorParameters;

        private readonly DomainLayer.Interfaces.IParametersCommunication _communication;
        /// <summary>
        /// Set only after both reads in Save succeed; a later failed Save leaves an earlier true
        /// value in place.
        /// </summary>
        private bool _wasSaved;

        public PreCalibrationState(List<Parameter> parametersToSave, IEnumerable<Parameter> onErrorParameters,
            DomainLayer.Interfaces.IParametersCommunication communication)
        {
            if (parametersToSave == null)
            {
                throw new ArgumentNullException("parametersToSave");
            }
            if (onErrorParameters == null)
            {
                throw new ArgumentNullException("onErrorParameters");
            }
            // ToList runs the Clone projection once here, so every later read and write uses the
            // same stored objects instead of cloning again on each enumeration.
            _parameters = parametersToSave.Select(p => (Parameter)p.Clone()).ToList();
            _onErrorParameters = onErrorParameters.Select(p => (Parameter)p.Clone()).ToList();
            _communication = communication ?? throw new ArgumentNullException("communication");
        }

        /// <summary>
        /// Сохранить текущие значения параметров с контроллера.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Не удалось считать текущие значения параметров.</exception>
        internal void Save()
        {
            //считывание параметров для сохранения, перед калибровкой
            bool read = _communication.OpenAndRead(_parameters);
            // The && short-circuits, so when the first read fails the error set is not read, and
            // one exception covers both failures.
            read = read && _communication.OpenAndRead(_onErrorParameters); //считывание параметров для возврата в случае некоректных измерений
            if (!read)
                throw new InvalidOperationException(Resources.Calibration_CannotReadMultipleParametersRetry);

            _wasSaved = true;
        }

        /// <summary>
        /// Восстановить ранее сохраненные значения.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Не удалось записать ранее сохраненные значения</exception>
        internal void Restore()
        {
            // Writing before a successful Save is refused with an exception that has no message.
            if (!_wasSaved)
                throw new InvalidOperationException();

            bool[] writeResults = _communication.OpenAndWrite(_parameters).ToArray();
            // A single failed write is enough to throw; which parameter failed is not reported.
            if (writeResults.Any(res => !res))
                throw new InvalidOperationException(Resources.Calibration_CannotWriteMultipleParametersRetry);
        }

        /// <summary>
        /// Восстановить ранее сохраненные значения при некорректном измерении.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Не удалось записать ранее сохраненные значения</exception>
        internal void RestoreError()
        {
            if (!_wasSaved)
                throw new InvalidOperationException();

            bool[] writeResults = _communication.OpenAndWrite(_onErrorParameters).ToArray();
            if (writeResults.Any(res => !res))
                throw new InvalidOperationException(Resources.Calibration_CannotWriteMultipleParametersRetry);
        }
    }
}
