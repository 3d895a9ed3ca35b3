// Stand-in for the UI suite's documents and document manager (Nevron.UI.WinForm.Docking): documents show as the tabs of a tab control.
using System.ComponentModel;
using Nevron.UI.WinForm.Controls;

namespace Nevron.UI.WinForm.Docking
{
    /// <summary>Arguments of a document event.</summary>
    public class DocumentEventArgs : EventArgs
    {
        public DocumentEventArgs(NUIDocument document)
        {
            Document = document;
        }

        public NUIDocument Document { get; }
    }

    /// <summary>Arguments of a document event that a handler may cancel.</summary>
    public class DocumentCancelEventArgs : NCancelEventArgs
    {
        public DocumentCancelEventArgs(NUIDocument document)
        {
            Document = document;
        }

        public NUIDocument Document { get; }
    }

    public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);

    public delegate void DocumentCancelEventHandler(object sender, DocumentCancelEventArgs e);

    /// <summary>The tab control that shows the documents.</summary>
    public class NDocumentView : TabControl
    {
        internal NDocumentView()
        {
            Dock = DockStyle.Fill;
            ShowToolTips = true;
        }

        /// <summary>Redraws the tab strip.</summary>
        public void NotifyTabStripUpdate() => Invalidate();

        /// <summary>Stops laying out the documents until <see cref="Resume"/>.</summary>
        public void Suspend() => SuspendLayout();

        /// <summary>Lays out the documents again after <see cref="Suspend"/>.</summary>
        public void Resume() => ResumeLayout(true);
    }

    /// <summary>The owner of the document view.</summary>
    public class lII1I111I
    {
        internal lII1I111I()
        {
            DocumentView = new NDocumentView();
        }

        /// <summary>The tab control that shows the documents.</summary>
        internal NDocumentView DocumentView { get; }
    }

    /// <summary>
    /// Keeps the documents of a dock manager as the tabs of its document view and raises the events of opening, activating and
    /// closing them (the document's tab closes from its context menu or with a middle click).
    /// </summary>
    public class NDocumentManager : lII1I111I
    {
        private int _suspendEvents;

        internal NDocumentManager(NDockManager manager)
        {
            DocumentViewHost = new NDocumentViewHost(this);
            var view = base.DocumentView;
            // A change to no active document (the last tab closed) is not an activation and raises nothing.
            view.SelectedIndexChanged += (_, _) =>
            {
                if (ActiveDocument != null)
                    OnActiveDocumentChanged(new DocumentEventArgs(ActiveDocument));
            };
            var closeItem = new ToolStripMenuItem(Nevron.Globalization.NLocalizationManager.Instance.Translate("Close"));
            closeItem.Click += (_, _) => CloseActiveDocument();
            view.ContextMenuStrip = new ContextMenuStrip();
            view.ContextMenuStrip.Items.Add(closeItem);
            // The menu belongs to the tab headers: a right click inside a document (which Windows Forms passes up) opens none.
            view.ContextMenuStrip.Opening += (_, e) => e.Cancel = ActiveDocument == null || manager.DocumentStyle.StripButtons == DocumentStripButtons.None ||
                                                             !Enumerable.Range(0, view.TabCount).Any(i => view.GetTabRect(i).Contains(view.PointToClient(Control.MousePosition)));
            view.MouseUp += (_, e) =>
            {
                if (e.Button != MouseButtons.Middle)
                    return;
                for (var i = 0; i < view.TabCount; i++)
                {
                    if (view.GetTabRect(i).Contains(e.Location))
                        CloseDocument((NUIDocument)view.TabPages[i]);
                }
            };
        }

        /// <summary>The zone of the layout that shows the documents.</summary>
        public NDocumentViewHost DocumentViewHost { get; }

        /// <summary>The tab control that shows the documents.</summary>
        public new NDocumentView DocumentView => base.DocumentView;

        /// <summary>The open documents in tab order.</summary>
        public NUIDocument[] Documents => DocumentView.TabPages.Cast<NUIDocument>().ToArray();

        public NUIDocument ActiveDocument
        {
            get => DocumentView.SelectedTab as NUIDocument;
            set
            {
                if (value != null && DocumentView.TabPages.Contains(value))
                    DocumentView.SelectedTab = value;
            }
        }

        public event DocumentEventHandler ActiveDocumentChanged;
        public event DocumentCancelEventHandler DocumentClosing;
        public event DocumentEventHandler DocumentClosed;

        /// <summary>Opens a document as a new tab and activates it.</summary>
        public void AddDocument(NUIDocument document)
        {
            DocumentView.TabPages.Add(document);
            ActiveDocument = document;
        }

        /// <summary>Takes a document out with no question asked; DocumentClosed is raised.</summary>
        public void RemoveDocument(NUIDocument document)
        {
            if (!DocumentView.TabPages.Contains(document))
                return;
            // The active control leaves the document first: Mono's tab control reads its stale selected index while it moves off a removed tab.
            if (DocumentView.GetContainerControl() is ContainerControl container && document.Contains(container.ActiveControl))
                container.ActiveControl = DocumentView;
            DocumentView.TabPages.Remove(document);
            OnDocumentClosed(new DocumentEventArgs(document));
        }

        /// <summary>Closes a document unless a DocumentClosing handler cancels it.</summary>
        internal bool CloseDocument(NUIDocument document)
        {
            var args = new DocumentCancelEventArgs(document);
            OnDocumentClosing(args);
            if (args.Cancel)
                return false;
            RemoveDocument(document);
            return true;
        }

        public void CloseActiveDocument()
        {
            if (ActiveDocument != null)
                CloseDocument(ActiveDocument);
        }

        public void CloseAllDocuments()
        {
            foreach (var document in Documents)
                CloseDocument(document);
        }

        /// <summary>Stops raising events until ResumeEvents.</summary>
        public void SuspendEvents() => _suspendEvents++;

        public void ResumeEvents()
        {
            if (_suspendEvents > 0)
                _suspendEvents--;
        }

        protected virtual void OnActiveDocumentChanged(DocumentEventArgs e)
        {
            if (_suspendEvents == 0)
                ActiveDocumentChanged?.Invoke(this, e);
        }

        protected virtual void OnDocumentClosing(DocumentCancelEventArgs e)
        {
            if (_suspendEvents == 0)
                DocumentClosing?.Invoke(this, e);
        }

        protected virtual void OnDocumentClosed(DocumentEventArgs e)
        {
            if (_suspendEvents == 0)
                DocumentClosed?.Invoke(this, e);
        }
    }
}

namespace Nevron.UI.WinForm.Controls
{
    /// <summary>A document of the dock manager: a tab that shows its client control.</summary>
    public class NUIDocument : TabPage
    {
        private Control _client;

        public NUIDocument()
        {
        }

        public NUIDocument(string text)
            : base(text)
        {
        }

        /// <summary>The control the document shows.</summary>
        public Control Client
        {
            get => _client;
            set
            {
                if (_client != null)
                    Controls.Remove(_client);
                _client = value;
                if (_client != null)
                {
                    _client.Dock = DockStyle.Fill;
                    Controls.Add(_client);
                }
            }
        }

        /// <summary>Removes every handler of the document's events.</summary>
        public void ClearEvents() => Events.Dispose();

        /// <summary>The tooltip of the document's tab.</summary>
        public string TooltipText
        {
            get => ToolTipText;
            set => ToolTipText = value;
        }
    }
}
