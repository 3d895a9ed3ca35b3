/*
 * Updates the main form's status-bar progress indicators and switches their visibility. Each
 * update method fetches its panel from the form view and skips the write when the value is
 * unchanged and a caption already exists. Otherwise it sets the value, a percentage caption and a
 * tooltip built from the value and the maximum. The system RAM and visualization RAM panels are
 * shown only from 80% usage upward and hidden below that. Set the maximum with SetMaxValueProgress
 * first, since the caption percentage and the 80% test depend on it.
 */
using Nevron.UI.WinForm.Controls;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;
using System;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

/// <summary>
/// Позволяет взаимодействовать с интерфейсом главной формы программы,
/// <br>обновляет индикаторы, отображаемые в статусной форме.</br>
/// </summary>
public sealed class StatusPanelIndicatorsPresenter : ApplicationLayer.SchemeEditor.IStatusPanelIndicatorsPresenter {
	
	private readonly ApplicationLayer.SchemeEditor.IInitializeIndicatorsService _initializeIndicatorsService;

	private readonly IFormView _mainView;

	public StatusPanelIndicatorsPresenter(
		ApplicationLayer.SchemeEditor.IInitializeIndicatorsService initializeIndicatorsService,
		IFormView mainView
	) {
		_initializeIndicatorsService = initializeIndicatorsService
			?? throw new ArgumentNullException(nameof(initializeIndicatorsService));
		_mainView = mainView
			?? throw new ArgumentNullException(nameof(mainView));
	}

	/// <summary>
	/// Initialize a panel with a maximum number containing in the container (program).
	/// </summary>
	/// <param name="statusPanelType">Вид панели в интерфейсе.</param>
	/// <param name="max">Устанавливаемое максимальное значение.</param>
	public void SetMaxValueProgress(TypeStatusPanel statusPanelType, int max) {
		// A missing panel for the requested type is an error, not a no-op; every method here fails
		// the same way.
		var progress = _mainView.GetStatusPanel(statusPanelType)
			?? throw new InvalidOperationException();

		if (progress.Properties.Minimum != 0) {
			progress.Properties.Minimum = 0;
		}

		// A maximum below 1 is raised to 1, so max 0 gives Maximum 1, and the usage tests that
		// divide by Maximum never divide by zero for a maximum set here.
		var maxValue = Math.Max(1, max);

		// The tooltip is rebuilt only when the maximum actually changes, using the bar's current
		// value; the caption is left as it is.
		if (progress.Properties.Maximum != maxValue) {
			progress.Properties.Maximum = maxValue;
			UpdateTooltipProgress(progress, progress.Properties.Value, Resources.String6);
		}
	}

	public void ChangeStatusPanelVisibled(TypeStatusPanel statusPanelType, VisibledStatusPanel visibledStatus, bool visibled) {
		var statusPanel = _mainView.GetStatusPanel(statusPanelType)
			?? throw new InvalidOperationException();

		// Hiding is unconditional, but showing also needs the panel's flag in StateStatusPanels;
		// without that flag a request to show leaves the panel as it was.
		if (!visibled) {
			_mainView.HideStatusPanel(statusPanel);
		} else if ((_mainView.StateStatusPanels & visibledStatus) != 0) {
			_mainView.ShowStatusPanel(statusPanel);
		}

		// Runs in both branches, so the panel's menu command follows the requested state even when
		// the flag keeps the panel hidden.
		ChangeIndicatorCommandEnabled(visibled, statusPanel);
	}

	public void UpdateFunctionalBlockCount(int value) {
		var functionBlockProgress = _mainView.GetStatusPanel(TypeStatusPanel.FunctionalBlock)
			?? throw new InvalidOperationException();

		// when value not updated
		if (functionBlockProgress.Value == value && !string.IsNullOrEmpty(functionBlockProgress.Properties.Text)) {
			// Because of the caption check, the first call always writes the text, even if the
			// value equals the bar's initial value.
			return;
		}

		// The value is set before the caption is built because Percent is read from the bar after
		// the new value is in place.
		functionBlockProgress.Value = value;
		functionBlockProgress.Properties.Text = string.Format(Resources.String234 + " {0}%", functionBlockProgress.Percent);
		UpdateTooltipProgress(functionBlockProgress, value, Resources.String6);
	}

