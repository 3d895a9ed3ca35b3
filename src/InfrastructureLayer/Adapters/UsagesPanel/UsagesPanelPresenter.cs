/*
 * Backs the usages panel, which shows a tree of the places where an object is used. It builds the
 * tree from UsageData, attaches context menus, and runs a node's command on double click, Enter or
 * a menu choice. A usage whose target no longer exists is struck through, and the status line
 * reports when no usage in the tree is reachable. Errors from commands are shown as error messages
 * instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel
{
	/// <summary> Панель, на которой показываются все использования выбранного объекта. </summary>
	public sealed class UsagesPanelPresenter : MVP.BaseViewModel, IUsagesPanelPresenter, ApplicationLayer.SchemeEditor.IUsagesPanelPresenter
	{
		internal const string UsagesDockPanelName = "Usages";

		#region Private fields

		readonly IFormView _mainView;

		readonly IShowUsagesPanel _showUsagesPanel;

		readonly IShowingMessage _showMessage;

		readonly IContextMenuCommandFactory _contextMenuCommandFactory;

		readonly ICommand _releaseUsagesCommand;

		string _statusLineText;

		string _panelTitle;

		readonly RefreshFunctionUsagesCommand _refreshUsagesCommand;

		#endregion

		/// <inheritdoc cref="IUsagesPanelView" />
		public NTreeNode SelectedTreeNode { get; set; }

		/// <summary>
		/// Both setters compare with the current value and raise PropertyChanged only on a real
		/// change.
		/// </summary>
		public string PanelTitle
		{
			get => _panelTitle;
			set
			{
				if (String.Equals(value, _panelTitle, StringComparison.CurrentCulture))
					return;
				_panelTitle = value;
				OnPropertyChanged(nameof(PanelTitle));
			}
		}

		/// <summary> Коллекция узлов дерева, который есть в окне "использования". </summary>
		public NTreeNodeCollection TreeNodeCollection { get; set; } = new NTreeNodeCollection();

		/// <summary> Текст в статус строке. </summary>
		public string StatusLineText
		{
			// A status that was never set reads as an empty string, not null.
			get => _statusLineText ?? string.Empty;
			set
			{
				if (string.Equals(value, _statusLineText, StringComparison.CurrentCulture))
					return;
				_statusLineText = value;
				OnPropertyChanged(nameof(StatusLineText));
			}
		}

		/// <summary> Конструктор для загрузки значений. </summary>
		public UsagesPanelPresenter(IFormView mainView, IShowUsagesPanel showUsagesPanel,
			RefreshFunctionUsagesCommand refreshUsagesCommand, IShowingMessage showMessage,
			IContextMenuCommandFactory contextMenuCommandFactory, ICommand releaseUsagesCommand)
		{
			_mainView = mainView;
			_showUsagesPanel = showUsagesPanel;
			_refreshUsagesCommand = refreshUsagesCommand;
			_showMessage = showMessage;
			_contextMenuCommandFactory = contextMenuCommandFactory;
			_releaseUsagesCommand = releaseUsagesCommand;
		}

		/// <summary>
		/// The title is set before the panel is shown, and the tree is rebuilt after it is shown.
		/// </summary>
		public void ShowUsagesPanel(string title, IEnumerable<UsageData> usages)
		{
			PanelTitle = title;
			_showUsagesPanel.Show(this, _mainView);
			UpdateTree(usages);
		}

		public void ReleaseUsages()
		{
			try
			{
				_releaseUsagesCommand.Execute();
			}
			catch (Exception exception)
			{
				_showMessage.ShowErrorMessageWithDetails(exception);
			}
		}

		public void DoubleClickByTreeNode(NLightUIItem treeNode)
		{
			ExecuteTreeNodeCommand(treeNode);
		}

		/// <summary> Выполняем команды в зависимости от нажатых клавиш. </summary>
		/// <param name="args">Информация о нажатой клавиши.</param>
		public void HandleKeyPress(KeyEventArgs args)
		{
			// KeyData includes modifier keys, so Ctrl+Enter or Shift+F5 match neither branch.
			var pressedKeys = args.KeyData;

			// При нажатии на Enter открываем документ, по которому кликнули.
			if (pressedKeys == Keys.Enter)
			{
				if (SelectedTreeNode != null)
					ExecuteTreeNodeCommand(SelectedTreeNode);
			}

			// При нажатии на F5 обновляем панель.
			if (pressedKeys == Keys.F5)
				RefreshUsagesPanel();
		}

		/// <summary> Обновление дерева </summary>
		public void RefreshUsagesPanel()
		{
			// Re-runs the usage search through the refresh command and clears any not-exist status
			// left by an earlier click.
			UpdateTree(_refreshUsagesCommand.Execute(this));
			StatusLineText = String.Empty;
		}

		#region Private methods

		void UpdateTree(IEnumerable<UsageData> usages)
		{
			var nodes = UsagesPanelTreeNodesFactory.FromUsages(usages);
			FillTreeNodesWithContextMenu(nodes);
			// The collection is cleared and refilled rather than replaced, so the same collection
			// instance is kept.
			TreeNodeCollection.Clear();
			TreeNodeCollection.AddRange(nodes.ToArray());

			foreach (var node in nodes)
				node.Expand();
		}

		void FillTreeNodesWithContextMenu(IEnumerable<NTreeNode> nodes)
		{
			// One refresh command instance is shared by every node's context menu.
			var refreshUsagesPanelCommand = _contextMenuCommandFactory.CreateRefreshUsagesPanelCommand(this);
			// Materialized once, so the two passes below do not re-enumerate the caller's
			// sequence.
			nodes = nodes.ToList();

			var firstLevelNodes = nodes.Where(node => node.Parent == null);
			foreach (var node in firstLevelNodes)
			{
				node.ContextMenu = new NContextMenu();
				node.ContextMenu.Commands.Add(refreshUsagesPanelCommand);
			}

			// Root nodes get only the refresh command; every node with a parent also gets a
			// go-to-usage command, which runs ExecuteTreeNodeCommand on that node.
			var notFirstLevelNodes = nodes.GetAllTreeNodes().Where(node => node.Parent != null);
			foreach (var node in notFirstLevelNodes)
			{
				node.ContextMenu = new NContextMenu();
				node.ContextMenu.Commands.AddRange(new NCommand[]
				{
					_contextMenuCommandFactory.CreateGoToUsageCommand(ExecuteTreeNodeCommand, node), 
					refreshUsagesPanelCommand,
				});
			}
		}

		void ExecuteTreeNodeCommand(NLightUIItem treeNode)
		{
			try
			{
				// Если не существует функции или элемента в конвейере, на который ссылается данное использование, происходит exception.
				// Тогда тег будет null.
				(treeNode.Tag as ICommand)?.Execute();
				// Status is cleared when at least one node in the whole tree is not struck
				// through, and otherwise reads UsageNotExist; this check runs before this node's
				// own strike is removed.
				StatusLineText = TreeNodeCollection.GetAllTreeNodes().Any(item => IsNotStrike(item.Text)) ? string.Empty : Resources.UsageNotExist;
				if (!IsNotStrike(treeNode.Text))
				{
					// A node whose command now succeeds loses its strike tags.
					treeNode.Text = RemoveStrike(treeNode.Text);
				}
			}
			catch (UsageNotExistException)
			{
				// A node is wrapped in strike tags only once; a repeated failure on an already
				// struck node leaves its text and the status unchanged.
				if (IsNotStrike(treeNode.Text))
				{
					treeNode.Text = $"<strike>{treeNode.Text}</strike>";
					StatusLineText = Resources.UsageNotExist;
				}
			}
			catch (Exception exception)
			{
				_showMessage.ShowErrorMessageWithDetails(exception);
			}
		}

		static bool IsNotStrike(string text)
		{
			// Detects a strike by searching for the opening tag only.
			return text.IndexOf("<strike>", StringComparison.InvariantCulture) < 0;
		}

		static string RemoveStrike(string text)
		{
			return Regex.Replace(text, "</*strike>", string.Empty);
		}

		#endregion
	}
}
