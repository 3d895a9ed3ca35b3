/*
 * Gives subclasses a shared iterator for variables table pages. It yields RAM variables first,
 * then an optional service page. For any drawing that is not exactly a Macro, it then yields one
 * page per RS-485 device option group, ordered by slot. Subclasses supply the page factory through
 * Create, and the presenter supplies the device options and the sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Owen.ExternalInterfaces.Interfaces;

using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.SchemeEditor
{
    /// <summary>
    /// Представляет базовый класс фабрики, с помощью которой создаются страницы таблицы переменных
    /// </summary>
    public abstract class BaseTablePagesFactory : ITablePagesFactory
    {
        /// <summary>
        /// Used only to build the DocumentVariablesController for network pages. It is required to
        /// be non-null, while MainPresenter is not checked.
        /// </summary>
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

        /// <inheritdoc />
        public abstract IEnumerable<IVariablesTablePage> Create(DrawingDocument drawing);

        /// <summary>
        /// Возвращает команды, соответствующие командам формы
        /// </summary>
        public FormPresenter MainPresenter { get; }

        protected BaseTablePagesFactory(FormPresenter mainPresenter,
            IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            _projectSettingsModelRepo = projectSettingsModelRepo ?? throw new ArgumentNullException(nameof(projectSettingsModelRepo));
            MainPresenter = mainPresenter;
        }

        /// <summary>
        /// Возвращает набор страниц таблицы документа
        /// </summary>
        /// <param name="pagesFactory">Фабрика страниц</param>
        /// <param name="drawing">Рабочий документ</param>
        /// <param name="isSelectedModeOnly">Значение, указывающее, что в рабочую таблицу необходимо добавлять только выделение</param>
        /// <returns>Список страниц</returns>
        protected IEnumerable<IVariablesTablePage> GetStandartPageCollection(IVariablePageFactory pagesFactory,
            DrawingDocument drawing, bool isSelectedModeOnly)
        {
            // The selection-only flag reaches the RAM and network pages; the service page is
            // always created with true.
            var mode = isSelectedModeOnly ? VariablePageMode.SelectOnly : VariablePageMode.Default; 
            // Because this is an iterator, nothing runs until the result is enumerated, and each
            // enumeration calls the factory again and yields new page objects.
            yield return pagesFactory.CreateRamVariablesPage(DataGridDefaultBehavior.Instance, mode);
            var servicePage = pagesFactory.CreateServiceVariablesPage(true);
            if (servicePage != null)
            {
                yield return servicePage;
            }
            // The exact type test stops only for Macro itself; a drawing whose type derives from
            // Macro goes on to the network pages.
            if (drawing.GetType() == typeof(Macro))
            {
                yield break;
            }
            
            var variablesController =
                new DocumentVariablesController(drawing.ManagerInfoVariables, _projectSettingsModelRepo);
            var networkDefaultBehavior = new NetworkDataGridDefaultBehavior(drawing.DeviceDescription.Architecture.GetNetworkDescriptions());
            
            // Each option group must have at least one entry, since Value[0] is read. A group
            // whose first entry is in Client mode gets a network page built from that entry alone;
            // any other mode gets a remote network page built from the slot key and the whole
            // group.
            foreach (var page in MainPresenter.SortToSlotNumber(MainPresenter.GetDeviceOptions<IRs485DeviceInfo>())
                         .Select(item => item.Value[0].Mode == Owen.ExternalInterfaces.Rs485Mode.Client
                             ? pagesFactory.CreateNetworkVariablesPage(networkDefaultBehavior, item.Value[0], variablesController, mode)
                             : pagesFactory.CreateRemoteNetworkVaraiblesPage(DataGridDefaultBehavior.Instance, item.Key,
                                 item.Value, variablesController, mode)))
            {
                yield return page;
            }
        }
    }
}