	public void UpdateVariableCount(int value) {
		var variableProgress = _mainView.GetStatusPanel(TypeStatusPanel.Variable)
			?? throw new InvalidOperationException();

		// when value not updated
		if (variableProgress.Value == value && !string.IsNullOrEmpty(variableProgress.Properties.Text)) {
			return;
		}

		variableProgress.Value = value;
		variableProgress.Properties.Text = string.Format(Resources.String233 + " {0}%", variableProgress.Percent);
		UpdateTooltipProgress(variableProgress, value, Resources.String6);
	}

	public void UpdateStackValueUsed(int value) {
		var stackProgress = _mainView.GetStatusPanel(TypeStatusPanel.Stack)
			?? throw new InvalidOperationException();

		// when value not updated
		if (stackProgress.Value == value && !string.IsNullOrEmpty(stackProgress.Properties.Text)) {
			return;
		}

		stackProgress.Value = value;
		stackProgress.Properties.Text = string.Format(Resources.String230 + ": {0}%", stackProgress.Percent);
		UpdateTooltipProgress(stackProgress, value, Resources.String6);
	}

	public void UpdateRetainValueUsed(int value) {
		var retainProgress = _mainView.GetStatusPanel(TypeStatusPanel.Retain)
			?? throw new InvalidOperationException();

		// when value not updated
		if (retainProgress.Value == value && !string.IsNullOrEmpty(retainProgress.Properties.Text)) {
			return;
		}

		retainProgress.Value = value;
		retainProgress.Properties.Text = string.Format(Resources.String291 + ": {0}%", retainProgress.Percent);
		UpdateTooltipProgress(retainProgress, value, Resources.String6);
	}

	public void UpdateRamValueUsed(int value) {
		var ramProgress = _mainView.GetStatusPanel(TypeStatusPanel.Ram)
			?? throw new InvalidOperationException();

		// when value not updated
		if (ramProgress.Value == value && !string.IsNullOrEmpty(ramProgress.Properties.Text)) {
			return;
		}

		ramProgress.Value = value;
		ramProgress.Properties.Text = string.Format(Resources.String7 + ": {0}%", ramProgress.Percent);
		UpdateTooltipProgress(ramProgress, value, Resources.String6);
	}

	public void UpdateRomValueUsed(int value) {
		var romProgress = _mainView.GetStatusPanel(TypeStatusPanel.Rom)
			?? throw new InvalidOperationException();

		// when value not updated
		if (romProgress.Value == value && !string.IsNullOrEmpty(romProgress.Properties.Text)) {
			return;
		}

		romProgress.Value = value;
		romProgress.Properties.Text = string.Format(Resources.String5 + ": {0}%", romProgress.Percent);
		UpdateTooltipProgress(romProgress, value, Resources.String6);
	}

	public void UpdateSystemRetainValueUsed(int value) {
		var systemRetainProgress = _mainView.GetStatusPanel(TypeStatusPanel.SystemRetain)
			?? throw new InvalidOperationException();

		// when value not updated
		if (systemRetainProgress.Value == value && !string.IsNullOrEmpty(systemRetainProgress.Properties.Text)) {
			return;
		}

		systemRetainProgress.Value = value;
		systemRetainProgress.Properties.Text = string.Format(Resources.SystemRetainPanelText + ": {0}%", systemRetainProgress.Percent);
		UpdateTooltipProgress(systemRetainProgress, value, Resources.String6);
	}

