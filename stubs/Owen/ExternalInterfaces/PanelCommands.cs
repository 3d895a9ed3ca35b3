// Stand-in for the maker's panel that shows a toolbar of commands above a content control (Owen.ExternalInterfaces).
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace Owen.ExternalInterfaces
{
    /// <summary>A panel with a toolbar docked at its top and a content control filling the rest.</summary>
    public class PanelCommands : Panel
    {
        private NToolbar _toolbar;
        private Control _content;

        public Color BorderColor { get; set; }

        /// <summary>The toolbar whose commands act on the content.</summary>
        public NToolbar Toolbar
        {
            get => _toolbar;
            set
            {
                if (_toolbar != null) Controls.Remove(_toolbar);
                _toolbar = value;
                if (_toolbar == null) return;
                _toolbar.Dock = DockStyle.Top;
                Controls.Add(_toolbar);
                _content?.BringToFront();
            }
        }

        /// <summary>The control the panel shows under its toolbar.</summary>
        public Control Content
        {
            get => _content;
            set
            {
                if (_content != null) Controls.Remove(_content);
                _content = value;
                if (_content == null) return;
                _content.Dock = DockStyle.Fill;
                Controls.Add(_content);
                _content.BringToFront();
            }
        }

        /// <summary>The panel whose toolbar holds the command (directly or in a drop-down), or null.</summary>
        public static PanelCommands GetPanelCommands(NCommand command)
        {
            var owner = command?.Owner;
            while (owner is NCommand parent)
            {
                owner = parent.Owner;
            }
            for (var control = owner as Control; control != null; control = control.Parent)
            {
                if (control is PanelCommands panel) return panel;
            }
            return null;
        }
    }

    /// <summary>Finds the panel of a command.</summary>
    public static class PanelCommandsExtensions
    {
        public static PanelCommands GetPanelCommands(this NCommand command) => PanelCommands.GetPanelCommands(command);
    }
}
