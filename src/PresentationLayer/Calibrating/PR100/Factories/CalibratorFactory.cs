/*
 * Builds a ready-to-run calibrator for a calibration model, choosing a builder from the model's
 * runtime type. Each builder makes a PreCalibrationState from two parameter lists and then
 * assembles one ordered list of (action, user prompt, channel) steps. The state save comes first,
 * then every selected channel's steps in SelectedChannels order, then the state restore. The step
 * list, the model and that same state object all go to Calibrator, so the bracketing save and
 * restore steps are bound to the object the calibrator receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Calibrating.ConductWithDat.Models;
using ProgramRelayFBD.PresentationLayer.Calibrating.ConductWithDat;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models.Current;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models.Resistance;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models.Voltage;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Resistance;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Factories
{
	// ReSharper disable StyleCop.SA1600
	internal static class CalibratorFactory
	{
		public static ICalibrator Create(
			ICalibrationModel model,
			IParametersCommunication communication)
		{
			// The first case whose type matches wins. A null model matches no type pattern and
			// falls to default, where model.GetType() throws NullReferenceException instead of
			// NotSupportedException.
			switch (model)
			{
				case ResistanceCalibrationModel resistanceModel:
					return CreateResistanceCalibrator(resistanceModel, communication);

				case CurrentCalibrationModel currentModel:
					return CreateCurrentCalibrator(currentModel, communication);

				case VoltageCalibrationModel voltageModel:
					return CreateVoltageCalibrator(voltageModel, communication);

				case CdmCalibrationModel cdmModel:
					return CreateCdmCalibrator(cdmModel, communication);

				default:
					throw new NotSupportedException(
						$"{nameof(ICalibrationModel)} realization for {model.GetType()} not supported");
			}
		}

		private static ICalibrator CreateCdmCalibrator(CdmCalibrationModel model, IParametersCommunication communication)
		{
			// PresetCdmParameters is a lazy iterator, so its CDM coefficient list is built only
			// when something enumerates it, not at this call.
			var stateSaver = CreateStateSaver(
				communication,
				PresetCdmParameters(model),
				model);
			// The save step is tagged with channel -1. The restore step added after the loop is
			// tagged int.MaxValue, the same tag the current and voltage steps factories give their
			// coefficient write step.
			var steps = new List<(Action Action, string UserInput, int Channel)>
			{
				(stateSaver.Save, string.Empty, -1),
			};

			foreach (var channel in model.SelectedChannels)
			{
				// Each channel gets two indexers, one per polarity, sized by all analog channels
				// on the device rather than by the selected ones.
				var positiveCdmInputIndexer = new CdmInputIndexer(
					channel,
					model.AllAnalogChannelsOnDevice,
					CdmVoltagePolarity.Positive);
				
				var negativeCdmInputIndexer = new CdmInputIndexer(
					channel,
					model.AllAnalogChannelsOnDevice,
					CdmVoltagePolarity.Negative);
				
				var cdmStepsFactory = new CdmCalibrationStepsFactory(
					model.FilterTime,
					model.TotalChannelsCount,
					channel,
					communication,
					positiveCdmInputIndexer,
					negativeCdmInputIndexer);
				
				// Every channel receives the same point values in the model's order. Here the
				// indexers go through the constructor and the input indexer argument is null.
				steps.AddRange(cdmStepsFactory.CreateSteps(
					channel,
					model.CalibrationPoints.Select(c => c.Value).ToList(),
					null));
			}

			steps.Add((stateSaver.Restore, string.Empty, int.MaxValue));

			return new Calibrator(model, steps, stateSaver);
		}

		private static ICalibrator CreateCurrentCalibrator(ICalibrationModel model, IParametersCommunication communication)
		{
			var channels = model.SelectedChannels.ToList();
			// One index calculator per selected channel is built before the loop and shared by
			// every channel's steps factory. Assigning through the indexer means a repeated
			// channel number overwrites its entry instead of throwing, as Add would.
			var channelToIndex = new Dictionary<int, ICalibrationIndex>();
			foreach (var channel in channels)
			{
				channelToIndex[channel] = new CurrentIndexCalculator(channel);
			}

			// The state saver lists AdC.A, AdC.B and AdC.C at
			// CurrentIndexCalculator(channel).Index, the same names and indices the steps factory
			// writes through channelToIndex.
			var stateSaver = CreateCurrentStateSaver(communication, model);
			var steps = new List<(Action Action, string UserInput, int Channel)>
			{
				(stateSaver.Save, string.Empty, -1),
			};

			foreach (var channel in channels)
			{
				var indexer = new CurrentIndexCalculator(channel);
				var stepsFactory = new CurrentCalibrationStepsFactory(
					model.FilterTime,
					model.TotalChannelsCount,
					channel,
					communication,
					channelToIndex);
				var inputIndexer = new CurrentInputIndexer(
					model.TotalChannelsCount,
					channel);

				// Each call gets its own list from Select().ToList(), so no channel's factory
				// shares a point list with another.
				steps.AddRange(stepsFactory.CreateSteps(
					channel,
					model.CalibrationPoints.Select(c => c.Value).ToList(),
					inputIndexer));
			}

			// Restore is appended after every channel's steps, including each channel's
			// coefficient write.
			steps.Add((stateSaver.Restore, string.Empty, int.MaxValue));

			return new Calibrator(model, steps, stateSaver);
		}

		private static ICalibrator CreateVoltageCalibrator(ICalibrationModel model, IParametersCommunication communication)
		{
			var channels = model.SelectedChannels.ToList();
			var channelToIndex = new Dictionary<int, ICalibrationIndex>();
			foreach (var channel in channels)
			{
				// Same layout as the current builder, but with VoltageIndexCalculator, which
				// CreateVoltageStateSaver also uses for the saved coefficients.
				channelToIndex[channel] = new VoltageIndexCalculator(channel);
			}

			var stateSaver = CreateVoltageStateSaver(communication, model);
			var steps = new List<(Action Action, string UserInput, int Channel)>
			{
				(stateSaver.Save, string.Empty, -1),
			};

			foreach (var channel in model.SelectedChannels)
			{
				var stepsFactory = new VoltageCalibrationStepsFactory(
					model.FilterTime,
					model.TotalChannelsCount,
					channel,
					communication,
					channelToIndex);
				var inputIndexer = new VoltageInputIndexer(
					model.TotalChannelsCount,
					channel);

				steps.AddRange(stepsFactory.CreateSteps(
					channel,
					model.CalibrationPoints.Select(c => c.Value).ToList(),
					inputIndexer));
			}

			steps.Add((stateSaver.Restore, string.Empty, int.MaxValue));

			return new Calibrator(model, steps, stateSaver);
		}

		private static ICalibrator CreateResistanceCalibrator(ResistanceCalibrationModel model, IParametersCommunication communication)
		{
			// Resistance factories take no shared index map; the state saver instead covers the
			// three range indices per channel.
			var stateSaver = CreateResistanceStateSaver(communication, model);
			var steps = new List<(Action Action, string UserInput, int Channel)>
			{
				(stateSaver.Save, string.Empty, -1),
			};

			foreach (var channel in model.SelectedChannels)
			{
				var stepsFactory = new ResistanceCalibrationStepsFactory(
					model.FilterTime,
					model.TotalChannelsCount,
					channel,
					communication);
				var inputIndexer = new ResistanceInputIndexer(
					model.TotalChannelsCount,
					channel);

				steps.AddRange(stepsFactory.CreateSteps(
					channel,
					model.CalibrationPoints.Select(c => c.Value).ToList(),
					inputIndexer));
			}

			steps.Add((stateSaver.Restore, string.Empty, int.MaxValue));

			return new Calibrator(model, steps, stateSaver);
		}

		private static PreCalibrationState CreateCurrentStateSaver(IParametersCommunication communication, ICalibrationModel model)
		{
			// Example: channels 0 and 1 give six entries, AdC.A, AdC.B and AdC.C at each channel's
			// calculated index.
			var onErrorParameters = new List<Parameter>();
			foreach (var channel in model.SelectedChannels)
			{
				var indexer = new CurrentIndexCalculator(channel);
				onErrorParameters.Add(new Parameter("AdC.A", typeof(float), indexer.Index));
				onErrorParameters.Add(new Parameter("AdC.B", typeof(float), indexer.Index));
				onErrorParameters.Add(new Parameter("AdC.C", typeof(float), indexer.Index));
			}

			return CreateStateSaver(
				communication,
				onErrorParameters,
				model);
		}

		private static PreCalibrationState CreateVoltageStateSaver(IParametersCommunication communication, ICalibrationModel model)
		{
			var onErrorParameters = new List<Parameter>();
			foreach (var channel in model.SelectedChannels)
			{
				var indexer = new VoltageIndexCalculator(channel);
				onErrorParameters.Add(new Parameter("AdC.A", typeof(float), indexer.Index));
				onErrorParameters.Add(new Parameter("AdC.B", typeof(float), indexer.Index));
				onErrorParameters.Add(new Parameter("AdC.C", typeof(float), indexer.Index));
			}

			return CreateStateSaver(
				communication,
				onErrorParameters,
				model);
		}

		private static PreCalibrationState CreateResistanceStateSaver(IParametersCommunication communication, ResistanceCalibrationModel model)
		{
			var onErrorParameters = new List<Parameter>();
			foreach (var channel in model.SelectedChannels)
			{
				// Each channel contributes six entries, AdC.d and AdC.E at range indices 0, 1 and
				// 2, so two channels give twelve.
				var indexer1 = new ResistanceIndexCalculator(channel, rangeIndex: 0);
				var indexer2 = new ResistanceIndexCalculator(channel, rangeIndex: 1);
				var indexer3 = new ResistanceIndexCalculator(channel, rangeIndex: 2);

				onErrorParameters.Add(new Parameter("AdC.d", typeof(float), indexer1.Index));
				onErrorParameters.Add(new Parameter("AdC.d", typeof(float), indexer2.Index));
				onErrorParameters.Add(new Parameter("AdC.d", typeof(float), indexer3.Index));

				onErrorParameters.Add(new Parameter("AdC.E", typeof(float), indexer1.Index));
				onErrorParameters.Add(new Parameter("AdC.E", typeof(float), indexer2.Index));
				onErrorParameters.Add(new Parameter("AdC.E", typeof(float), indexer3.Index));
			}

			return CreateStateSaver(
				communication,
				onErrorParameters,
				model);
		}

		/// <summary>
		/// Shared by every calibration kind. The first list holds three settings per channel,
		/// indexed directly by the channel number: in-t and in.m as byte and f.tau as float. The
		/// kind-specific list goes in second. Example: channels 0 and 2 give six entries, the three
		/// settings at index 0 and then at index 2.
		/// </summary>
		private static PreCalibrationState CreateStateSaver(
			IParametersCommunication communication,
			IEnumerable<Parameter> onErrorParameters,
			ICalibrationModel model)
		{
			var parameters = new List<Parameter>();
			foreach (var channel in model.SelectedChannels)
			{
				// Датчики
				parameters.Add(new Parameter("in-t", typeof(byte), channel));

				// Диапазоны очувствления входов
				parameters.Add(new Parameter("in.m", typeof(byte), channel));

				// Время фильтрации
				parameters.Add(new Parameter("f.tau", typeof(float), channel));
			}

			return new PreCalibrationState(
				parameters,
				onErrorParameters,
				communication);
		}

		/// <summary>
		/// Yields twelve entries per channel: CDM.A, CDM.B and CDM.C, each at four indices from
		/// range 0 or 1 combined with positive or negative polarity. Because of yield, the selected
		/// channels are read and the indexers rebuilt every time the sequence is enumerated.
		/// </summary>
		private static IEnumerable<Parameter> PresetCdmParameters(CdmCalibrationModel model)
		{
			foreach (var channel in model.SelectedChannels)
			{
				var coefLowerPositiveIndexer = new CdmCoefficientIndexCalculator(
					channelIndex: channel,
					rangeIndex: 0,
					CdmVoltagePolarity.Positive);
				var coefLowerNegativeIndexer = new CdmCoefficientIndexCalculator(
					channelIndex: channel,
					rangeIndex: 0,
					CdmVoltagePolarity.Negative);
				var coefUpperPositiveIndexer = new CdmCoefficientIndexCalculator(
					channelIndex: channel,
					rangeIndex: 1,
					CdmVoltagePolarity.Positive);
				var coefUpperNegativeIndexer = new CdmCoefficientIndexCalculator(
					channelIndex: channel,
					rangeIndex: 1,
					CdmVoltagePolarity.Negative);
				
				// Within a channel the entries are ordered by coefficient name first, then
				// lower-positive, lower-negative, upper-positive and upper-negative.
				yield return new Parameter(
					"CDM.A",
					typeof(float),
					coefLowerPositiveIndexer.Index);
				
				yield return new Parameter(
					"CDM.A",
					typeof(float),
					coefLowerNegativeIndexer.Index);
				
				yield return new Parameter(
					"CDM.A",
					typeof(float),
					coefUpperPositiveIndexer.Index);
				
				yield return new Parameter(
					"CDM.A",
					typeof(float),
					coefUpperNegativeIndexer.Index);

				yield return new Parameter(
					"CDM.B",
					typeof(float),
					coefLowerPositiveIndexer.Index);
				
				yield return new Parameter(
					"CDM.B",
					typeof(float),
					coefLowerNegativeIndexer.Index);
				
				yield return new Parameter(
					"CDM.B",
					typeof(float),
					coefUpperPositiveIndexer.Index);
				
				yield return new Parameter(
					"CDM.B",
					typeof(float),
					coefUpperNegativeIndexer.Index);

				yield return new Parameter(
					"CDM.C",
					typeof(float),
					coefLowerPositiveIndexer.Index);
				
				yield return new Parameter(
					"CDM.C",
					typeof(float),
					coefLowerNegativeIndexer.Index);
				
				yield return new Parameter(
					"CDM.C",
					typeof(float),
					coefUpperPositiveIndexer.Index);
				
				yield return new Parameter(
					"CDM.C",
					typeof(float),
					coefUpperNegativeIndexer.Index);
			}
		}
	}
}
