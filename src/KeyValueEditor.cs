/*
 * Picks a key file for the property and returns its name without extension. If the key folder is
 * missing or empty, the user is asked whether to create a key. On yes, the result of the
 * presenter's CreateKeyFile is returned; otherwise the old value stays. When keys exist, a file
 * dialog opens in that folder, and the chosen file's name becomes the new value.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.PresentationLayer;

namespace ProgramRelayFBD
{
    public sealed class KeyValueEditor : DialogEditor
    {
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="provider" /> parameter or the <paramref name="value" /> parameter is null.</exception>
        /// <exception cref="T:System.ArgumentException">The value of the <paramref name="value" /> parameter is not valid for the <see cref="P:System.ComponentModel.PropertyDescriptor.PropertyType" /> of this <see cref="T:System.ComponentModel.TypeConverter" />.</exception>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (provider == null)
                throw new ArgumentNullException(nameof(provider));

            // First throws InvalidOperationException when no Form1 is open.
            var owner = Application.OpenForms
                .OfType<Form1>()
                .First();
            var formPresenter = owner.Presenter;

            if (provider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService)
            {
                var projectKeysPath = Brand.Current.ProjectKeysPath;

                // A missing folder and a folder with no files of any extension both count as
                // having no keys.
                if (!Directory.Exists(projectKeysPath) || !Directory.EnumerateFiles(projectKeysPath).Any())
                {
                    if (MessageBoxEx.Show(
                        Properties.Resources.KeyFileNotCreated,
                        Brand.Current.AppTitle,
                        MessageBoxButtons.YesNo,
                        OwenSystemImages.Information,
                        owner) == DialogResult.Yes)
                    {
                        // Returned directly, without the base EditValue call.
                        return formPresenter.CreateKeyFile(owner);
                    }

                    return value;
                }

                // The current value is proposed as the file name; a null value becomes an empty
                // name.
                var openFileDialog = new OpenFileDialog
                {
                    Title = Properties.Resources.ShouldSelectKeyFile,
                    FileName = (value ?? string.Empty).ToString(),
                    InitialDirectory = projectKeysPath,
                    Filter = Properties.Resources.KeyFiles + @" (*.olkey)|*.olkey|" + Properties.Resources.String15 + @" (*.*)|*.*",
                    FilterIndex = 1,
                    RestoreDirectory = true
                };
                using (openFileDialog)
                {
                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                        value = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
                }
            }
            return base.EditValue(context, provider, value);
        }
    }
}
