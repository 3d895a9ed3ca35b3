// Stand-in for the add-on updater's window (PluginUpdaterUI): lists the configured packages and whether each is installed; it changes none.
using ContentUpdater;

namespace PluginUpdaterUI
{
    public sealed class PackageModule
    {
        private readonly IContentClient _client;

        public PackageModule(IContentClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Shows the packages; true when a change made in the window needs the program's restart, never here.
        /// </summary>
        public bool ShowDialog()
        {
            var installed = new HashSet<string>(_client.InstalledPackages().Result.Select(p => p.Id));
            using var form = new Form { Text = "Add-ons", Width = 400, Height = 300, StartPosition = FormStartPosition.CenterParent };
            var list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            list.Columns.Add("Package", 250);
            list.Columns.Add("Installed", 100);
            foreach (var package in _client.Configuration.Packages)
                list.Items.Add(new ListViewItem(new[] { package.Id, installed.Contains(package.Id) ? "yes" : "no" }));
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            form.Controls.Add(list);
            form.Controls.Add(ok);
            form.AcceptButton = ok;
            form.ShowDialog();
            return false;
        }
    }
}
