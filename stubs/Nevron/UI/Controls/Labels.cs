// Stand-in for the UI suite's labels, group boxes, entry containers and tab strips (Nevron.UI.WinForm.Controls).
using System.Collections;
using System.Drawing;
using Nevron.UI;

namespace Nevron.UI.WinForm.Controls
{
    /// <summary>Where the label of an entry container stands beside its control.</summary>
    public enum LabelControlRelation
    {
        Left,
        Top,
        Right,
        ControlToRight
    }

    /// <summary>The side of a tab strip the tabs are aligned to.</summary>
    public enum TabAlign
    {
        Left,
        Right
    }

    /// <summary>A label that shows a rich text item; a click on a link raises the item's HyperLinkClick.</summary>
    public class NRichTextLabel : Label, NShadowDecorator, System.ComponentModel.ISupportInitialize
    {
        public NRichTextLabel()
        {
            TooltipInfo.AttachTo(this);
            Item.Host = this;
            Item.Changed += (_, _) => ShowItem();
            Click += (_, _) => Item.ClickLink();
        }

        public NImageAndTextItem Item { get; } = new NImageAndTextItem();
        public NPalette Palette { get; } = new NPalette();
        public NFillInfo FillInfo { get; } = new NFillInfo();
        public NShadowInfo ShadowInfo { get; } = new NShadowInfo();
        public NStrokeInfo StrokeInfo { get; } = new NStrokeInfo();
        public NTooltipInfo TooltipInfo { get; } = new NTooltipInfo();

        /// <summary>The label's text: set, it is the item's text; read, the text shown.</summary>
        public override string Text
        {
            get => base.Text;
            set => Item.Text = value;
        }

        public NPadding ClientPadding
        {
            get => new NPadding(Padding.Left, Padding.Top, Padding.Right, Padding.Bottom);
            set => Padding = value.ToPadding();
        }

        /// <summary>Whether the label sizes itself to its text.</summary>
        public bool SizeToContent
        {
            get => AutoSize;
            set => AutoSize = value;
        }

        private void ShowItem()
        {
            base.Text = Item.PlainText;
            Image = Item.Image;
            TextAlign = Item.ContentAlign;
            ImageAlign = Item.ImageAlign;
            Visible = Item.Visible;
        }

        /// <summary>The designer's initialization needs nothing of the label: its item shows as it changes.</summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>A group box whose header is an item.</summary>
    public class NGroupBoxEx : GroupBox, System.ComponentModel.ISupportInitialize
    {
        public NGroupBoxEx()
        {
            HeaderItem.Host = this;
            HeaderItem.Changed += (_, _) => Text = HeaderItem.PlainText;
        }

        public NImageAndTextItem HeaderItem { get; } = new NImageAndTextItem();
        public NPalette Palette { get; } = new NPalette();
        public NFillInfo FillInfo { get; } = new NFillInfo();
        public NShadowInfo ShadowInfo { get; } = new NShadowInfo();
        public NStrokeInfo StrokeInfo { get; } = new NStrokeInfo();
        public NFillInfo HeaderFillInfo { get; } = new NFillInfo();
        public NShadowInfo HeaderShadowInfo { get; } = new NShadowInfo();
        public NStrokeInfo HeaderStrokeInfo { get; } = new NStrokeInfo();

        /// <summary>The designer's initialization needs nothing of the group box: its header shows as it changes.</summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>A label item beside an entry control (a button, a text box ...); a click on the label is the container's click.</summary>
    public class NEntryContainer : Panel, System.ComponentModel.ISupportInitialize
    {
        private readonly NRichTextLabel _label = new NRichTextLabel();
        private Control _entryControl;
        private Size _labelSize;
        private LabelControlRelation _relation;

        public NEntryContainer()
        {
            Controls.Add(_label);
            _label.Click += OnPartClick;
            LayoutParts();
        }

        /// <summary>The label's item.</summary>
        public NImageAndTextItem Item => _label.Item;

        /// <summary>The label's text.</summary>
        public override string Text
        {
            get => Item.Text;
            set => Item.Text = value;
        }
        public NPalette Palette { get; } = new NPalette();
        public NFillInfo FillInfo { get; } = new NFillInfo();
        public NShadowInfo ShadowInfo { get; } = new NShadowInfo();

        public NPadding ClientPadding
        {
            get => new NPadding(Padding.Left, Padding.Top, Padding.Right, Padding.Bottom);
            set => Padding = value.ToPadding();
        }

        /// <summary>The size of the label (a zero part follows the control).</summary>
        public Size LabelSize
        {
            get => _labelSize;
            set
            {
                _labelSize = value;
                LayoutParts();
            }
        }

        public LabelControlRelation LabelControlRelation
        {
            get => _relation;
            set
            {
                _relation = value;
                LayoutParts();
            }
        }

