// Stand-in for the UI suite's command bars (Nevron.UI.WinForm.Controls): toolbars and the menu bar are Windows Forms tool strips.
using System.ComponentModel;
using System.Drawing;

namespace Nevron.UI.WinForm.Controls
{
    /// <summary>A tool strip that shows commands.</summary>
    public class NToolbar : ToolStrip, INCommandOwner
    {
        public NToolbar()
        {
            Commands = new NCommandCollection(this);
            ShowItemToolTips = true;
        }

        public NPalette Palette { get; } = new NPalette();

        public NCommandCollection Commands { get; }

        /// <summary>Whether the bar shows a gripper.</summary>
        public bool HasGripper
        {
            get => GripStyle == ToolStripGripStyle.Visible;
            set => GripStyle = value ? ToolStripGripStyle.Visible : ToolStripGripStyle.Hidden;
        }

        /// <summary>The size of the images of the commands.</summary>
        public Size CommandSize
        {
            get => ImageScalingSize;
            set => ImageScalingSize = value;
        }

        public Size ImageSize
        {
            get => ImageScalingSize;
            set => ImageScalingSize = value;
        }

        public bool ShowTooltips
        {
            get => ShowItemToolTips;
            set => ShowItemToolTips = value;
        }

        public BackgroundType BackgroundType { get; set; }

        public CommandStyle DefaultCommandStyle { get; set; }

        internal virtual bool IsMenu => false;

        bool INCommandOwner.IsMenu => IsMenu;

        void INCommandOwner.RebuildItems() => NCommandCollection.FillItems(Items, Commands, IsMenu);

        /// <summary>Asks the commands on the bar for their state.</summary>
        internal void QueryCommandStates()
        {
            foreach (var command in Commands)
                command.QueryState();
        }
    }

    /// <summary>A toolbar that the command bars manager places on its form, in the row it asks for.</summary>
    public class NDockingToolbar : NToolbar
    {
        public NDockingToolbar()
        {
            Dock = DockStyle.None;
        }

        public int RowIndex { get; set; }
        public int PrefferedRowIndex { get; set; }
        public Point DefaultLocation { get; set; }
        public bool Moveable { get; set; } = true;
        public bool HasPendantCommand { get; set; } = true;
        public bool AllowHide { get; set; } = true;
        public bool CanFloat { get; set; } = true;

        /// <summary>The commands of the bar, with all their child commands when recursive.</summary>
        public NCommand[] GetCommands(bool recursive)
        {
            return recursive ? NCommandBarsManager.AllCommands(Commands).ToArray() : Commands.ToArray();
        }
    }

    /// <summary>The menu bar of a form: its commands show as menus.</summary>
    public class NMenuBar : NDockingToolbar
    {
        public NMenuBar()
        {
            Dock = DockStyle.Top;
            GripStyle = ToolStripGripStyle.Hidden;
        }

        public bool AutoDropDownDelay { get; set; }

        internal override bool IsMenu => true;
    }

    /// <summary>
    /// A context menu that shows commands. Show returns when the menu has closed, after the chosen command has run, so the caller
    /// may clear or dispose the commands straight after it.
    /// </summary>
    public class NContextMenu : Component, INCommandOwner, IMessageFilter
    {
        public NContextMenu()
        {
            Commands = new NCommandCollection(this);
            Strip.Opening += (_, _) =>
            {
                foreach (var command in Commands)
                    command.QueryState();
            };
        }

        public NCommandCollection Commands { get; }

        /// <summary>The Windows Forms menu that shows the commands.</summary>
        internal ContextMenuStrip Strip { get; } = new ContextMenuStrip();

        bool INCommandOwner.IsMenu => true;

        void INCommandOwner.RebuildItems() => NCommandCollection.FillItems(Strip.Items, Commands, true);

        /// <summary>Shows the menu at a point of the screen and returns when it has closed.</summary>
        public void Show(Point screenPosition) => Show(null, screenPosition);

