using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Представляет интерфейс для взаимодействия с формой,
    /// запрашивающей ввод пароля.
    /// </summary>
    public interface IPasswordForm
    {
        /// <summary>
        /// Показывает диалоговое окно пароля.
        /// </summary>
        /// <param name="parent">
        /// Родительский контрол, для которого будет отображаться форма
        /// запроса пароля
        /// </param>
        /// <returns>
        /// Если пароль введен верно, то возвращает <see cref="DialogResult.OK"/>,
        /// в противном случае - возвращает <see cref="DialogResult.Cancel"/>.
        /// </returns>
        DialogResult ShowPasswordDialog(IWin32Window parent);

        /// <summary>
        /// Пароль, введенный пользователем.
        /// </summary>
        string UserPassword { get; }
    }
}