        /// <summary>The control shown beside the label.</summary>
        public Control EntryControl
        {
            get => _entryControl;
            set
            {
                if (_entryControl != null)
                    Controls.Remove(_entryControl);
                _entryControl = value;
                if (_entryControl != null)
                {
                    Controls.Add(_entryControl);
                    _entryControl.BringToFront();
                }
                LayoutParts();
            }
        }

        /// <summary>Begins the designer's initialization; the parts are laid out when it ends.</summary>
        public void BeginInit()
        {
        }

        public void EndInit() => LayoutParts();

        /// <summary>A click on the label is a click on the container; the entry control's clicks stay its own.</summary>
        private void OnPartClick(object sender, EventArgs e) => OnClick(e);

        private void LayoutParts()
        {
            if (_entryControl != null)
                _entryControl.Dock = DockStyle.Fill;
            switch (_relation)
            {
                case LabelControlRelation.Top:
                    _label.Dock = DockStyle.Top;
                    _label.Height = _labelSize.Height > 0 ? _labelSize.Height : _label.PreferredHeight;
                    break;
                case LabelControlRelation.Right:
                    _label.Dock = DockStyle.Right;
                    _label.Width = _labelSize.Width > 0 ? _labelSize.Width : _label.PreferredWidth;
                    break;
                default:
                    _label.Dock = DockStyle.Left;
                    _label.Width = _labelSize.Width > 0 ? _labelSize.Width : _label.PreferredWidth;
                    break;
            }
        }
    }

    /// <summary>A tab of a tab strip, with a parameter of its owner's choice.</summary>
    public class NTab : TabPage
    {
        public NTab()
        {
        }

        public NTab(object param)
        {
            Param = param;
        }

        public NTab(string text, string tooltipText, int imageIndex)
            : base(text)
        {
            ToolTipText = tooltipText;
            ImageIndex = imageIndex;
        }

        public object Param { get; set; }

        public string TooltipText
        {
            get => ToolTipText;
            set => ToolTipText = value;
        }

        /// <summary>A tab of a strip has no page to show, so none covers the strip's tabs.</summary>
        protected override void SetVisibleCore(bool value) => base.SetVisibleCore(false);
    }

    /// <summary>The tabs of a tab strip.</summary>
    public class NTabCollection : IEnumerable
    {
        private readonly TabControl.TabPageCollection _pages;

        internal NTabCollection(TabControl.TabPageCollection pages)
        {
            _pages = pages;
        }

        public int Count => _pages.Count;

        public void Add(NTab tab) => _pages.Add(tab);

        public void AddRange(NTab[] tabs) => _pages.AddRange(tabs);

        public void RemoveAt(int index) => _pages.RemoveAt(index);

        public IEnumerator GetEnumerator() => _pages.GetEnumerator();
    }

    /// <summary>A strip of tabs that selects one of them.</summary>
    public class NTabStrip : TabControl
    {
        public NTabStrip()
        {
            Tabs = new NTabCollection(TabPages);
            Height = ItemSize.Height + 4;
            // A strip left with no tab selected has no selected tab to announce.
            base.SelectedIndexChanged += (_, _) =>
            {
                if (SelectedIndex >= 0)
                    SelectedTabChanged?.Invoke(this, EventArgs.Empty);
            };
        }

        public NTabCollection Tabs { get; }
        public NPalette Palette { get; } = new NPalette();
        public bool HasArrows { get; set; } = true;
        public bool Transparent { get; set; }
        public bool ShowFocusRect { get; set; } = true;
        public bool Selectable { get; set; } = true;

        public TabAlign TabAlign
        {
            get => Alignment == TabAlignment.Right ? TabAlign.Right : TabAlign.Left;
            set
            {
                Alignment = value == TabAlign.Right ? TabAlignment.Right : TabAlignment.Top;
                // Side tabs longer than the strip would wrap into a second row outside a strip one tab wide;
                // drawn as buttons they stay in one column.
                Appearance = value == TabAlign.Right ? TabAppearance.Buttons : TabAppearance.Normal;
            }
        }

        /// <summary>The selected tab.</summary>
        public new NTab SelectedTab
        {
            get => base.SelectedTab as NTab;
            set => base.SelectedTab = value;
        }

        public event EventHandler SelectedTabChanged;

        /// <summary>
        /// The strip announces a new selection through <see cref="SelectedTabChanged"/> only, so a
        /// binding of <see cref="TabControl.SelectedIndex"/> reads the index and never writes it back.
        /// </summary>
        public new event EventHandler SelectedIndexChanged
        {
            add { }
            remove { }
        }

        /// <summary>Redraws the tabs after their texts or images changed.</summary>
        public void UpdateTabs() => Invalidate();
    }
}

namespace Nevron.UI.WinForm.Controls
{
    /// <summary>A band of a navigation pane (the library browser's groups are bands).</summary>
    public class NNavigationPaneBand
    {
    }
}
