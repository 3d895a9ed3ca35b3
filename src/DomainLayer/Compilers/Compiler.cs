/*
 * Compiles the drawing document for its device. It creates a generator, analyses the scheme into a
 * ProgramItem, writes the compiled code to the stream and then raises CompletedAnalysis. The
 * analysis rule chain depends on whether the device architecture describes any networks. The
 * presenter and the analyzer's configuration parameters are appended to the base list, which
 * GetConfigurationParameters reads back.
 */
using Nevron.Diagram.WinForm;
using Nevron.Dom;

using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.DomainLayer.Compilers
{
    public sealed class Compiler : BaseCompiler
    {
        private readonly GeneratorBaseFactory _generatorFactory;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;

        public Compiler(DrawingView drawingView,
                        DeviceDescription deviceDescription,
                        GeneratorBaseFactory generatorFactory,
                        IFormView mainForm,
                        IProjectSettingsModelRepository projectSettingsModelRepo,
                        IDrawingDocumentRepository drawingDocumentRepo)
            : base(drawingView, deviceDescription, mainForm)
        {
            _generatorFactory = generatorFactory ?? throw new ArgumentNullException(nameof(generatorFactory));
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _drawingDocumentRepo = drawingDocumentRepo;
        }

        protected override void ResetListErrorElements()
        {
            ((DrawingDocument)_document).ResetListErrorElements();
        }

        public override async Task<ProgramItem> CompilingAsync(Stream stream, bool isWritingProgram, CancellationToken cancellationToken, Action<Element>? callback)
        {
            DrawingDocument project = (DrawingDocument)_document;
            Generator generator = _generatorFactory.CreateGenerator(_deviceDescription);
            // The presenter is appended on each call; GetConfigurationParameters uses Union, so
            // repeated entries are dropped when it is enumerated.
            _configParameters.Add(_mainForm.Presenter);
            DefaultSchemeAnalyzer analyzer = new(project, generator, _drawingDocumentRepo, cancellationToken, CreateRules(project));
            // Only variables that have external references are analysed; the second constructor
            // argument is left at its default.
            var condition = new AnalizeVariablesWithExternalReferencesOnly(new VariableWithExternalReferencesOnlySpecification(), default);
            ProgramItem result = await analyzer.CreateProgramAsync(condition,callback).WithAggregatedExceptions();
            // Parameters found by the analyzer are added after analysis and before code
            // generation.
            _configParameters.AddRange(analyzer.GetConfigParameters());
            Compiling(generator, result, stream, cancellationToken);
            FireCompletedAnalysis(result);
            return result;
        }

        private BaseRule CreateRules(DrawingDocument project)
        {
            var networkDescriptions = project.DeviceDescription.Architecture.GetNetworkDescriptions();
            // When networks exist, the exclusive-element rule is chained to network-variable
            // registration and a separated-storage check. Otherwise, only the exclusive-element
            // rule applies.
            if (networkDescriptions.Any())
            {
                var separatedNetStorageVariableCheckRule = new SeparatedNetStorageVariableCheckRule(networkDescriptions, null);
                var registerNetworkVariableRule = new RegisterNetworkVariableRule(_projectSettingsModelRepo, separatedNetStorageVariableCheckRule);
                return new ExclusiveElementRule(_mainForm, registerNetworkVariableRule);
            }
            return new ExclusiveElementRule(_mainForm);

        }
    }
}
