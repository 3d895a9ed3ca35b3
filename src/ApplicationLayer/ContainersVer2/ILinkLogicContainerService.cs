using System.Collections.Generic;
using Owen.DeviceContainersVer2;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Сервис для линковки логического контейнера.
/// </summary>
public interface ILinkLogicContainerService
{
    /// <summary>
    /// Произвести линковку с простой контейнерной переменной по типу <see cref="BaseVariable"/>.
    /// </summary>
    /// <param name="variable">Контейнерная переменная для линковки.</param>
    /// <param name="references">Список ссылок.</param>
    /// <param name="generateVariableNameService">Сервис для создания имен переменных.</param>
    /// <param name="linksNode">Узел связей для добавления новых линков.</param>
    void LinkWithSimpleContainerByStandardVariable(BaseVariable variable,
        IEnumerable<VariableReferenceFromContainer> references, GenerateVariableNameService generateVariableNameService,
        DescriptionItem linksNode);

    /// <summary>
    /// Произвести линковку с простой контейнерной переменной по типу <see cref="BaseReferenceToVariableDescriptor"/>.
    /// </summary>
    /// <param name="variable">Контейнерная переменная для линковки.</param>
    /// <param name="references">Список ссылок.</param>
    /// <param name="generateVariableNameService">Сервис для создания имен переменных.</param>
    /// <param name="linksNode">Узел связей для добавления новых линков.</param>
    void LinkByNetworkVariable(BaseVariable variable, IEnumerable<BaseReferenceToVariableDescriptor> references,
        GenerateVariableNameService generateVariableNameService, DescriptionItem linksNode);

    /// <summary>
    /// Произвести линковку с выходной контейнерной переменной.
    /// </summary>
    /// <param name="logicContainerInputVariable">Выходная переменная от MasterContainer (в реальности: входная переменная от LogicContainer).</param>
    /// <param name="remoteVariable">Дочерняя переменная в LogicContainer.</param>
    /// <param name="generateVariableNameService">Сервис для создания имен переменных.</param>
    /// <param name="linksNode">Узел связей для добавления новых линков.</param>
    /// <param name="masterContainerNodeRepository">Репозиторий с <see cref="MasterContainerNode"/>.</param>
    void LinkWithOutputMasterContainer(BaseVariable logicContainerInputVariable, BaseVariable remoteVariable,
        GenerateVariableNameService generateVariableNameService, DescriptionItem linksNode,
        IMasterContainerNodeRepository masterContainerNodeRepository);

    /// <summary>
    /// Произвести линковку с входной контейнерной переменной.
    /// </summary>
    /// <param name="logicContainerOutputVariable">Входная переменная от MasterContainer (в реальности: выходная переменная от LogicContainer).</param>
    /// <param name="remoteVariable">Дочерняя переменная в LogicContainer.</param>
    /// <param name="generateVariableNameService">Сервис для создания имен переменных.</param>
    /// <param name="linksNode">Узел связей для добавления новых линков.</param>
    /// <param name="masterContainerNodeRepository">Репозиторий с <see cref="MasterContainerNode"/>.</param>
    void LinkWithInputMasterContainer(BaseVariable logicContainerOutputVariable, BaseVariable remoteVariable,
        GenerateVariableNameService generateVariableNameService, DescriptionItem linksNode,
        IMasterContainerNodeRepository masterContainerNodeRepository);
}
