using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.Strategies
{
    /// <summary>
    /// Keeps the pending simulation results sorted and hands out their values step by step along
    /// the time axis.
    /// </summary>
    public sealed class IntermediateSimulatorTool
	{
		/// <summary>
		/// Результат работы моделирования.
		/// </summary>
		private readonly List<IntermediateResultBase> results;
		/// <summary>
		/// Источник времени для моделирования.
		/// </summary>
		private readonly ITimeSource _sourceTime;
		/// <summary>
		/// Текущая позиция на оси времени.
		/// </summary>
		private int zeroPosition = -1;

		internal IntermediateSimulatorTool(ITimeSource sourceTime)
		{
			_sourceTime = sourceTime ?? throw new ArgumentNullException(nameof(sourceTime));
			results = new List<IntermediateResultBase>();
		}

		/// <summary>
		/// Добавление результата по дате.
		/// </summary>
		/// <param name="date">Дата, в которую надо задать изменение значения.</param>
		public void AddResult(DateTime date)
		{
			AddResult(new IntermediateResultDate(date, _sourceTime));
		}

		/// <summary>
		/// Добавление результата через интервал 
		/// </summary>
		/// <param name="timeInterval">Интервал, через который надо задать изменение значения.</param>
		/// <param name="isControlPoint">Признак контрольной точки.</param>
		public void AddResult(uint timeInterval, bool isControlPoint = false)
		{
			AddResult(new IntermediateResultInterval(timeInterval, _sourceTime.GetTime(), isControlPoint, _sourceTime));
		}

		/// <summary>
		/// Добавление результата через интервал 
		/// </summary>
		/// <param name="timeInterval">Интервал, через который надо задать изменение значения.</param>
		/// <param name="currentTime">Время, считая от которого надо установить изменение значения.</param>
		/// <param name="isControlPoint">Признак контрольной точки.</param>
		public void AddResult(uint timeInterval, uint currentTime, bool isControlPoint = false)
		{
			AddResult(new IntermediateResultInterval(timeInterval, currentTime, isControlPoint, _sourceTime));
		}

		/// <summary>
		/// Добавление результата в список результатов. Метод используется публично для добавления результата в список результатов и внутренним образом для первого старта моделирования.
		/// </summary>
		/// <param name="result">Результат, который нужно добавить в список результатов.</param>
		private void AddResult(IntermediateResultBase result)
		{
			// Duplicates are detected with CompareTo, not by reference; a duplicate only upgrades
			// the existing entry to a control point.
			IntermediateResultBase existResult = results.Find(item => item.CompareTo(result) == 0);
			if (existResult != null)
			{
				if (result.IsControlPoint)
				{
					existResult.IsControlPoint = true;
				}
				return;
			}

			results.Add(result);
			// The list is kept sorted after each add, because Step reads it in order.
			results.Sort();
			if (results.IndexOf(result) < zeroPosition)
			{
				// The new result sorts before results Step passed as expired, so it is expired too. The position
				// moves on with the entry it pointed at; it is not reset, as Step may be waiting at a yield.
				zeroPosition++;
			}
		}

		/// <summary>
		/// Обновление списка результатов.
		/// </summary>
		internal void ReorderResults()
		{
			results.Sort();
			// Нужно обязательно сбросить текущую позицию в списке, чтобы избежать обращения к списку по индексу, который был до сортировки.
			zeroPosition = -1;
		}

		/// <summary>
		/// Сделать шаг по оси интервалов.
		/// </summary>
		/// <param name="timeInterval">Интервал, через который нужно выполнить шаг.</param>
		/// <returns>Результаты моделирования.</returns>
		internal IEnumerable<uint> Step(uint timeInterval)
		{
			// After a reset, Step first skips results whose operation time is already negative.
			bool updated = zeroPosition < 0;
			if (updated)
			{
				zeroPosition = 0;
			}
			while (results.Count > zeroPosition)
			{
				IntermediateResultBase result = results[zeroPosition];
				if (updated && result.GetOperationTime() < TimeSpan.Zero)
				{
					zeroPosition++;
					continue;
				}

				// Stops at the first result that has nothing for this interval; later results are
				// not checked.
				if (!result.ExistIntermediateResults(timeInterval, out var intermediateResult))
				{
					yield break;
				}
				
				yield return intermediateResult;

				// A result that has been yielded is removed, so zeroPosition keeps pointing at the
				// next one.
				results.Remove(result);

                if (!result.IsControlPoint)
                {
					continue;
                }
				// A control point ends the step even if further results are ready.
				yield break;
			}
		}

	}
}