        /// <summary>
        /// Shows the menu for an owner at a point of the screen and returns when it has closed; a menu owned by a control of a
        /// modal dialog takes the clicks that the dialog lets through.
        /// </summary>
        public void Show(object owner, Point screenPosition)
        {
            if (Commands.Count == 0)
                return;
            if (owner is Control control && control.IsHandleCreated)
            {
                // A menu shown from a mouse handler of the owner, or of a control in it, gets the clicks that the control's
                // capture of the mouse would keep.
                ReleaseCapture(control);
                Strip.Show(control, control.PointToClient(screenPosition));
            }
            else
            {
                // A menu shown from a mouse handler with no owner gets the clicks that the open windows' controls keep.
                foreach (Form form in Application.OpenForms)
                    ReleaseCapture(form);
                Strip.Show(screenPosition);
            }
            // Application.DoEvents under Mono neither closes the menu on a click outside it nor gives it the keys, as its message
            // loop does for an open menu: the menu's filter does both.
            Application.AddMessageFilter(this);
            while (Strip.Visible && !Strip.IsDisposed)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Application.RemoveMessageFilter(this);
            Application.DoEvents();
        }

        /// <summary>
        /// While the menu shows, passes the keys to it, and closes it, with its open submenus, as Escape does on a mouse button
        /// pressed outside its strips (under Mono, closing it otherwise would leave it taking the keys of the application).
        /// </summary>
        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            const int WM_KEYDOWN = 0x100, WM_KEYLAST = 0x109, WM_LBUTTONDOWN = 0x201, WM_RBUTTONDOWN = 0x204, WM_MBUTTONDOWN = 0x207;
            if (!Strip.Visible)
                return false;
            if (m.Msg >= WM_KEYDOWN && m.Msg <= WM_KEYLAST)
            {
                PassKey(ref m);
                return true;
            }
            if ((m.Msg == WM_LBUTTONDOWN || m.Msg == WM_RBUTTONDOWN || m.Msg == WM_MBUTTONDOWN) && !(Control.FromHandle(m.HWnd) is ToolStripDropDown))
            {
                var escape = Message.Create(IntPtr.Zero, WM_KEYDOWN, (IntPtr)Keys.Escape, IntPtr.Zero);
                while (Strip.Visible && PassKey(ref escape))
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Passes a key to the menu's open strips, the menu and then each open submenu, until one takes it: under Mono only the
        /// strip that has the keyboard takes keys, and an open submenu takes the keyboard from the menu; Escape in a submenu
        /// closes it and gives the keyboard back to the strip it opened from.
        /// </summary>
        private bool PassKey(ref Message m)
        {
            for (ToolStrip strip = Strip; strip != null;
                 strip = strip.Items.OfType<ToolStripDropDownItem>().FirstOrDefault(item => item.HasDropDownItems && item.DropDown.Visible)?.DropDown)
            {
                m.HWnd = strip.Handle;
                if (strip.PreProcessMessage(ref m))
                    return true;
            }
            return false;
        }

        private static void ReleaseCapture(Control control)
        {
            control.Capture = false;
            foreach (Control child in control.Controls)
                ReleaseCapture(child);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Strip.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>The bars of a command bars manager.</summary>
    public class NToolbarCollection : System.Collections.ObjectModel.Collection<NDockingToolbar>
    {
        private readonly NCommandBarsManager _manager;

        internal NToolbarCollection(NCommandBarsManager manager)
        {
            _manager = manager;
        }

        protected override void InsertItem(int index, NDockingToolbar item)
        {
            base.InsertItem(index, item);
            _manager.OnToolbarsChanged();
        }

        protected override void RemoveItem(int index)
        {
            var toolbar = this[index];
            base.RemoveItem(index);
            toolbar.Parent?.Controls.Remove(toolbar);
            _manager.OnToolbarsChanged();
        }
    }

    /// <summary>A named group of command contexts.</summary>
    [Serializable]
    public class NRange
    {
        public NRange()
        {
        }

        public NRange(int id, string name)
        {
            ID = id;
            Name = name;
        }

        public int ID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>Which buttons the toolbar customisation editor offers.</summary>
    public class NEditorConfig
    {
        public bool HasKeyboardButton { get; set; } = true;
        public bool HasMenuOptionsButton { get; set; } = true;
        public bool HasPaletteButton { get; set; } = true;
    }

    /// <summary>
    /// Owns the command contexts and the bars of a form: it places the menu bar and the toolbars on its parent control, runs the
    /// shortcuts of the contexts and commands, and asks the toolbar commands for their state when the application is idle.
    /// </summary>
    public class NCommandBarsManager : Component, ISupportInitialize
    {
        private Control _parentControl;
        private FlowLayoutPanel _tray;
        private Form _form;
        private bool _initializing;
        private bool _enabled = true;

        public NCommandBarsManager()
        {
            Toolbars = new NToolbarCollection(this);
        }

        public NCommandBarsManager(IContainer container)
            : this()
        {
            container?.Add(this);
        }

        public NCommandContextCollection Contexts { get; } = new NCommandContextCollection();

        /// <summary>The bars of the manager; a bar added after initialisation is placed at once.</summary>
        public NToolbarCollection Toolbars { get; }

        public bool AllowCustomize { get; set; } = true;

        /// <summary>Whether the bars accept the user's clicks; setting it enables or disables every bar.</summary>
        public bool Enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                foreach (var toolbar in Toolbars)
                    toolbar.Enabled = value;
            }
        }

        public List<NRange> Ranges { get; } = new List<NRange>();

        public NPalette Palette { get; } = new NPalette();

        public PaletteInheritance PaletteInheritance { get; set; }

        public NEditorConfig EditorConfig { get; } = new NEditorConfig();

        /// <summary>The control (usually the form) that shows the bars.</summary>
        public Control ParentControl
        {
            get => _parentControl;
            set
            {
                _parentControl = value;
                if (!_initializing)
                    PlaceBars();
            }
        }

        /// <summary>Raised for every key pressed on the form before the shortcuts are run.</summary>
        public event KeyEventHandler PreviewKeyDown;

        public void BeginInit() => _initializing = true;

        public void EndInit()
        {
            _initializing = false;
            PlaceBars();
        }

        /// <summary>Places the bars again when the manager is in use.</summary>
        internal void OnToolbarsChanged()
        {
            if (!_initializing)
                PlaceBars();
        }

        /// <summary>Puts the menu bar on top of the parent control and the other toolbars below it, row by row.</summary>
        private void PlaceBars()
        {
            if (_parentControl == null)
                return;
            _parentControl.SuspendLayout();
            if (_tray == null)
            {
                _tray = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = true };
                _parentControl.Controls.Add(_tray);
            }
            _tray.Controls.Clear();
            NDockingToolbar previous = null;
            foreach (var toolbar in Toolbars.Where(t => !(t is NMenuBar)).OrderBy(t => t.RowIndex))
            {
                if (previous != null && previous.RowIndex != toolbar.RowIndex)
                    _tray.SetFlowBreak(previous, true);
                toolbar.Dock = DockStyle.None;
                _tray.Controls.Add(toolbar);
                previous = toolbar;
            }
            foreach (var menuBar in Toolbars.OfType<NMenuBar>())
            {
                menuBar.Dock = DockStyle.Top;
                _parentControl.Controls.Add(menuBar);
                menuBar.SendToBack();
            }
            _parentControl.ResumeLayout(true);
            AttachForm(_parentControl as Form ?? _parentControl.FindForm());
        }

        private void AttachForm(Form form)
        {
            if (form == null || form == _form)
                return;
            _form = form;
            form.KeyPreview = true;
            form.KeyDown += OnFormKeyDown;
            Application.Idle += OnApplicationIdle;
        }

        private void OnFormKeyDown(object sender, KeyEventArgs e)
        {
            PreviewKeyDown?.Invoke(this, e);
            if (e.Handled || e.KeyData == Keys.None)
                return;
            if (RunShortcut(e.KeyData))
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Runs the context or bar command whose shortcut is the given key; false when none has it. A context answers a shortcut
        /// as a menu entry does, through a command of a menu that shows it (the command's own shortcut): the keys of contexts
        /// shown only on toolbars are the form's to handle.
        /// </summary>
        private bool RunShortcut(Keys keyData)
        {
            var context = Contexts.Flatten().FirstOrDefault(c => c.Commands.Any(command => command.Owner?.IsMenu == true &&
                                                                 command.Properties.Shortcut.Keys == keyData));
            if (context != null)
            {
                context.Execute();
                return true;
            }
            var command = Toolbars.SelectMany(t => AllCommands(t.Commands))
                .FirstOrDefault(c => c.Context == null && c.Properties.Shortcut?.Keys == keyData);
            if (command == null)
                return false;
            command.PerformClick();
            return true;
        }

        internal static IEnumerable<NCommand> AllCommands(IEnumerable<NCommand> commands)
        {
            foreach (var command in commands)
            {
                yield return command;
                foreach (var child in AllCommands(command.Commands))
                    yield return child;
            }
        }

        private void OnApplicationIdle(object sender, EventArgs e)
        {
            foreach (var toolbar in Toolbars)
            {
                if (!(toolbar is NMenuBar) && toolbar.Visible)
                    toolbar.QueryCommandStates();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _form != null)
            {
                Application.Idle -= OnApplicationIdle;
                _form.KeyDown -= OnFormKeyDown;
                _form = null;
            }
            base.Dispose(disposing);
        }
    }
}
