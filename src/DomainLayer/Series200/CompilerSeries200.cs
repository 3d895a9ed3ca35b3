/*
 * Compiles a Series 200 diagram document into a program item and writes the compiled output to a
 * stream. CompilingAsync casts the current document and the factory-made generator to their Series
 * 200 types, builds a chain of rules, and runs the scheme analyzer, which reports each visited
 * element to the caller and to the rules. The result is wrapped in a builder facade and a
 * compilation-started event is raised. The injected analyzers and the inherited Compiling step
 * then run on a thread-pool task under a process-wide lock. Configuration parameters collect in
 * the inherited list, first from the main form presenter and then from the analyzer.
 */
namespace ProgramRelayFBD.DomainLayer.Series200;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Nevron.Diagram.WinForm;

using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.Analytics;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;

using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Exceptions;

using Owen.Compiling;
using Owen.General;
using Owen.General.Interfaces;

internal sealed class CompilerSeries200 : BaseCompiler
{
    /// <summary>
    /// Static, so the analyze-and-compile section of any two instances never runs at the same time
    /// within the process.
    /// </summary>
    private static readonly object _lock = new();

    private readonly GeneratorBaseFactory _generatorFactory;
    private readonly IEnumerable<BaseAnalyzer> _analyzers;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
    private readonly IDrawingDocumentRepository _drawingDocumentRepo;

    internal CompilerSeries200(
        NDrawingView view,
        DeviceDescription? deviceDescription,
        GeneratorBaseFactory generatorFactory,
        IEnumerable<BaseAnalyzer> analyzers,
        IFormView mainForm,
        IProjectSettingsModelRepository projectSettingsModelRepo,
        IDrawingDocumentRepository drawingDocumentRepo
        )
        : base(view, deviceDescription, mainForm)
    {
        _analyzers = analyzers;
        _projectSettingsModelRepo = projectSettingsModelRepo;
        _drawingDocumentRepo = drawingDocumentRepo;
        // Only the generator factory is null-checked; the other dependencies are stored as given.
        _generatorFactory = generatorFactory ?? throw new ArgumentNullException(nameof(generatorFactory));
    }

    protected override void ResetListErrorElements() => ((DrawingDocument)_document!).ResetListErrorElements();

    public override async Task<ProgramItem?> CompilingAsync(Stream stream, bool isWritingProgram,
        CancellationToken cancellationToken, Action<Element?>? getElement)
    {
        var project = (DrawingDocument)_document!;

        // The factory must return a GeneratorSeries200 for this device description, or the cast
        // throws InvalidCastException.
        var generator = (GeneratorSeries200)_generatorFactory.CreateGenerator(_deviceDescription);

        var generatorLogic = generator.GeneratorLogic;

        // The presenter must implement IConfigurationParameters; it is added before the analyzer's
        // parameters, which sets their order in the list.
        _configParameters.Add((IConfigurationParameters)_mainForm.Presenter);

        var rules = CreateRules(project);

        var analyzer = new DefaultSchemeAnalyzer(project, generatorLogic, _drawingDocumentRepo,
            cancellationToken, rules);

        // Only variables with external references are analyzed. The callback forwards each element
        // to the caller first and then runs the rule chain on it.
        var programItem = await analyzer.CreateProgramAsync(new AnalizeVariablesWithExternalReferencesOnly(
                new VariableWithExternalReferencesOnlySpecification()),
            el =>
            {
                getElement?.Invoke(el);
                rules.Run(el);
            }).WithAggregatedExceptions();

        var buildingFacade = new BuilderFacade(programItem.Program, generator, project.GetVariablesSource());

        _configParameters.AddRange(analyzer.GetConfigParameters());

        // Raised only after the program is built and its parameters are collected, and before the
        // analyzers and the compiler run.
        await DomainEvents
            .RaiseWithDeferredCreationAsync(() => new CompilationStartedEvent(generatorLogic))
            .WithAggregatedExceptions();

        // If the token is already cancelled before the task starts, the body never runs. Inside,
        // cancellation is checked only between analysis and compiling.
        await Task.Factory.StartNew(() =>
        {
            lock (_lock)
            {
                try
                {
                    AnalyzeParts(_analyzers, buildingFacade);

                    cancellationToken.ThrowIfCancellationRequested();

                    Compiling(generator, programItem, stream, cancellationToken);
                }
                catch (InvalidReferenceException ex)
                {
                    AnalyticsFacade.Instance.SendExceptionInfo(ex);
                    // The reference error is reported to analytics and rethrown as a
                    // CompilerException that keeps only the message.
                    throw new CompilerException(ex.Message, default(ClassError));
                }
            }
        }, cancellationToken, TaskCreationOptions.None, TaskScheduler.Default).WithAggregatedExceptions();

        // Reached only when compiling finished without an exception.
        FireCompletedAnalysis(programItem);

        return programItem;
    }

    /// <summary>
    /// With network descriptions the rules are nested as ExclusiveElementRule around
    /// RegisterNetworkVariableRule around SingleNetStorageVariableCheckRule; without them only
    /// ExclusiveElementRule is built.
    /// </summary>
    private BaseRule CreateRules(DrawingDocument project)
    {
        var storages = project.DeviceDescription.Architecture.GetNetworkDescriptions();

        if(storages.Any())
        {
            var storageCounterRule = new SingleNetStorageVariableCheckRule(storages);
            var registerCounterRule = new RegisterNetworkVariableRule(_projectSettingsModelRepo, storageCounterRule);
            return new ExclusiveElementRule(_mainForm, registerCounterRule);
        }
        return new ExclusiveElementRule(_mainForm);
    }

    /// <summary>
    /// Analyzers run in enumeration order on the same facade; the first one that throws stops the
    /// rest.
    /// </summary>
    private static void AnalyzeParts(IEnumerable<BaseAnalyzer> analyzers, IBuilderFacade buildingFacade)
    {
        foreach (var analyzer in analyzers)
        {
            analyzer.Analyze(buildingFacade);
        }
    }
}
