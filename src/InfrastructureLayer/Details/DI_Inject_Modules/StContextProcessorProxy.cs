/*
 * Builds the ST command processor on first use and then reuses it. The first Handle composes a
 * catalog from the ST module folder, exports a LogicCommandProcessor and the event aggregator
 * under the STModule contract, and lets composition fill the imported field. Later calls go
 * straight to the cached Lazy until Reset clears it.
 */
using System.ComponentModel.Composition;
using CommandProcessor;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules
{
    public sealed class StContextProcessorProxy : ICommandProcessor
    {
        private const string ContractName = "STModule";
        private readonly IEventAggregator _eventAggregator;

        [Import]
        private Lazy<ICommandProcessor>? _stContextProcessor;

        public StContextProcessorProxy(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void Reset()
        {
            _stContextProcessor = null;
        }

        public CommandResult Handle(Command command)
        {
            return GetCommandProcessor().Handle(command);
        }

        private ICommandProcessor GetCommandProcessor()
        {
            if (_stContextProcessor != null)
            {
                return _stContextProcessor.Value;
            }

            using var cat = new AggregateCatalog();
            cat.Catalogs.Add(new DirectoryCatalog(OwenLogicFolderPath.STModulePath));
            using var container = new CompositionContainer(cat);
            container.ComposeExportedValue(ContractName, (ICommandProcessor)new LogicCommandProcessor());
            container.ComposeExportedValue(ContractName, _eventAggregator);
            container.ComposeParts(this);

            // If composition leaves the field empty, InvalidOperationException is thrown instead
            // of a null reference.
            return _stContextProcessor?.Value ?? throw new InvalidOperationException();
        }
    }
}
