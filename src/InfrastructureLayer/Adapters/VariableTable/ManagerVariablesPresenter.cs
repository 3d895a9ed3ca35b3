/*
 * Backs a variable manager view: it holds the variable table pages, tracks the current one, and
 * pushes a filter text to that page when it supports filtering. When no page is current, a
 * placeholder view is created on first request and disposed with the presenter. For the network
 * variables page it manages an extension panel, tracking its open state, button caption and
 * visibility in fields that are updated on every page change. InitializeCurrentPage selects the
 * starting page after construction. OpenExtensionPanelCommand must be assigned before any panel is
 * opened.
 */
using AQteck.MessageBox;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Views;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ProgramRelayFBD.MVP;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

public sealed class ManagerVariablesPresenter : BaseViewModel, IShowingMessage, IDisposable {

	/// <summary>
	/// Button captions: "&lt;&lt;" while the extension panel is open, "&gt;&gt;" while it is
	/// closed.
	/// </summary>
	private const string ExtensionPanelOpened = "<<";

	private const string ExtensionPanelClosed = ">>";

	private readonly string _textNullablePage;

	private readonly IMappingParameterRepository _mappingParameterRepository;

	private readonly IVariableManager _variableManager;

	private NotSettingsView? _nullablePage;

	private readonly List<IVariablesTablePage> _tableVariablePages;

	private IVariablesTablePage? _currentPage;

	private bool _disposed;


	private bool _canClearFilter;

	private string? _filterText;

	
	private readonly BaseVariableInfo? _currentVariableInfo;

	private bool _networkVariableExtensionPanelEnabled;
	
	/// <summary>
	/// True while the extension panel is open; it decides panel visibility and prevents a second
	/// automatic open.
	/// </summary>
	private bool _extensionPanelWasOpened;

	private readonly ExtensionPanelPresenter _extensionPanelPresenter;
	
	/// <summary>
	/// Set when the user closes the panel with the button, so that switching pages no longer
	/// reopens it automatically; cleared when the user opens it again.
	/// </summary>
	private bool _extensionPanelWasClosedByUser;

	public ICommand<(ManagerVariablesPresenter, ExtensionPanelPresenter, IMappingParameterComponent)> OpenExtensionPanelCommand { get; set; }

	public ICommand CloseExtensionPanelCommand { get; set; } = ActionCommand.Empty;
	

	public string NetworkVariableExtensionPanelText {
		get => _networkVariableExtensionPanelText;
		private set {
			_networkVariableExtensionPanelText = value;
			OnPropertyChanged();
		}
	}

	public bool NetworkVariableExtensionPanelVisible { get; init; }

	public bool NetworkVariableExtensionPanelEnabled {
		get => _networkVariableExtensionPanelEnabled;
		set {
			_networkVariableExtensionPanelEnabled = value;
			OnPropertyChanged();
		}
	}

	public bool FilterVisible => _currentPage is IFilterableView;

	/// <summary>
	/// Gets or sets filter text.
	/// </summary>
	public string? FilterText {
		get => _filterText;
		set {
			if (string.Equals(_filterText, value, StringComparison.CurrentCulture))
				return;
			// Clearing is allowed only for text with visible content; for example, "  " is stored
			// but leaves CanClearFilter false.
			_canClearFilter = !string.IsNullOrWhiteSpace(value);
			_filterText = value;
			
			// Only the current page is filtered here; another page receives the text when the
			// CurrentPage setter makes it current.
			UpdateFilter(_currentPage as IFilterableView);
			OnPropertyChanged();
		}
	}

	public bool CanClearFilter => _canClearFilter;


	public bool IsVariableInEditMode {
		get {
			try {
				// Any exception while reading the grid's edit state is treated as not editing.
				return _currentPage?.GetDataGrid()?.IsCurrentCellInEditMode ?? false;
			} catch (Exception) {
				return false;
			}
		}
	}

	internal ManagerVariablesPresenter(
		IEnumerable<IVariablesTablePage> tableVariablesPages,
		BaseVariableInfo? currentVariableInfo,
		string textNullablePage,
		IMappingParameterRepository mappingParameterRepository,
		IVariableManager variableManager,
		ExtensionPanelPresenter extensionPanelPresenter
	) {
		_textNullablePage = textNullablePage;
		_mappingParameterRepository = mappingParameterRepository;
		_variableManager = variableManager;
		_extensionPanelPresenter = extensionPanelPresenter;

		_tableVariablePages = new List<IVariablesTablePage>(tableVariablesPages);
		_currentVariableInfo = currentVariableInfo;
	}


	

	private string _networkVariableExtensionPanelText = ExtensionPanelClosed;

	internal IList<IVariablesTablePage> Pages => _tableVariablePages;
	
	public Control CurrentPage {
		get => _currentPage as Control
			?? _nullablePage
			?? (_nullablePage = new NotSettingsView(_textNullablePage) { Dock = DockStyle.Fill });
		set {
			if (_currentPage == value)
				return;

			// A page with errors blocks the switch: _currentPage stays, yet the updates below and
			// the change notification still run, so bindings read back the unchanged page.
			if (_currentPage == null || !_currentPage.IsErrorsExists())
				_currentPage = (IVariablesTablePage)value;

			UpdateFilter(_currentPage as IFilterableView);
			ChangeExtensionPanelEnabledByCurrentPage();
			// Runs before the visibility update, so an automatic open sets
			// _extensionPanelWasOpened first and the panel becomes visible in the same switch.
			CreateExtensionPanelForVariablesNetworkPage();
			ChangeExtensionPanelVisibleByCurrentPage();
			OnPropertyChanged();
		}
	}

