using System;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100
{
    /// <summary>
    /// Класс для вычисления первого индекса параметра калибровки.
    /// </summary>
    internal class VoltageIndexCalculator : ICalibrationIndex
    {
        /// <summary>
        /// Zero-based input channel.
        /// </summary>
        private readonly int _channelIndex;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="channelIndex">Индекс входного канала</param>
        /// <exception cref="ArgumentException">Недопустимое значение в параметрах</exception>
        public VoltageIndexCalculator(int channelIndex)
        {
            // Negative channels are rejected, so Index is never negative.
            if (channelIndex < 0) throw new ArgumentException();

            _channelIndex = channelIndex;
        }

        /// <summary>
        /// Вычисляет первичный индекс единичного канала.
        /// </summary>
        public int Index { get { return 3 * _channelIndex; } }
    }

    /// <summary>
    /// Класс для вычисления второго индекса параметра калибровки.
    /// </summary>
    internal class VoltageInputIndexer : IInputIndexer
    {
        /// <summary>
        /// Total number of inputs; must be positive.
        /// </summary>
        private readonly int _channelsCount;
        private readonly int _channelIndex;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="channelsCount">Число входных каналов</param>
        /// <param name="channelIndex">Индекс входного канала</param>
        /// <exception cref="ArgumentException">Недопустимое значение в параметрах</exception>
        public VoltageInputIndexer(int channelsCount, int channelIndex)
        {
            if (channelsCount <= 0 || channelIndex < 0) throw new ArgumentException();

            _channelsCount = channelsCount;
            _channelIndex = channelIndex;
        }

        /// <summary>
        /// Первый индекс для использования во входном параметре калибровки, при считывании коэффициентов, ранее записанных в Пр.
        /// </summary>
        public int Index { get { return _channelsCount + _channelIndex; } }
    }
}
