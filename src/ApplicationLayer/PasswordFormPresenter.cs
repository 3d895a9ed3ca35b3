/*
 * Checks and changes a device password for a password form, reporting problems through the
 * injected message service instead of throwing. Both methods first ask the device whether a
 * password matches; a mismatch shows the configured message and yields false. Changing the
 * password then writes the new one to the device as a file over Modbus, authorised with the old
 * one.
 */
using AQteck.MessageBox;
using Owen.ExternalInterfaces;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    ///     Презентер для формы ввода пароля.
    /// </summary>
    public class PasswordFormPresenter
    {
        private readonly Device _device;
        private readonly IShowingMessage _notifyService;
        private readonly string _matchErrorMessage;

        /// <summary>
        ///     Инициализирует новый экземпляр класса.
        /// </summary>
        /// <param name="device">Устройство.</param>
        /// <param name="notifyService">Сервис уведомления ошибок.</param>
        /// <param name="matchErrorMessage">Текст сообщения об ошибке при неверном пароле.</param>
        public PasswordFormPresenter(Device device, IShowingMessage notifyService, string matchErrorMessage)
        {
            _device = device ?? throw new ArgumentNullException(nameof(device));
            _notifyService = notifyService ?? throw new ArgumentNullException(nameof(notifyService));
            // May be null; it is passed unchanged to the message service.
            _matchErrorMessage = matchErrorMessage;
        }

        /// <summary>
        ///     Проверяет, соответствует ли введенный пароль паролю устройства.
        /// </summary>
        /// <param name="password">Пароль.</param>
        public async Task<bool> IsPasswordMatches(string password)
        {
            try
            {
                // CancellationToken.None means the check cannot be cancelled from the form.
                var matches = await _device.IsPasswordMatch(password, CancellationToken.None);

                if (!matches)
                {
                    _notifyService.ShowMessage(_matchErrorMessage, MessageBoxButtons.OK, OwenSystemImages.Exclamation, null, null);
                }

                return matches;
            }
            catch (Exception e)
            {
                // Any exception, including communication errors, is shown with its own text and
                // reported as a mismatch.
                _notifyService.ShowMessage(e.Message, MessageBoxButtons.OK, OwenSystemImages.Exclamation, null, null);
                return false;
            }
        }

        /// <summary>
        ///     Записывает пароль на устройство.
        /// </summary>
        /// <param name="oldPassword">Старый пароль, установленный на устройстве.</param>
        /// <param name="newPassword">Новый пароль.</param>
        public async Task<bool> TryWritePasswordToDevice(string oldPassword, string newPassword)
        {
            try
            {
                // The old password is verified first, so a wrong one never reaches the write.
                var matches = await _device.IsPasswordMatch(oldPassword, CancellationToken.None);
                if (!matches)
                {
                    _notifyService.ShowMessage(_matchErrorMessage, MessageBoxButtons.OK, OwenSystemImages.Exclamation, null, null);
                    return false;
                }

                // The new password is encoded with code page 1251, one byte per character; a null
                // password throws here and is reported as a write failure below.
                var writeStream = new System.IO.MemoryStream(Encoding.GetEncoding(1251).GetBytes(newPassword));

                // password = 16
                await _device.WriteFileByModbus(writeStream, 16, null, oldPassword, CancellationToken.None);

                return true;
            }
            catch (Exception)
            {
                // Any failure in the check or the write shows the generic write failure message,
                // without the exception text.
                _notifyService.ShowMessage(Resources.PasswordWriteFail, MessageBoxButtons.OK, OwenSystemImages.Exclamation, null, null);
                return false;
            }
        }
    }
}
