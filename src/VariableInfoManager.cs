/*
 * Holds the program's variable infos in a repository and serves them by unique id, including the
 * real variable for a given program. Adding raises VariablesInfoAdded and attaches a handler to
 * each variable's ReferencesChanged; removing raises VariableInfoRemoved and detaches it. That
 * handler marks the user program for update and signals ModifiedService when the service provider
 * offers one. Dispose only detaches the handlers and leaves the repository content in place.
 */
using System.Runtime.Versioning;

using AQteck.MessageBox;

using Nevron.Dom;

using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD;

[SupportedOSPlatform("windows")]
public sealed class VariableInfoManager : IVariableSource, IVariableManager, IDisposable
{
    public event Action<object, Guid>? VariableInfoRemoved;
    public event Action<object, IEnumerable<Guid>>? VariablesInfoAdded;

    private readonly IUpdateUserProgramService _updateUserProgram;
    private readonly IVariableInfoRepository _variableInfoRepository;
    private readonly INServiceProvider _serviceProvider;

    public VariableInfoManager(
        IUpdateUserProgramService updateService,
        IVariableInfoRepository variableInfoRepository,
        INServiceProvider serviceProvider)
    {
        _updateUserProgram = updateService;
        _variableInfoRepository = variableInfoRepository;
        _serviceProvider = serviceProvider;
    }

    #region IVariableSource implements

    public BaseVariable? GetVariable(Guid idVariable, ProgramCode program)
    {
        return _variableInfoRepository.GetByUniqueId(idVariable)?.GetRealVariable(program);
    }

    public IVariableDescriptor? GetVariableDescriptor(Guid idVariable)
    {
        return _variableInfoRepository.GetByUniqueId(idVariable);
    }

    #endregion

    public void Add(BaseVariableInfo variableInfo)
    {
        _variableInfoRepository.Add(variableInfo);
        // The added event is raised before the handler is attached. A reference change made by a
        // VariablesInfoAdded subscriber therefore does not mark the program for update.
        VariablesInfoAdded?.Invoke(this, new List<Guid>{variableInfo.UniqueId});

        variableInfo.ReferencesChanged += OnVariableInfoReferencesChanged;
    }

    private void OnVariableInfoReferencesChanged(object? sender, EventArgs eventArgs)
    {
        _updateUserProgram.SetNeedUpdateProgram();
        var modifiedService = (ModifiedService?)_serviceProvider.GetServiceOfType(typeof(ModifiedService));
        modifiedService?.Signal();
    }

    public void Clear()
    {
        // ToArray takes a snapshot because Remove changes the repository while it is being walked.
        foreach (var variableInfo in _variableInfoRepository.GetAll().ToArray())
        {
            Remove(variableInfo);
        }
    }

    internal void AddRange(IEnumerable<BaseVariableInfo> variableInfos)
    {
        // A list passed in is used as is; any other sequence is materialised once so it is not
        // enumerated twice.
        var variableInfosList = variableInfos as IList<BaseVariableInfo> ?? variableInfos.ToList();
        foreach (var variableInfo in variableInfosList)
        {
            _variableInfoRepository.Add(variableInfo);

            variableInfo.ReferencesChanged += OnVariableInfoReferencesChanged;
        }

        // Subscribers get one event with all ids in input order, not one event per variable. An
        // empty input still raises it with an empty list.
        VariablesInfoAdded?.Invoke(this,
            new List<Guid>(variableInfosList.Select(var => var.UniqueId)));
    }

    /// <summary>
    /// Удаление переменной по уникальному идентификатору.
    /// </summary>
    /// <param name="variableId"> Уникальный идентификатор переменной.</param>
    public bool RemoveByUniqueId(Guid variableId)
    {
        BaseVariableInfo? variable = _variableInfoRepository.GetByUniqueId(variableId);
        return variable is not null && Remove(variable);
    }

    public bool Remove(BaseVariableInfo infoVariable)
    {
        // A variable the repository does not hold is ignored: no event is raised, no handler is
        // detached, and the method returns false.
        if (!_variableInfoRepository.Remove(infoVariable))
        {
            return false;
        }

        FireVariableInfoRemoved(infoVariable.UniqueId);
        infoVariable.ReferencesChanged -= OnVariableInfoReferencesChanged;
        return true;
    }

    public IEnumerable<BaseVariableInfo> GetVariables(Func<BaseVariableInfo, bool>? filter = null)
    {
        // This is an iterator, so the repository is read and the filter applied only as the caller
        // enumerates. A null filter returns every variable.
        foreach (var item in _variableInfoRepository.GetAll().Where(item => filter is null || filter(item)))
        {
            yield return item;
        }
    }

    private void FireVariableInfoRemoved(Guid variableInfoId)
    {
        VariableInfoRemoved?.Invoke(this, variableInfoId);
    }

    public bool IsUsed(Guid variableId)
    {
        var descriptor = GetVariableDescriptor(variableId);
        if (descriptor is null)
        {
            // An unknown id is reported as an argument error rather than returning false.
            throw
                new ArgumentNullException(nameof(variableId),
                    string.Format(Resources.VariableIdDoesNotExistInCollection, variableId));
        }

        // Whether the variable counts as used is decided by the shared any-reference
        // specification.
        return VariableWithAnyReferenceSpecification.Instance.IsSatisfied(descriptor);
    }

    public void Dispose()
    {
        foreach (var infoVariable in _variableInfoRepository.GetAll())
        {
            infoVariable.ReferencesChanged -= OnVariableInfoReferencesChanged;
        }
    }
}
