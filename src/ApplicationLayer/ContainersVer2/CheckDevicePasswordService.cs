/*
 * Resolves and changes the password that protects writing to a device, keeping passwords per
 * serial number in a repository. A stored password is tried against the device first. If it fails,
 * the user enters a new one in a dialog, and that one is stored. Replacing a password verifies the
 * old one, writes the new one to the device, then stores it.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public sealed class CheckDevicePasswordService : ICheckDevicePasswordService
{
    private readonly IDevicesPasswordRepository _devicesPasswordRepository;
    private readonly IDevicesPasswordFactory _devicesPasswordFactory;
    private readonly IWriteFileByModbusService _writeFileByModbus;

    public CheckDevicePasswordService(IDevicesPasswordRepository devicesPasswordRepository,
        IDevicesPasswordFactory devicesPasswordFactory, IWriteFileByModbusService writeFileByModbus)
    {
        _devicesPasswordRepository = devicesPasswordRepository;
        _devicesPasswordFactory = devicesPasswordFactory;
        _writeFileByModbus = writeFileByModbus;
    }

    public Task<bool> CheckDevicePassword(string password, IDevice device, CancellationToken token)
    {
        return _writeFileByModbus.CheckDevicePassword(password, device, token);
    }

    public async Task<string> GetPasswordFromRepositoryIfExistOrFromUser(IDevice device, IWin32Window owner, CancellationToken token)
    {
        // A device with no stored password is tried with an empty string.
        var password = _devicesPasswordRepository.LoadPasswordBySerialNumber(device.SerialNumber) ?? string.Empty;

        if (await CheckDevicePassword(password, device, token).WithAggregatedExceptions())
        {
            return password;
        }

        var matchErrorMessage = Resources.WrongPasswordBold + Environment.NewLine + Environment.NewLine + Resources.ProgramWriteFailPasswordDoNotMatch;

        // The password entered here is stored without being checked against the device. Cancelling
        // the dialog throws OperationCanceledException and leaves the repository unchanged.
        password = CreateNewPassword(matchErrorMessage, owner);

        _devicesPasswordRepository.StorePassword(device.SerialNumber, password);

        return password;
    }

    public async Task ReplaceDevicePassword(Device device, string newPassword, string oldPassword, CancellationToken token = default)
    {
        // A wrong old password throws CryptographicException before anything is written.
        if (!await CheckDevicePassword(oldPassword, device, token))
        {
            throw new CryptographicException();
        }

        // The new password is encoded with code page 1251 and written as file 0x10, authorised by
        // the old password.
        using var stream = new System.IO.MemoryStream(Encoding.GetEncoding(1251).GetBytes(newPassword));
        await device.WriteFileByModbus(stream, 0x10, progressReporter: null, password: oldPassword, token: token);
        // Stored only after the write completes, so a failed write keeps the previously stored
        // password.
        _devicesPasswordRepository.StorePassword(device.SerialNumber, newPassword);
    }

    public void CreateNewPassword(Device device, string matchErrorMessage, IWin32Window owner)
    {
        _devicesPasswordRepository.StorePassword(device.SerialNumber,
            CreateNewPassword(matchErrorMessage, owner));
    }

    private string CreateNewPassword(string matchErrorMessage, IWin32Window owner)
    {
        using (var passwordForm = _devicesPasswordFactory.CreatePasswordMatchForm(matchErrorMessage))
        {
            // Any result other than OK cancels the whole operation, and the form is disposed
            // either way.
            if (passwordForm.ShowPasswordDialog(owner) != DialogResult.OK)
            {
                throw new OperationCanceledException();
            }

            return passwordForm.UserPassword;
        }
    }
}
