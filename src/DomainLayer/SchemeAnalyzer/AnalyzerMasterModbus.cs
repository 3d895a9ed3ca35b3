/*
 * Analyzer step that needs the builder facade to be both a master Modbus collection and a
 * series-200 builder facade, throwing InvalidOperationException if either is missing. It then lets
 * each master Modbus entry analyze itself against the series-200 facade.
 */
using System;
using Owen.General.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Interfaces;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    internal sealed class AnalyzerMasterModbus : BaseAnalyzer
    {
        internal override void Analyze(IBuilderFacade buildingFacade)
        {
            var mbFacade = buildingFacade as IMasterModbusCollection;
            if (!(buildingFacade is IMasterModbusCollection)) throw new InvalidOperationException();

            var series200BuilderFacade = buildingFacade as ISeries200BuilderFacade;
            if (series200BuilderFacade == null) throw new InvalidOperationException();

            foreach (var masterModbusInfo in mbFacade.GetMasterModbusCollection())
            {
                masterModbusInfo.Analyze(series200BuilderFacade);
            }
        }
    }
}
