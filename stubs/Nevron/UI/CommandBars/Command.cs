// Stand-in for the UI suite's command (Nevron.UI.WinForm.Controls): a menu or toolbar entry shown as a Windows Forms tool strip item.
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Nevron.UI.WinForm.Controls
{
    /// <summary>Something that shows a list of commands: a bar, a context menu or a command with children.</summary>
    internal interface INCommandOwner
    {
        /// <summary>Whether the commands show as menu entries.</summary>
        bool IsMenu { get; }

        /// <summary>Puts the items of the commands into the owner's tool strip again.</summary>
        void RebuildItems();
    }

    /// <summary>
    /// A menu or toolbar entry. It shows its own properties and, where one of them is left unset, that of its context; a click
    /// raises Click and then the context's Executed.
    /// </summary>
    public class NCommand : Component, INCommandOwner
    {
        private readonly NCommandProperties _ownProperties;
        private NCommandContext _context;
        private bool _enabled = true;
        private bool _checked;

        public NCommand()
        {
            _ownProperties = new NCommandProperties();
            Commands = new NCommandCollection(this);
            _ownProperties.Changed += OnPropertiesChanged;
        }

        public NCommand(NCommandContext context)
            : this()
        {
            Context = context;
        }

        /// <summary>A command that shows the given properties.</summary>
        public NCommand(NCommandProperties properties)
        {
            Commands = new NCommandCollection(this);
            _ownProperties = properties;
            _ownProperties.Changed += OnPropertiesChanged;
        }

        /// <summary>The command's own properties: several commands of one context each keep their own.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NCommandProperties Properties => _ownProperties;

        public NCommandContext Context
        {
            get => _context;
            set
            {
                if (_context != null)
                {
                    _context.Properties.Changed -= OnPropertiesChanged;
                    _context.Commands.Remove(this);
                }
                _context = value;
                if (_context != null)
                {
                    _context.Properties.Changed += OnPropertiesChanged;
                    _context.Commands.Add(this);
                }
                // A command with children placed before it got its context is shown again, as a split button.
                if (_context != null && Item is ToolStripDropDownButton && Commands.Count > 0)
                    Owner?.RebuildItems();
                else
                    UpdateItem();
            }
        }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                UpdateItem();
            }
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                _checked = value;
                UpdateItem();
            }
        }

        /// <summary>The child commands, shown in the command's drop-down.</summary>
        public NCommandCollection Commands { get; }

        /// <summary>The command whose drop-down holds this one, if any.</summary>
        public NCommand ParentCommand => Owner as NCommand;

        public event CommandEventHandler Click;

        /// <summary>Raised before the drop-down of the command opens.</summary>
        public event CommandEventHandler Popup;

        /// <summary>Raised before the command shows, so that handlers can set its state.</summary>
        public event QueryCommandUIStateEventHandler QueryUIState;

        /// <summary>The list the command is in.</summary>
        internal INCommandOwner Owner { get; set; }

        /// <summary>The tool strip item that shows the command, once it has been placed.</summary>
        internal ToolStripItem Item { get; private set; }

        /// <summary>The separator shown before the command when it begins a group.</summary>
        internal ToolStripSeparator Separator { get; private set; }

        bool INCommandOwner.IsMenu => true;

        /// <summary>Runs the command as a click does.</summary>
        public void PerformClick()
        {
            if (!IsEnabled())
                return;
            OnClick(new CommandEventArgs(this));
            _context?.RaiseExecuted();
        }

        protected virtual void OnClick(CommandEventArgs e) => Click?.Invoke(this, e);

        protected virtual void OnQueryUIState(QueryCommandUIStateEventArgs e) => QueryUIState?.Invoke(this, e);

        /// <summary>Asks the handlers for the command's state and shows it.</summary>
        internal void QueryState()
        {
            OnQueryUIState(new QueryCommandUIStateEventArgs(this));
            UpdateItem();
        }

        /// <summary>Whether the command is enabled: enabling or disabling its context sets it, and it may be set after.</summary>
        internal bool IsEnabled() => _enabled;

        /// <summary>Makes the item that shows the command in a menu or on a toolbar.</summary>
        internal ToolStripItem CreateItem(bool inMenu)
        {
            Item = CreateItemCore(inMenu);
            Separator = new ToolStripSeparator();
            if (Item is ToolStripDropDownItem dropDown)
            {
                dropDown.DropDownOpening += (_, _) =>
                {
                    Popup?.Invoke(this, new CommandEventArgs(this));
                    foreach (var command in Commands)
                        command.QueryState();
                };
                ((INCommandOwner)this).RebuildItems();
            }
            UpdateItem();
            return Item;
        }

        /// <summary>Makes a new item of the kind that shows this command.</summary>
        internal virtual ToolStripItem CreateItemCore(bool inMenu)
        {
            if (inMenu)
            {
                var menuItem = new ToolStripMenuItem();
                if (Commands.Count == 0)
                    menuItem.Click += (_, _) => PerformClick();
                return menuItem;
            }
            if (Commands.Count == 0)
            {
                var button = new ToolStripButton();
                button.Click += (_, _) => PerformClick();
                return button;
            }
            // A command that runs its context's action shows it on the button and its children behind a separate arrow.
            if (Properties.ShowArrowStyle == ShowArrowStyle.Separate || _context != null)
            {
                var split = new SplitButton();
                split.ButtonClick += (_, _) => PerformClick();
                return split;
            }
            return new ToolStripDropDownButton();
        }

        /// <summary>A split button that tells its button part from its arrow by where on the item it is pressed (Mono's compares the point on the item with the item's place on the bar).</summary>
        private sealed class SplitButton : ToolStripSplitButton
        {
            private bool OnButtonPart(MouseEventArgs e) => e.X < Width - DropDownButtonWidth;

            protected override void OnMouseDown(MouseEventArgs e)
            {
                if (!OnButtonPart(e))
                    base.OnMouseDown(e);
            }

            protected override void OnClick(EventArgs e)
            {
                if (e is MouseEventArgs mouse && OnButtonPart(mouse))
                    OnButtonClick(EventArgs.Empty);
                else
                    base.OnClick(e);
            }
        }

        /// <summary>Shows the command's current properties and state on its item.</summary>
        internal virtual void UpdateItem()
        {
            if (Item == null)
                return;
            var properties = Properties;
            var shared = _context?.Properties ?? properties;
            var image = properties.GetImage() ?? shared.GetImage();
            var visible = properties.Visible && shared.Visible;
            Item.Text = string.IsNullOrEmpty(properties.Text) ? shared.Text : properties.Text;
            Item.Image = image;
            Item.ToolTipText = string.IsNullOrEmpty(properties.TooltipText) ? shared.TooltipText : properties.TooltipText;
            Item.Enabled = IsEnabled();
            Item.Visible = visible;
            Separator.Visible = (properties.BeginGroup || shared.BeginGroup) && visible;
            Item.DisplayStyle = (properties.Style == CommandStyle.Default ? shared.Style : properties.Style) switch
            {
                CommandStyle.Text => ToolStripItemDisplayStyle.Text,
                CommandStyle.Image => ToolStripItemDisplayStyle.Image,
                CommandStyle.ImageAndText => ToolStripItemDisplayStyle.ImageAndText,
                _ when Item is ToolStripMenuItem => ToolStripItemDisplayStyle.ImageAndText,
                _ => image != null ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text
            };
            switch (Item)
            {
                case ToolStripMenuItem menuItem:
                    menuItem.Checked = _checked;
                    menuItem.ShortcutKeyDisplayString = properties.Shortcut.ToString();
                    break;
                case ToolStripButton button:
                    button.Checked = _checked;
                    break;
            }
        }

        /// <summary>Puts the items of the child commands into the command's drop-down.</summary>
        void INCommandOwner.RebuildItems()
        {
            if (Item is ToolStripDropDownItem dropDown)
                NCommandCollection.FillItems(dropDown.DropDownItems, Commands, true);
            else if (Item != null && Commands.Count > 0)
                Owner?.RebuildItems();
        }

        private void OnPropertiesChanged(object sender, EventArgs e) => UpdateItem();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Context = null;
                Item?.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>The commands of a bar, a context menu or a command; every change is shown at once.</summary>
    public class NCommandCollection : Collection<NCommand>
    {
        private readonly INCommandOwner _owner;

        internal NCommandCollection(INCommandOwner owner)
        {
            _owner = owner;
        }

        public void AddRange(IEnumerable<NCommand> commands)
        {
            foreach (var command in commands)
                Items.Add(Attach(command));
            _owner.RebuildItems();
        }

        /// <summary>Puts the items of the commands into a tool strip's item list, each after its group separator.</summary>
        internal static void FillItems(ToolStripItemCollection items, IEnumerable<NCommand> commands, bool inMenu)
        {
            items.Clear();
            foreach (var command in commands)
            {
                var item = command.CreateItem(inMenu);
                if (items.Count > 0)
                    items.Add(command.Separator);
                items.Add(item);
            }
        }

        protected override void InsertItem(int index, NCommand item)
        {
            base.InsertItem(index, Attach(item));
            _owner.RebuildItems();
        }

        protected override void SetItem(int index, NCommand item)
        {
            this[index].Owner = null;
            base.SetItem(index, Attach(item));
            _owner.RebuildItems();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Owner = null;
            base.RemoveItem(index);
            _owner.RebuildItems();
        }

        protected override void ClearItems()
        {
            foreach (var command in this)
                command.Owner = null;
            base.ClearItems();
            _owner.RebuildItems();
        }

        private NCommand Attach(NCommand command)
        {
            command.Owner = _owner;
            return command;
        }
    }

    /// <summary>A command that shows a control (a combo box, a date picker ...) on a toolbar.</summary>
    public class NControlHostCommand : NCommand
    {
        private int _prefferedWidth = -1;

        public NControlHostCommand()
        {
        }

        protected NControlHostCommand(Control control)
        {
            HostedControl = control;
        }

        /// <summary>The hosted control.</summary>
        public Control HostedControl { get; private set; }

        /// <summary>The text of the hosted control.</summary>
        public string ControlText
        {
            get => HostedControl?.Text ?? string.Empty;
            set
            {
                if (HostedControl != null)
                    HostedControl.Text = value;
            }
        }

        /// <summary>The width of the control on the bar.</summary>
        public int PrefferedWidth
        {
            get => _prefferedWidth;
            set
            {
                _prefferedWidth = value;
                if (HostedControl != null && value > 0)
                    HostedControl.Width = value;
            }
        }

        /// <summary>Whether the hosted control has the focus.</summary>
        public bool Focused => HostedControl?.Focused ?? false;

        /// <summary>Hosts another control.</summary>
        public void SetControl(Control control)
        {
            HostedControl = control;
            PrefferedWidth = _prefferedWidth;
            Owner?.RebuildItems();
        }

        internal override ToolStripItem CreateItemCore(bool inMenu)
        {
            // A new host each time, as for other commands: under Mono a host taken off a shown bar and put back loses its control.
            var host = new ToolStripControlHost(HostedControl ?? new Control());
            host.Click += (_, _) => PerformClick();
            return host;
        }

        internal override void UpdateItem()
        {
            if (Item == null)
                return;
            Item.Enabled = IsEnabled();
            Item.Visible = Properties.Visible;
            Item.ToolTipText = Properties.TooltipText;
            Separator.Visible = Properties.BeginGroup && Properties.Visible;
        }
    }

    /// <summary>A command that shows a combo box on a toolbar.</summary>
    public class NComboBoxCommand : NControlHostCommand
    {
        public NComboBoxCommand()
            : base(new NComboBox())
        {
            ComboBox.SelectedIndexChanged += (_, _) => PerformClick();
        }

        private NComboBox ComboBox => (NComboBox)HostedControl;

        /// <summary>The entries of the combo box.</summary>
        public NListBoxItemCollection Items => ComboBox.Items;

        /// <summary>Whether a text can be typed into the combo box.</summary>
        public bool Editable
        {
            get => ComboBox.DropDownStyle == ComboBoxStyle.DropDown;
            set => ComboBox.DropDownStyle = value ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
        }

        public NListProperties ListProperties => ComboBox.ListProperties;
    }
}
