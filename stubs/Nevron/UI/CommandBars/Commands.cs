// Stand-in for the UI suite's commands and command contexts (Nevron.UI.WinForm.Controls): each command shows as a Windows Forms tool strip item.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;

namespace Nevron.UI.WinForm.Controls
{
    /// <summary>How a command shows on a bar.</summary>
    public enum CommandStyle
    {
        Default,
        Text,
        Image,
        ImageAndText,
        PushButton,
        RadioButton
    }

    /// <summary>How the drop-down arrow of a command with children is shown.</summary>
    public enum ShowArrowStyle
    {
        Auto,
        Separate
    }

    /// <summary>How the image of a command is drawn.</summary>
    public enum ImageDrawMode
    {
        ImageIndex,
        Stretched,
        Centered,
        AspectFit
    }

    /// <summary>A key with its modifiers that runs a command.</summary>
    public class NShortcut
    {
        public NShortcut(Keys key, Keys modifiers)
        {
            Keys = key | modifiers;
        }

        /// <summary>The key and modifiers as one value.</summary>
        public Keys Keys { get; }

        public override string ToString()
        {
            if ((Keys & Keys.KeyCode) == Keys.None)
                return string.Empty;
            var converter = new KeysConverter();
            return converter.ConvertToString(Keys);
        }
    }

    /// <summary>The image of a command.</summary>
    public class NImageInfo
    {
        private Image _image;

        public Image Image
        {
            get => _image;
            set
            {
                _image = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public ImageDrawMode DrawMode { get; set; }

        internal event EventHandler Changed;
    }

    /// <summary>The side of a menu a command is aligned to.</summary>
    public enum MenuAlignment
    {
        Left,
        Right
    }

    /// <summary>Settings of a command's entry in a drop-down menu.</summary>
    public class NMenuOptions
    {
        public MenuAlignment Alignment { get; set; }
        public Size CommandSize { get; set; }
        public bool ImageSpace { get; set; } = true;
    }

    /// <summary>
    /// The texts, image, shortcut and other settings of a command or a command context; every change is reported through Changed.
    /// </summary>
    public class NCommandProperties
    {
        private string _text = string.Empty;
        private string _tooltipText = string.Empty;
        private int _imageIndex = -1;
        private ImageList _imageList;
        private NShortcut _shortcut = new NShortcut(Keys.None, Keys.None);
        private bool _beginGroup;
        private bool _visible = true;
        private CommandStyle _style;

        public NCommandProperties()
        {
            ImageInfo.Changed += (_, _) => OnChanged();
        }

        public int ID { get; set; } = -1;
        public object Tag { get; set; }

        public string Text { get => _text; set { _text = value; OnChanged(); } }
        public string TooltipText { get => _tooltipText; set { _tooltipText = value; OnChanged(); } }
        public int ImageIndex { get => _imageIndex; set { _imageIndex = value; OnChanged(); } }
        public ImageList ImageList { get => _imageList; set { _imageList = value; OnChanged(); } }
        public NImageInfo ImageInfo { get; } = new NImageInfo();
        public NShortcut Shortcut { get => _shortcut; set { _shortcut = value; OnChanged(); } }
        public bool BeginGroup { get => _beginGroup; set { _beginGroup = value; OnChanged(); } }
        public bool Visible { get => _visible; set { _visible = value; OnChanged(); } }
        public CommandStyle Style { get => _style; set { _style = value; OnChanged(); } }

        public ShowArrowStyle ShowArrowStyle { get; set; }
        public bool TooltipShortcut { get; set; } = true;
        public bool TooltipImage { get; set; } = true;
        public bool TooltipHeading { get; set; } = true;
        public bool Selectable { get; set; } = true;
        public bool CloseMenuOnClick { get; set; } = true;
        public NMenuOptions MenuOptions { get; } = new NMenuOptions();

        /// <summary>The image to show: the image info's image, else the image list's image at the index.</summary>
        public Image GetImage()
        {
            if (ImageInfo.Image != null)
                return ImageInfo.Image;
            if (ImageList != null && ImageIndex >= 0 && ImageIndex < ImageList.Images.Count)
                return ImageList.Images[ImageIndex];
            return null;
        }

        internal event EventHandler Changed;

        private void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Arguments of a command's click.</summary>
    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(NCommand command)
        {
            Command = command;
        }

        public NCommand Command { get; }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    /// <summary>Arguments of a command context's execution.</summary>
    public class CommandContextEventArgs : EventArgs
    {
        public CommandContextEventArgs(NCommandContext context)
        {
            Context = context;
        }

        public NCommandContext Context { get; }
    }

    public delegate void CommandContextEventHandler(object sender, CommandContextEventArgs e);

    /// <summary>Arguments of the question a command asks before it shows: its handler sets the command's state.</summary>
    public class QueryCommandUIStateEventArgs : EventArgs
    {
        public QueryCommandUIStateEventArgs(NCommand command)
        {
            Command = command;
        }

        public NCommand Command { get; }
    }

    public delegate void QueryCommandUIStateEventHandler(object sender, QueryCommandUIStateEventArgs e);

    /// <summary>
    /// A shared action with its properties: menu and toolbar commands linked to it show its texts and image and run its Executed
    /// handlers; disabling it disables them.
    /// </summary>
    public class NCommandContext : Component
    {
        private bool _enabled = true;
        private bool _checked;

        public NCommandContext()
        {
            Contexts = new NCommandContextCollection();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NCommandProperties Properties { get; set; } = new NCommandProperties();

        /// <summary>The range (group) of the context in the manager.</summary>
        public int RangeID { get; set; } = -1;

        /// <summary>The contexts shown as the children of this one.</summary>
        public NCommandContextCollection Contexts { get; }

        internal List<NCommand> Commands { get; } = new List<NCommand>();

        public event CommandContextEventHandler Executed;

        public bool GetEnabled() => _enabled;

        /// <summary>Enables or disables the context and every command linked to it.</summary>
        public void SetEnabled(bool enabled)
        {
            _enabled = enabled;
            foreach (var command in Commands)
                command.Enabled = enabled;
        }

        public bool GetChecked() => _checked;

        /// <summary>Checks or unchecks the context and every command linked to it.</summary>
        public void SetChecked(bool isChecked)
        {
            _checked = isChecked;
            foreach (var command in Commands)
                command.Checked = isChecked;
        }

        /// <summary>A new command linked to this context.</summary>
        public NCommand CreateCommand() => new NCommand(this);

        /// <summary>The commands linked to this context.</summary>
        public NCommand[] GetCommands() => Commands.ToArray();

        /// <summary>Runs the context's Executed handlers when it is enabled.</summary>
        public void Execute()
        {
            if (_enabled)
                OnExecuted(new CommandContextEventArgs(this));
        }

        /// <summary>Runs the Executed handlers for a click on an enabled command of the context.</summary>
        internal void RaiseExecuted() => OnExecuted(new CommandContextEventArgs(this));

        protected virtual void OnExecuted(CommandContextEventArgs e) => Executed?.Invoke(this, e);
    }

    /// <summary>The contexts of a manager or the child contexts of a context.</summary>
    public class NCommandContextCollection : Collection<NCommandContext>
    {
        public void AddRange(IEnumerable<NCommandContext> contexts)
        {
            foreach (var context in contexts)
                Add(context);
        }

        /// <summary>This collection's contexts and all their child contexts.</summary>
        internal IEnumerable<NCommandContext> Flatten()
        {
            foreach (var context in this)
            {
                yield return context;
                foreach (var child in context.Contexts.Flatten())
                    yield return child;
            }
        }
    }
}
