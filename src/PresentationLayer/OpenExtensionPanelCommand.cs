using System.Windows.Forms;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

namespace ProgramRelayFBD.PresentationLayer;

/// <summary>
/// Команда открытия панели расширения рядом с менеджером переменных.
/// </summary>
internal sealed class OpenExtensionPanelCommand : ICommand<(ManagerVariablesPresenter, ExtensionPanelPresenter, IMappingParameterComponent)>
{
    private readonly Form _owner;

    /// <summary>
    /// Конструктор команды.
    /// </summary>
    /// <param name="owner">Окно менеджера переменных, которому принадлежит панель.</param>
    public OpenExtensionPanelCommand(Form owner)
    {
        _owner = owner;
    }

    /// <summary>
    /// Shows the panel beside the owner and gives the variables presenter the command that closes it.
    /// The presenter takes an empty close command to mean that the panel is closed, so the command is
    /// reset whenever the panel closes, by the presenter or by the user.
    /// </summary>
    public void Execute((ManagerVariablesPresenter, ExtensionPanelPresenter, IMappingParameterComponent) parameter)
    {
        var (managerPresenter, extensionPanelPresenter, _) = parameter;
        var view = new ExtensionPanelView(extensionPanelPresenter)
        {
            Owner = _owner,
            StartPosition = FormStartPosition.Manual,
            Location = new System.Drawing.Point(_owner.Right, _owner.Top),
            Height = _owner.Height
        };
        view.FormClosed += (_, _) => managerPresenter.CloseExtensionPanelCommand = ActionCommand.Empty;
        managerPresenter.CloseExtensionPanelCommand = new ActionCommand(view.Close);

        extensionPanelPresenter.PanelVisible = true;
        view.Show();
    }
}
