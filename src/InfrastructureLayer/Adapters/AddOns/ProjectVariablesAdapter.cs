/*
 * Exposes a project's variables to add-ons. CompileProject compiles the first scheme document,
 * passes the shared variable repository to the collecting service and keeps the resulting program.
 * The descriptor getters filter that repository by runtime type. GetIndexVariable needs a
 * completed compile and throws while no program is stored. Device discovery is stopped before
 * compilation and restarted in a finally block, whether or not compilation succeeds.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;

using ApplicationLayer;
using DomainLayer.ContainersVer2;
using global::Owen.ExternalInterfaces;
using global::Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer;
using global::Owen.ProgrammableRelay;
using ProgramRelayFBD.Helper;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ProgramRelayFBD.ApplicationLayer.AddOns;
using ProgramRelayFBD.Models;
using DomainLayer.VariableDescriptors;

/// <summary>
/// Адаптер для рабочей области колонии по созданию делегатов со списком переменных проекта.
/// Реализует интерфейс <see cref="IProjectVariablesHost" />.
/// </summary>
[SuppressMessage("ReSharper", "ClassCannotBeInstantiated")]
internal sealed class ProjectVariablesAdapter : BaseAddOnHost, IProjectVariablesHost
{
    /// <summary>
    /// Holds at most one compiled program, because each successful compile clears the list before
    /// adding its result.
    /// </summary>
    private readonly List<ProgramCode> _programList;
    private readonly CollectCompiledProjectVariablesService _collectCompiledProjectVariables;
    private readonly DomainLayer.IVariableInfoRepository _variableInfoRepository;

    public ProjectVariablesAdapter(FormPresenter mainPresenter) : base(mainPresenter)
    {
        _programList = new List<ProgramCode>();
        _collectCompiledProjectVariables = new CollectCompiledProjectVariablesService();
        // This repository is the one passed to Collect in CompileProjectAsync, so the getters
        // below return whatever it holds at call time.
        _variableInfoRepository = new VariableInfoRepository(null);
    }

    public string GetDeviceName() => _mainPresenter.GetDeviceDescription().Name;

    public IEnumerable<IVariableDescriptor> GetRamVariableDescriptors()
    {
        // OfType matches by runtime type and includes derived types, so each getter returns every
        // entry assignable to its kind.
        return GetVariableDescriptors<VariableInfo>();
    }

    public IEnumerable<IVariableDescriptor> GetOwnNetworkVariableDescriptors()
    {
        return GetVariableDescriptors<NetworkVariableInfo>();
    }

    public IEnumerable<IVariableDescriptor> GetRemoteNetworkVariableDescriptors()
    {
        return GetVariableDescriptors<RemoteNetworkVariableInfo>();
    }

    public IEnumerable<IVariableDescriptor> GetServiceVariableDescriptors()
    {
        return GetVariableDescriptors<ServiceVariableInfo>();
    }

    public int GetIndexVariable(IVariableDescriptor variableDescriptor)
    {
        // An empty list means no compile has finished yet, so there is no program to search.
        if (_programList.Count == 0)
        {
            throw new AddOnException(ProgramRelayFBD.Properties.Resources.ShouldRunCompile);
        }

        // The cast throws InvalidCastException for a descriptor that does not implement
        // IVariableStorage. SingleOrDefault cannot meet two matches here, because the list holds
        // at most one program.
        var find = _programList
            .Select(item => new
            {
                Program = item,
                Variable = ((IVariableStorage)variableDescriptor).GetVariable(item)
            })
            .Where(item => item.Variable != null)
            .SingleOrDefault();

        // Reached when the descriptor yields no variable in the stored program.
        if (find == null)
        {
            throw new InvalidOperationException();
        }

        // Position of the variable among the generator's variables, matched by Id. With ids [5, 9,
        // 12] and variable id 9 the result is 1; an id that is absent gives -1.
        return find.Program.Generator.GetVariables().ToList().FindIndex(item => item.Id == find.Variable.Id);
    }

    /// <summary>
    /// The project lookup and the duplicate-name check run synchronously, so their exceptions
    /// surface from this call rather than through the returned task.
    /// </summary>
    public Task CompileProject()
    {
        // Получаем проект.
        var project = _mainPresenter.GetSchemeDocuments().FirstOrDefault() ?? throw new InvalidOperationException(ProgramRelayFBD.Properties.Resources.ProjectNotDefined);

        CheckVariableNamesUniqueness(project);
        return CompileProjectAsync(project);
    }

    private static void CheckVariableNamesUniqueness(DrawingDocument projectDocument)
    {
        // Names are grouped with the default string comparer, so the match is exact and
        // case-sensitive; for names A, B, A the message lists only "A".
        var duplicateVariablesName = projectDocument.ManagerInfoVariables.GetVariables()
            .GroupBy(item => item.NameVariable)
            .Where(item => item.Count() > 1)
            .Select(item => item.Key)
            .ToArray();

        if (duplicateVariablesName.Length > 0)
        {
            throw new AddOnException(string.Format(ProgramRelayFBD.Properties.Resources.VariablesHaveSameNames, string.Join(Environment.NewLine, duplicateVariablesName)));
        }
    }

    private async Task CompileProjectAsync(DrawingDocument projectDocument)
    {
        // Device discovery is ended before compiling and is resumed in the finally block below.
        await _mainPresenter.EndDiscoveringDevices().WithAggregatedExceptions();

        // The same source supplies the token checked by Collect and is also handed to
        // RunCompilationTask, and it is disposed once the task has finished.
        var compileCancellation = new CancellationTokenSource();
        var belongingSpecification = new VariableBelongsToProjectDocumentSpecification(projectDocument.UniqueId);
        try
        {
            // Получаем основное View проекта.
            var mainView = projectDocument.GetMainView() as DrawingView;

            // Создаём компилятор.
            var compiler = projectDocument.CreateCompiler(mainView, false);

            var result = await _mainPresenter.RunCompilationTask(() =>
                    _collectCompiledProjectVariables.Collect(compiler, _variableInfoRepository,
                        belongingSpecification,
                        compileCancellation.Token), compileCancellation)
                .WithAggregatedExceptions();

            // The stored program is replaced only after a successful collect; an exception keeps
            // the previous program.
            _programList.Clear();
            _programList.Add(result.Program);
        }
        finally
        {
            compileCancellation.Dispose();
            _mainPresenter.BeginDiscoveringDevices();
        }
    }

    private IEnumerable<T> GetVariableDescriptors<T>() where T : BaseVariableInfo
    {
        return _variableInfoRepository.GetAll().OfType<T>();
    }
}
