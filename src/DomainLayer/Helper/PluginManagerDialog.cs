/*
 * Shows the package manager dialog for the injected content client; a null client is rejected at
 * construction.
 */
using System;
using ContentUpdater;
using PluginUpdaterUI;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Helper;

internal class PluginManagerDialog : IPluginManagerDialog
{
    private readonly IContentClient _client;

    public PluginManagerDialog(IContentClient client)
    {
        _client = client ?? throw new ArgumentNullException(nameof(client));
    }

    /// <summary>
    /// A new dialog module is created on every call.
    /// </summary>
    public bool ShowDialog() => new PackageModule(_client).ShowDialog();
}
