/*
 * Password dialog shown over a parent window; dispose it after reading the entered password.
 */
using System;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IPasswordForm : IDisposable
{
    string UserPassword { get; }
    DialogResult ShowPasswordDialog(IWin32Window parent);
}
