using System.Windows.Forms;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    /// <summary>
    /// Интерфейс страниц для окна
    /// <see cref="PresentationLayer.Views.ProjectPropertiesView"/>
    /// </summary>
    public partial interface IProjectPropertyPage : IView
    {
        /// <summary>
        /// Вызывается при нажатии на кнопку "Ok".
        /// </summary>
        void OnOk();

        /// <summary>
        /// Возвращает ошибку на странице.
        /// </summary>
        /// <returns>
        /// Строку с информацией об ошибке или <see langword="null"/>.
        /// </returns>
        string? GetError();
    }
}
