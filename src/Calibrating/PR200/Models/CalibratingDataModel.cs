/*
 * Builds the parameter table that calibration reads and writes for one device. The constructor
 * creates five groups keyed by parameter name, each holding one Parameter per analog input. It
 * also adds a group with one Parameter per analog output, and every entry carries its input or
 * output number as its index. Because position in each array equals that number, callers can fetch
 * the entry for channel n as group[n].
 */
using System.Collections.Generic;
using ProgramRelayFBD.Properties;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Calibrating.PR200.Models
{
    //Только заполняет список параметров
    public sealed class CalibratingDataModel : IParameterCollection
    {
        #region Fields

        private readonly DeviceDescription _deviceDescription;
        private bool _wasDeviceLogicEnabled;
        private readonly Dictionary<string, Parameter[]> _parameters = new Dictionary<string, Parameter[]>();

        #endregion

        #region Properties

        public bool WasDeviceLogicEnabled
        {
            get { return _wasDeviceLogicEnabled; }
            set { _wasDeviceLogicEnabled = value; }
        }

        public Dictionary<string, Parameter[]> Parameters
        {
            get { return _parameters; }
        }

        #endregion

        #region Constructors

        public CalibratingDataModel(DeviceDescription deviceDescription)
        {
            _deviceDescription = deviceDescription;

            List<Parameter> timeFiltersList = new List<Parameter>(),
                            tempTypesList = new List<Parameter>(),
                            tempLowBoundsList = new List<Parameter>(),
                            tempHighBoundsList = new List<Parameter>(),
                            tempRangesList = new List<Parameter>();

            // Input j gets the entry at position j in every group; WriteTimeFilter and
            // RestoreDeviceParameters rely on this when they index the "f.tau" group by channel.
            for (int j = 0; j < deviceDescription.GetAnalogInputCount(); j++)
            {
                timeFiltersList.Add(new Parameter("f.tau", typeof (float), j, Resources.String277, false));
                tempTypesList.Add(new Parameter("in-t", typeof (byte), j, Resources.String618, false));
                tempLowBoundsList.Add(new Parameter("Ain.L", typeof (float), j, Resources.String619, false));
                tempHighBoundsList.Add(new Parameter("Ain.H", typeof(float), j, Resources.String620, false));
                tempRangesList.Add(new Parameter("in.m", typeof(byte), j, Resources.String639, false));
            }

            // Keys are assigned with the indexer, so assigning an existing key replaces its group
            // rather than throwing.
            _parameters["f.tau"] = timeFiltersList.ToArray();
            _parameters["in-t"] = tempTypesList.ToArray();
            _parameters["Ain.L"] = tempLowBoundsList.ToArray();
            _parameters["Ain.H"] = tempHighBoundsList.ToArray();
            _parameters["in.m"] = tempRangesList.ToArray();

            List<Parameter> outputModesList = new List<Parameter>();
            // With no analog outputs the "pou" group is still added, as an empty array.
            for (int j = 0; j < _deviceDescription.GetAnalogOutputCount(); j++)
            {
                outputModesList.Add(new Parameter("pou", typeof(TypeOutputEnum), j, Resources.String278, false));
            }
            _parameters["pou"] = outputModesList.ToArray();
            
        }

        #endregion

        internal DeviceDescription GetDeviceDescription()
        {
            return _deviceDescription;
        }
    }
}
