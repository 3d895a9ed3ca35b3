/*
 * Wraps the main window's docking manager behind IMainFrameFacade and holds the library, property
 * and variables panels it needs to rebuild the default layout. Calls that change the layout are
 * wrapped in SuspendPainting and ResumePainting, so the window redraws once after the whole
 * change. The constructor docks the variables panel on the left and collapses it to auto-hide, and
 * ResetDockLayout rebuilds the same arrangement after clearing the layout.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Docking;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.DomainLayer.Helper;

internal sealed class MainFrameFacade : IMainFrameFacade
{
	#region Fields

	private readonly NDockManager _dockManager;
	private readonly NDockingPanel _panelLibrary;
	private readonly NDockingPanel _panelProperty;
    private readonly NDockingPanel _variablesPanel;

    #endregion
	#region Constructor

	public MainFrameFacade(NDockManager dockManager, NDockingPanel panelLibrary, 
																NDockingPanel panelProperty,
                                                                NDockingPanel variablesPanel)
	{
		_dockManager = dockManager;
		_panelLibrary = panelLibrary;
		_panelProperty = panelProperty;
        _variablesPanel = variablesPanel;

        AddDockPanel(_variablesPanel, DockStyle.Left);
		_variablesPanel.AutoHide(AutoHideLocation.Left);
	}

	#endregion
	#region Methods

	/// <inheritdoc />
	public void AddDockPanel(INDockingPanel panel, DockStyle dockStyle)
	{
		_dockManager.SuspendPainting();
		// The panel is docked into the root zone first and then collapsed to auto-hide on the
		// matching side. Only Bottom, Left and Right have a side; any other style makes
		// FromDockStyle throw NotSupportedException.
		panel.PerformDock(_dockManager.RootContainer.RootZone, dockStyle);
		panel.AutoHide(FromDockStyle(dockStyle));
		_dockManager.ResumePainting(true);
	}

	/// <inheritdoc />
	public void ShowDockPanel(INDockingPanel panel, DockStyle style = DockStyle.Bottom)
	{
		panel.Display();

		// If Display leaves the panel invisible, it is docked into the document area with the
		// given style.
		if (!panel.Visible)
		{
			panel.PerformDock(_dockManager.DocumentManager.DocumentViewHost, style);
		}
	}
	
	/// <inheritdoc />
	public void ShowDockPanelAsAutoHide(INDockingPanel panel, DockStyle style = DockStyle.Bottom)
	{
		_dockManager.SuspendPainting();
		panel.PerformDock(_dockManager.DocumentManager.DocumentViewHost, style);
		// The auto-hide side is always Bottom, whatever style is passed.
		panel.AutoHide(AutoHideLocation.Bottom);
		_dockManager.ResumePainting(true);
		
		panel.Activate();
	}

	/// <inheritdoc />
	public void SetContent(NDockingPanel panel, Control control)
	{
		// The earlier content is disposed first, so the panel holds only the new control.
		ClearControlCollectionDockingPanel(panel);
		panel.Controls.Add(control);
	}

	/// <inheritdoc />
	public void HideDockPanel(INDockingPanel panel)
	{
		_dockManager.SuspendPainting();
		panel.Close();
		_dockManager.ResumePainting(true);
	}

	/// <inheritdoc />
	public void UnregisterDockPanel(INDockingPanel panel)
	{
		_dockManager.SuspendPainting();
		panel.Close();
		// The panel is disposed before the manager unregisters it.
		panel.Dispose();
		_dockManager.UnregisterDockPanel(panel);
		_dockManager.ResumePainting(true);
	}

	/// <inheritdoc />
	public void ResetDockLayout()
	{
		_dockManager.SuspendPainting();
		_dockManager.ResetLayout();

		// Builds a tree under the root: a horizontal zone with the document host at index 0 and a
		// vertical column at index 1, which holds the library host above the property host. Each
		// is given a preferred width of 266 pixels.
		var root = _dockManager.RootContainer.RootZone;
		var mainVerticalZone = new NDockZone(Orientation.Horizontal) { Index = 0 };
		var panelsHorizontalZone = new NDockZone(Orientation.Vertical) { Index = 1, SizeInfo = { PrefferedSize = new System.Drawing.Size(266, 200) } };

		var panelLibraryZone = new NDockingPanelHost(Orientation.Horizontal) { Index = 0, SizeInfo = { PrefferedSize = new System.Drawing.Size(266, 229) } };
		var panelPropertyZone = new NDockingPanelHost(Orientation.Horizontal) { Index = 1, SizeInfo = { PrefferedSize = new System.Drawing.Size(266, 214) } };

		mainVerticalZone.AddChild(_dockManager.DocumentManager.DocumentViewHost);
		mainVerticalZone.AddChild(panelsHorizontalZone);

		panelsHorizontalZone.AddChild(panelLibraryZone);
		panelsHorizontalZone.AddChild(panelPropertyZone);

		panelLibraryZone.AddChild(_panelLibrary);
		panelPropertyZone.AddChild(_panelProperty);

		root.AddChild(mainVerticalZone);
		root.Orientation = Orientation.Horizontal;

        // The variables panel is not part of the rebuilt tree, so it is docked on the left again
        // afterward.
        _variablesPanel.PerformDock(_dockManager.RootContainer.RootZone, DockStyle.Left);

        _dockManager.ResumePainting(true);
	}

	/// <inheritdoc />
	public void ClearControlCollectionDockingPanel(NDockingPanel dockingPanel)
	{
		foreach (var control in dockingPanel.Controls.Cast<Control>())
		{
			control.Dispose();
		}
		dockingPanel.Controls.Clear();
	}

	#endregion
	#region Private

	private static AutoHideLocation FromDockStyle(DockStyle dockStyle) =>
		dockStyle switch
		{
            DockStyle.Bottom => AutoHideLocation.Bottom,
            DockStyle.Left => AutoHideLocation.Left,
            DockStyle.Right => AutoHideLocation.Right,
            _ => throw new NotSupportedException()
        };

	#endregion
}
