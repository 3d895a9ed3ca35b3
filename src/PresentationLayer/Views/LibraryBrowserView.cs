/*
 * Hosts a Nevron library browser under a toolbar whose commands switch the browser's view style
 * and pick which library document type the host should use. Each view command keeps its
 * LibraryViewStyle in Properties.Tag, so ChangeViewLibrary can apply any of them the same way and
 * copy its icon onto the parent view button. Sort and Group form a two-way toggle over
 * _typeLibrary and raise TypeLibraryChanged only when the type actually changes.
 */
using System;
using System.ComponentModel;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.PresentationLayer.Views;

public class LibraryBrowserView : System.Windows.Forms.UserControl
{
    private System.ComponentModel.IContainer components;
    private NUIPanel mainPanel;
    private NLibraryBrowser libraryBrowser;
    private NUIPanel toolBarPanel;
    private NToolbar nToolbar1;
    private NCommand commandView;
    private NCommand commandDetails;
    private NCommand commandThumbnails;
    private NCommand commandList;
    private NCommand commandSort;
    private NCommand commandGroup;
    private NCommand commandDelete;

    /// <summary>
    /// Raised after _typeLibrary switches between MyLibraryDocument and FolderLibraryDocument;
    /// handlers read TypeLibrary to learn the new type.
    /// </summary>
    public event EventHandler TypeLibraryChanged;

    public bool DeleteCommandVisibility
    {
        get => commandDelete.Properties.Visible;
        set => commandDelete.Properties.Visible = value;
    }
    
    public NLibraryBrowser LibraryBrowser => libraryBrowser;

    [Browsable(false)]
    public Type TypeLibrary => _typeLibrary;

    /// <summary>
    /// Starts as MyLibraryDocument, which matches commandSort being set checked in
    /// InitializeComponent.
    /// </summary>
    private Type _typeLibrary;

    public LibraryBrowserView()
    {
        _typeLibrary = typeof(MyLibraryDocument);
        InitializeComponent();
        // Must run after InitializeComponent, because it attaches handlers and tags to the command
        // objects created there.
        InitializeViewCommands();
    }
    
    private void InitializeViewCommands()
    {
        commandSort.Click += OnSortingLibrary;
        commandGroup.Click += OnGroupLibrary;

        // ChangeViewLibrary casts Tag back to LibraryViewStyle, so a command given no style tag
        // would throw when applied.
        commandDetails.Properties.Tag    = LibraryViewStyle.Detail;
        commandList.Properties.Tag       = LibraryViewStyle.List;
        commandThumbnails.Properties.Tag = LibraryViewStyle.Thumbnail;

        commandView.Click += OnNextView;
        commandDetails.Click += (sender, args) => ChangeViewLibrary(args.Command);
        commandList.Click += (sender, args) => ChangeViewLibrary(args.Command);
        commandThumbnails.Click += (sender, args) => ChangeViewLibrary(args.Command);
    }

    private void OnSortingLibrary(object sender, CommandEventArgs e)
    {
        // Returning early keeps a repeated click from raising TypeLibraryChanged again or touching
        // the check states.
        if (_typeLibrary == typeof(MyLibraryDocument))
            return;
        
        commandGroup.Checked = false;
        commandSort.Checked = true;

        _typeLibrary = typeof(MyLibraryDocument);
        FireTypeLibraryChanged();
    }