	public void UpdateSystemRamValueUsed(int value) {
		var systemRamProgress = _mainView.GetStatusPanel(TypeStatusPanel.SystemRam)
			?? throw new InvalidOperationException();

		// Integer percentage of the maximum: with Maximum 100, a value of 79 hides the panel and
		// 80 shows it; with Maximum 99, 79 gives 7900 / 99 = 79 and still hides it.
		if (value * 100 / systemRamProgress.Properties.Maximum < 80) {
			ChangeStatusPanelVisibled(TypeStatusPanel.SystemRam, VisibledStatusPanel.SystemRam, false);
			return;
		}

		// when value updated
		if (systemRamProgress.Value != value || string.IsNullOrWhiteSpace(systemRamProgress.Properties.Text)) {
			systemRamProgress.Value = value;
			systemRamProgress.Properties.Text = string.Format(Resources.SystemRamPanelText + ": {0}%", systemRamProgress.Percent);
			// The tooltip text depends on whether the project's device family has a visualization
			// module.
			UpdateTooltipProgress(systemRamProgress, value,
				_mainView.GetProjectDocument().DeviceDescription.DeviceFamily.HasVisualizationModule()
					? Resources.SystemRamWithVizualizationToolTipMessage
					: Resources.SystemRamToolTipMessage);
		}

		// Reached at 80% or more even when nothing was rewritten, so a panel hidden by an earlier
		// low reading is shown again, subject to the StateStatusPanels flag.
		ChangeStatusPanelVisibled(TypeStatusPanel.SystemRam, VisibledStatusPanel.SystemRam, true);
	}
	
	public void UpdateVisualizationValueUsed(int value) {
		var visualizationRamProgress = _mainView.GetStatusPanel(TypeStatusPanel.VisualizationRam)
			?? throw new InvalidOperationException();

		// Same 80% rule as the system RAM panel, computed against this panel's own maximum.
		if (value * 100 / visualizationRamProgress.Properties.Maximum < 80) {
			ChangeStatusPanelVisibled(TypeStatusPanel.VisualizationRam, VisibledStatusPanel.VisualizationRam, false);
			return;
		}

		// when value updated
		if (visualizationRamProgress.Value != value || string.IsNullOrWhiteSpace(visualizationRamProgress.Properties.Text)) {
			visualizationRamProgress.Value = value;
			visualizationRamProgress.Properties.Text = string.Format(Resources.VisualizationRamPanelText + ": {0}%", visualizationRamProgress.Percent);
			UpdateTooltipProgress(visualizationRamProgress, value, Resources.VisualizationRamToolTipMessage);
		}

		ChangeStatusPanelVisibled(TypeStatusPanel.VisualizationRam, VisibledStatusPanel.VisualizationRam, true);
	}
	
	/// <summary>
	/// Tells in the status bar that the program is being debugged on line in the device.
	/// </summary>
	public void ShowOnlineDebugEnabled() {
		_mainView.SetStatusMessage(Resources.OnlineDebugPanelName);
	}

	public void InitializeIndicators(DeviceDescription deviceDescription) {
		_initializeIndicatorsService.InitializeByDeviceDescription(deviceDescription, this);
	}

	private static void UpdateTooltipProgress(NProgressBar progress, int value, string baseString) {
		// The format string receives the value as {0} and the bar's maximum as {1}.
		progress.TooltipInfo.ContentText = string.Format(baseString, value, progress.Properties.Maximum);
	}

	private void ChangeIndicatorCommandEnabled(bool enabled, Control statusBarPanel) {
		// The command is matched by its Tag: a StatusPanelState whose Panel is this very control
		// instance, not merely an equal one.
		var statusPanelCommandMenu = Array.Find(_mainView.CommandsStatusPanel,
			item => item.Properties.Tag is StatusPanelState state && ReferenceEquals(state.Panel, statusBarPanel));

		// Panels without a matching command are skipped silently.
		if (statusPanelCommandMenu is not null) {
			statusPanelCommandMenu.Enabled = enabled;
		}
	}

}