	internal void OpenOrCloseExtensionPanel() {
		// The close command still being the empty placeholder is taken to mean the panel is
		// closed.
		if (CloseExtensionPanelCommand == ActionCommand.Empty) {
			OpenExtensionPanel();
			_extensionPanelWasClosedByUser = false;
			return;
		}

		// пользователь закрыт панель кнопкой
		CloseExtensionPanel();
		_extensionPanelWasClosedByUser = true;
	}


	/// <summary>
	/// Установка текущей страницы для отображения в менеджере.
	/// </summary>
	internal void InitializeCurrentPage() {
		// FindPageByVariableInfo returns the first page when no variable is given, so this branch
		// covers a given variable that no page contains.
		if (FindPageByVariableInfo(_tableVariablePages, _currentVariableInfo) is not Control page) {
			// The first page is still made current before the throw, so the manager has a page to
			// show.
			CurrentPage = (Control)_tableVariablePages.FirstOrDefault()!;
			
			throw new InvalidOperationException(
				string.Format(Resources.VariableNameAndVariableTypeNotFound,
					_currentVariableInfo!.NameVariable,
					_currentVariableInfo.TypeVariable.ToDisplayName()));
		}

		CurrentPage = page;
		
		if (_currentVariableInfo != null)
			_currentPage?.SetCurrentVariable(_currentVariableInfo);
	}

	/// <summary>
	/// Проверяет, допустимо ли закрывать манагер переменных.
	/// </summary>
	/// <returns>True, если таблица переменных не содержит ошибок.</returns>
	internal bool CanCloseManager() {
		return _currentPage == null || _currentPage.OnClosing();
	}

	/// <summary>
	/// Clears filter.
	/// </summary>
	internal void ClearFilter() {
		_filterText = string.Empty;
		_canClearFilter = false;

		OnPropertyChanged(nameof(CanClearFilter));
		// Every filterable page is cleared, not only the current one.
		foreach (var filterableContainer in _tableVariablePages.OfType<IFilterableView>()) {
			filterableContainer.ClearFilter();
		}
	}

	private void UpdateFilter(IFilterableView? filterableView) {
		if (filterableView == null)
			return;

		// The filter is pushed only when it differs, so switching back to a page with the same
		// text does not filter it again.
		if (string.Compare(_filterText, filterableView.Filter, StringComparison.CurrentCulture) != 0)
			filterableView.SetFilter(_filterText);
	}

	private void ChangeExtensionPanelEnabledByCurrentPage() {
		NetworkVariableExtensionPanelEnabled = _currentPage is VariablesNetworkPage;
	}

	private void ChangeExtensionPanelVisibleByCurrentPage() {
		// On other pages the panel is hidden without being closed, so going back to the network
		// page shows it again.
		_extensionPanelPresenter.PanelVisible = _currentPage is VariablesNetworkPage && _extensionPanelWasOpened;
	}

	private void CreateExtensionPanelForVariablesNetworkPage() {
		if (NetworkVariableExtensionPanelVisible
			&& _currentPage is VariablesNetworkPage
			&& !_extensionPanelWasClosedByUser
			&& !_extensionPanelWasOpened
		) {
			OpenExtensionPanel();
		}
	}

	private void OpenExtensionPanel() {
		var mappingParameterComponent = _extensionPanelPresenter.CreateMappingParameterComponent(
			_mappingParameterRepository, _variableManager);
		_extensionPanelPresenter.ParameterComponent = mappingParameterComponent;
		
		OpenExtensionPanelCommand.Execute(
			(this,  _extensionPanelPresenter, mappingParameterComponent));
		NetworkVariableExtensionPanelText = ExtensionPanelOpened;
		_extensionPanelWasOpened = true;
		
		// The panel starts on the properties of the variable selected in the current page.
		mappingParameterComponent.ShowPropertiesByVariableUId(_currentPage!.SelectedVariableDecorator.InfoVariable.UniqueId);
	}

	private void CloseExtensionPanel() {
		CloseExtensionPanelCommand.Execute();
		NetworkVariableExtensionPanelText = ExtensionPanelClosed;
		_extensionPanelWasOpened = false;
		_extensionPanelPresenter.ParameterComponent = null;
	}

	private static IVariablesTablePage? FindPageByVariableInfo(IEnumerable<IVariablesTablePage> pages, BaseVariableInfo? variableInfo) {
		// A null variable or the shared empty instance means no preference, so the first page is
		// used.
		if (variableInfo == null || ReferenceEquals(variableInfo, EmptyVariableInfo.Instance))
			return pages.FirstOrDefault();

		return pages.FirstOrDefault(item => item.ContainsVariable(variableInfo.UniqueId));
	}

	#region Реализация интерфейса IDisposable

	public void Dispose() {
		if (_disposed) return;

		// Only the placeholder is disposed; the table pages are passed in and not disposed here.
		_nullablePage?.Dispose();
		_disposed = true;
	}

	#endregion

	#region Реализация интерфейса IShowingMessage
	
	public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window? owner = null, IHyperLinkProcessor? hyperLinkProcessor = null) {
		// Without an explicit owner, the current page is used as the owner when it is a window.
		return MessageBoxEx.Show(text, Brand.Current.AppTitle, buttons, image, owner ?? _currentPage as IWin32Window, hyperLinkProcessor);
	}

	public void ShowNotification(string title, string message, Image image) {
		throw new NotSupportedException();
	}

	public void ShowErrorMessageWithDetails(Exception exception, IWin32Window? owner = null) {
		MessageBoxEx.ShowBaseErrorWithDetails(exception, Brand.Current.AppTitle, owner: owner, image: OwenSystemImages.Exclamation);
	}
	
	#endregion

}
