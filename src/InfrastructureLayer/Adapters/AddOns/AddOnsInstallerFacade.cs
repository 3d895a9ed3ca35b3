using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns
{
    /// <summary>
    /// Обертка над <see cref="IAddOnsInstaller"/>.
    /// </summary>
    public sealed class AddOnsInstallerFacade : IAddOnsInstallerFacade
    {
        /// <summary>
        /// Every call is passed straight on to this installer; the facade adds no state of its own.
        /// </summary>
        private readonly IAddOnsInstaller _addOnsInstaller;

        /// <summary>
        /// Создает экземпляр <see cref="AddOnsInstallerFacade"/>.
        /// </summary>
        /// <param name="addOnsInstaller">Загрузчик плагинов.</param>
        public AddOnsInstallerFacade(IAddOnsInstaller addOnsInstaller)
        {
            _addOnsInstaller = addOnsInstaller;
        }

        /// <inheritdoc/>
        public IDisposable CreateWaitCursor()
        {
            // The caller owns the returned cursor and must dispose it to restore the normal
            // cursor.
            return new WaitCursor();
        }

        /// <summary>
        /// Загружает установленные плагины асинхронно.
        /// </summary>
        /// <param name="compositionContainer">Контейнер для хранения плагинов..</param>
        /// <param name="owner">Владелец окна.</param>
        internal Task<IEnumerable<NCommand>> LoadCommandFromAddons(CompositionContainer compositionContainer, IWin32Window owner)
        {
            // The task is returned without awaiting it, so load failures show up only when the
            // caller awaits it.
            return _addOnsInstaller.LoadDeviceAddOns(compositionContainer, owner);
        }
    }
}
