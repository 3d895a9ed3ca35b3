using System;
using System.Collections.Generic;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Factories;

/// <summary>
/// Фабрика шагов калибровки для аналоговых входов.
/// </summary>
/// <seealso cref="ISteps" />
internal abstract class CalibrationStepsFactory
{
	/// <summary>
	/// The _filter time.
	/// </summary>
	protected readonly Parameter _filterParameter;

	/// <summary>
	/// The _channels count.
	/// </summary>
	protected readonly int _channelsCount;

	/// <summary>
	/// The _channel.
	/// </summary>
	private readonly int _channel;

	/// <summary>
	/// Created here and never reassigned, so the null check in Measure always passes.
	/// </summary>
	private readonly InputPreCalibrationValidator _validator = new();
	/// <summary>
	/// The _communication.
	/// </summary>
	protected readonly IParametersCommunication _communication;

	/// <summary>
	/// Initializes a new instance of the <see cref="CalibrationStepsFactory" /> class.
	/// </summary>
	/// <param name="filterTime">Filter time.</param>
	/// <param name="channelsCount">Количество каналов в приборе.</param>
	/// <param name="channel">Номер канала.</param>
	/// <param name="communication">Объект связи с прибором.</param>
	public CalibrationStepsFactory ( float filterTime, int channelsCount, int channel, IParametersCommunication communication )
	{
		// The filter time is written as text with the current culture, so the decimal separator
		// follows the machine locale.
		_filterParameter = new Parameter ( "f.tau", typeof(float), channel ) { Value = filterTime.ToString () };
		_channelsCount = channelsCount;
		_channel = channel;
		_communication = communication;
	}

	/// <summary>
	/// Создает шаги калибровки для аналоговых входов.
	/// </summary>
	/// <param name="channel">Номер канала для калибровки.</param>
	/// <param name="userInput">Пользовательский ввод.</param>
	/// <param name="indexer">Расчет смещения адрессов.</param>
	/// <returns>IEnumerable&lt;System.ValueTuple&lt;System.Action, string, int>>.</returns>
	public abstract IEnumerable<(Action Step, string Name, int ProgressValue)> CreateSteps ( int channel, List<float> userInput, IInputIndexer indexer );

	/// <summary>
	/// Записывает уникальный для калибровки входов/измерения выходов набор параметров в регистры прибора.
	/// </summary>
	/// <param name="type">Тип.</param>
	/// <returns>Действие по выполнению записи типа входа.</returns>
	protected Action WriteInputSensorType ( int type ) => () =>
	{
		// The parameter is built when the step runs, not when the action is created, and always
		// targets the constructor channel.
		var parameter = new Parameter ( "in-t", typeof(byte), _channel ) { Value = type.ToString () };
		// A failed write throws instead of returning, so the step sequence stops before later
		// steps run with the wrong input type.
		if ( !_communication.OpenAndWrite ( parameter ) )
			throw new CalibrationException ( Resources.Calibration_CannotWriteMultipleParametersRetry );
	};

	/// <summary>
	/// Записывает режим работы входа.
	/// </summary>
	/// <param name="value">Тип.</param>
	/// <returns>Действие по выполнению записи режима сенсора типа входа для текущего канала.</returns>
	protected Action WriteAnalogSensorMode ( int value ) => () =>
	{
		// Same rule as the sensor type: a failed write stops the sequence.
		var parameter = new Parameter ( "in.m", typeof(byte), _channel ) { Value = value.ToString () };
		if ( !_communication.OpenAndWrite ( parameter ) )
			throw new CalibrationException ( Resources.Calibration_CannotWriteMultipleParametersRetry );
	};

	/// <summary>
	/// Выполняет измерения.
	/// </summary>
	/// <param name="measureStep">Шаг измерения.</param>
	/// <param name="userInput">Пользовательский ввод.</param>
	/// <param name="measuredValues">Результаты измерений.</param>
	/// <param name="calibrationMeasureIndex">Индекс измерения.</param>
	/// <returns>Действие по выполнению измерения выходного параметра.</returns>
	protected Action Measure ( CalibrationMeasurmentStep measureStep, float userInput, Dictionary<int, float> measuredValues, int calibrationMeasureIndex ) => () =>
	{
		// The measurement runs only when the returned action is invoked, not when Measure is
		// called.
		var measured = measureStep.MakeCalibrationStep ();
		// Stored before validation, so a rejected value stays in the dictionary and a repeated
		// index overwrites the old value.
		measuredValues [calibrationMeasureIndex] = measured;
		// The reference value is normalised to device units before comparing; the message shows
		// the measurement denormalised back to user units.
		if ( _validator != null && !_validator.Validate ( Normalize ( userInput ), measured ) )
			throw new CalibrationException ( string.Format ( ErrorMessageTemplate, Denormalize ( measured ).ToString ( "N3" ), _validator.MinValidValue ( userInput ), _validator.MaxValidValue ( userInput ) ) );
	};

	/// <summary>
	/// Выполняет измерения без пользовательского ввода для выходных сигналов.
	/// </summary>
	/// <param name="measureStep">Шаг измерения.</param>
	/// <param name="measuredValues">Результаты измерений.</param>
	/// <param name="calibrationMeasureIndex">Индекс измерения.</param>
	/// <returns>Действие по выполнению измерения выходного параметра.</returns>
	protected Action Measure ( CalibrationMeasurmentStep measureStep, Dictionary<int, float> measuredValues, int calibrationMeasureIndex ) => () =>
	{
		// No check here; output measurements have no user reference to compare with.
		var measured = measureStep.MakeCalibrationStep ();
		measuredValues [calibrationMeasureIndex] = measured;
	};

	/// <summary>
	/// Gets the error message template.
	/// </summary>
	/// <value>The error message template.</value>
	protected abstract string ErrorMessageTemplate { get; }

	/// <summary>
	/// Метод нормализует пользовательский ввод к выходному виду с прибора.
	/// </summary>
	/// <param name="userInput">Пользовательский ввод.</param>
	/// <returns>Выходной сигнал с прибора.</returns>
	protected virtual float Normalize ( float userInput ) => userInput;

	/// <summary>
	/// Нормализует ввод измерения к значению с прибора.
	/// </summary>
	/// <param name="measured">Измеренное значение.</param>
	/// <returns>Prepared measured data..</returns>
	protected virtual float Denormalize ( float measured ) => measured;
}
