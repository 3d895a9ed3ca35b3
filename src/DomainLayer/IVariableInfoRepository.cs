namespace ProgramRelayFBD.DomainLayer;

/// <summary>
/// Keeps the variables of the project, addressed by unique id.
/// </summary>
public interface IVariableInfoRepository
{
    /// <summary>
    /// Get variable by unique id.
    /// </summary>
    /// <param name="uniqueId">Unique Id</param>
    /// <returns>Variable is finded by unique id. If variable is not found then return NULL.</returns>
    BaseVariableInfo GetByUniqueId(Guid uniqueId);

    /// <summary>
    /// Add variable to repository.
    /// </summary>
    /// <param name="variableInfo">Variable</param>
    void Add(BaseVariableInfo variableInfo);

    /// <summary>
    /// Get all variables.
    /// </summary>
    /// <returns>Collection of saved variables.</returns>
    IEnumerable<BaseVariableInfo> GetAll();

    /// <summary>
    /// Remove variable.
    /// </summary>
    /// <param name="variableInfo">Variable to remove.</param>
    /// <returns>False - if variable is not found in repository. True - otherwise.</returns>
    bool Remove(BaseVariableInfo variableInfo);

    /// <summary>
    /// Clear repository.
    /// </summary>
    void Clear();
}