    private void FireTypeLibraryChanged()
    {
        TypeLibraryChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnGroupLibrary(object sender, CommandEventArgs e)
    {
        if (_typeLibrary == typeof(FolderLibraryDocument))
            return;
        
        commandSort.Checked = false;
        commandGroup.Checked = true;

        _typeLibrary = typeof(FolderLibraryDocument);
        FireTypeLibraryChanged();
    }

    private void OnNextView(object sender, EventArgs e)
    {
        // Cycles Detail to Thumbnail to List and back to Detail; for example, from Detail it
        // applies commandThumbnails, and any other style throws.
        switch (libraryBrowser.ViewStyle)
        {
            case LibraryViewStyle.Detail:
                ChangeViewLibrary(commandThumbnails);
                break;
            case LibraryViewStyle.Thumbnail:
                ChangeViewLibrary(commandList);
                break;
            case LibraryViewStyle.List:
                ChangeViewLibrary(commandDetails);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void ChangeViewLibrary(NCommand command)
    {
        libraryBrowser.ViewStyle = (LibraryViewStyle) command.Properties.Tag;
        commandView.Properties.ImageIndex = command.Properties.ImageIndex;
        // Leaves only the chosen entry checked among the view submenu commands, so exactly one of
        // the three appears selected.
        foreach (NCommand c in commandView.Commands)
            c.Checked = c == command;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
            mainPanel = new NUIPanel();
            libraryBrowser = new NLibraryBrowser();
            toolBarPanel = new NUIPanel();
            nToolbar1 = new NToolbar();
            commandView = new NCommand();
            commandDetails = new NCommand();
            commandThumbnails = new NCommand();
            commandList = new NCommand();
            commandSort = new NCommand();
            commandGroup = new NCommand();
            commandDelete = new NCommand();
            mainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(libraryBrowser)).BeginInit();
            toolBarPanel.SuspendLayout();
            SuspendLayout();
            // 
            // mainPanel
            // 
            mainPanel.Controls.Add(libraryBrowser);
            mainPanel.Controls.Add(toolBarPanel);
            mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            mainPanel.Location = new System.Drawing.Point(0, 0);
            mainPanel.Margin = new System.Windows.Forms.Padding(0);
            mainPanel.Name = "mainPanel";
            mainPanel.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Office2007Blue;
            mainPanel.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2010;
            mainPanel.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
            mainPanel.Size = new System.Drawing.Size(237, 285);
            mainPanel.TabIndex = 2;
            // 
            // libraryBrowser
            // 
            libraryBrowser.AllowDrop = true;
            libraryBrowser.ButtonsPreferredHeight = 128;
            libraryBrowser.CaptionItem.Style.TextRenderMode = Nevron.UI.TextRenderMode.Native;
            libraryBrowser.ContextMenuGroup = null;
            libraryBrowser.DisplayOptionsCommand = false;
            libraryBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            libraryBrowser.DrawBorder = false;
            libraryBrowser.IsCollapsible = false;
            libraryBrowser.Location = new System.Drawing.Point(0, 31);
            libraryBrowser.Name = "libraryBrowser";
            libraryBrowser.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Office2007Blue;
            libraryBrowser.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2010;
            libraryBrowser.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
            libraryBrowser.SelectedIndex = -1;
            libraryBrowser.Size = new System.Drawing.Size(235, 252);
            libraryBrowser.TabIndex = 0;
            libraryBrowser.Text = "nLibraryBrowser1";
            libraryBrowser.ViewStyle = LibraryViewStyle.Detail;
            // 
            // toolBarPanel
            // 
            toolBarPanel.Border.Style = Nevron.UI.BorderStyle3D.Single;
            toolBarPanel.Controls.Add(nToolbar1);
            toolBarPanel.Dock = System.Windows.Forms.DockStyle.Top;
            toolBarPanel.FillInfo.Color = System.Drawing.Color.White;
            toolBarPanel.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.SolidFill;
            toolBarPanel.Location = new System.Drawing.Point(0, 0);
            toolBarPanel.Name = "toolBarPanel";
            toolBarPanel.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Office2007Blue;
            toolBarPanel.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2010;
            toolBarPanel.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
            toolBarPanel.Size = new System.Drawing.Size(235, 31);
            toolBarPanel.TabIndex = 1;
            toolBarPanel.Text = "nuiPanel1";
            // 
            // nToolbar1
            // 
            nToolbar1.BackgroundType = Nevron.UI.WinForm.Controls.BackgroundType.None;
            nToolbar1.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            commandView,
            commandSort,
            commandGroup,
            commandDelete});
            nToolbar1.CommandSize = new System.Drawing.Size(25, 25);
            nToolbar1.Dock = System.Windows.Forms.DockStyle.Top;
            nToolbar1.HasGripper = false;
            nToolbar1.Location = new System.Drawing.Point(0, 0);
            nToolbar1.Margin = new System.Windows.Forms.Padding(0);
            nToolbar1.Name = "nToolbar1";
            nToolbar1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Office2007Blue;
            nToolbar1.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2010;
            nToolbar1.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
            nToolbar1.Size = new System.Drawing.Size(132, 31);
            nToolbar1.Text = "nToolbar1";
            // 
            // commandView
            // 
            commandView.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            commandDetails,
            commandThumbnails,
            commandList});
            commandView.Properties.ImageInfo.DrawMode = Nevron.UI.WinForm.Controls.ImageDrawMode.ImageIndex;
            commandView.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.LibraryDetails_16;
            commandView.Properties.MenuOptions.CommandSize = new System.Drawing.Size(28, 20);
            commandView.Properties.Style = Nevron.UI.WinForm.Controls.CommandStyle.RadioButton;
            // 
            // commandDetails
            // 
            commandDetails.Properties.ID = 0;
            commandDetails.Properties.ImageInfo.DrawMode = Nevron.UI.WinForm.Controls.ImageDrawMode.ImageIndex;
            commandDetails.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.LibraryDetails_16;
            commandDetails.Properties.MenuOptions.CommandSize = new System.Drawing.Size(16, 16);
            commandDetails.Properties.Text = global::ProgramRelayFBD.Properties.Resources.Detailed;
            // 
            // commandThumbnails
            // 
            commandThumbnails.Properties.ID = 1;
            commandThumbnails.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.LibraryTile_16;
            commandThumbnails.Properties.MenuOptions.CommandSize = new System.Drawing.Size(16, 16);
            commandThumbnails.Properties.Text = global::ProgramRelayFBD.Properties.Resources.Tile;
            // 
            // commandList
            // 
            commandList.Properties.ID = 2;
            commandList.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.LibraryList_16;
            commandList.Properties.MenuOptions.CommandSize = new System.Drawing.Size(16, 16);
            commandList.Properties.Text = global::ProgramRelayFBD.Properties.Resources.List;
            // 
            // commandSort
            // 
            commandSort.Checked = true;
            commandSort.Properties.BeginGroup = true;
            commandSort.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.SortDescending_16;
            commandSort.Properties.TooltipText = global::ProgramRelayFBD.Properties.Resources.ShowAllComponents;
            // 
            // commandGroup
            // 
            commandGroup.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Folders_16;
            commandGroup.Properties.TooltipText = global::ProgramRelayFBD.Properties.Resources.FolderGroup;
            // 
            // commandDelete
            // 
            commandDelete.Properties.BeginGroup = true;
            commandDelete.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Delete_16;
            commandDelete.Properties.Style = Nevron.UI.WinForm.Controls.CommandStyle.PushButton;
            commandDelete.Properties.Text = global::ProgramRelayFBD.Properties.Resources.RemoveElementString;
            commandDelete.Properties.TooltipText = global::ProgramRelayFBD.Properties.Resources.RemoveElementFromLibrary;
            // 
            // LibraryBrowserView
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(mainPanel);
            Name = "LibraryBrowserView";
            Size = new System.Drawing.Size(237, 285);
            mainPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(libraryBrowser)).EndInit();
            toolBarPanel.ResumeLayout(false);
            toolBarPanel.PerformLayout();
            ResumeLayout(false);

        }

}
