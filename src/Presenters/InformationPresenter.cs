using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// Представитель окна "Информация об устройстве": читает сведения о подключённом приборе и выгружает их в проект.
    /// </summary>
    internal sealed class InformationPresenter
    {
        private readonly IFormView _view;
        private readonly IReadDeviceInformationService _service;

        public InformationPresenter(IFormView view, IReadDeviceInformationService service)
        {
            _view = view ?? throw new ArgumentNullException(nameof(view));
            _service = service ?? throw new ArgumentNullException(nameof(service));
        }

        /// <summary>
        /// Изображение устройства.
        /// </summary>
        public Image Image => _service.Image;

        /// <summary>
        /// Доступен ли экспорт информации в проект.
        /// </summary>
        public bool IsExportEnabled => _service.IsExportEnabled;

        /// <summary>
        /// Читает сведения об устройстве; при ошибке показывает её и возвращает пустой список.
        /// </summary>
        public async Task<IReadOnlyList<string>> ReadInformationAsync(IWin32Window owner)
        {
            try
            {
                return (await _service.GetDeviceInformation()).ToList();
            }
            catch (Exception e)
            {
                MessageBoxEx.Show(e.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
                    OwenSystemImages.Exclamation, owner ?? _view.Window);
                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// Выгружает сведения об устройстве в проект; при ошибке показывает её.
        /// </summary>
        public void ExportToProject(IWin32Window owner)
        {
            try
            {
                _service.ExportToProject();
            }
            catch (Exception e)
            {
                MessageBoxEx.Show(e.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
                    OwenSystemImages.Exclamation, owner ?? _view.Window);
            }
        }
    }
}
