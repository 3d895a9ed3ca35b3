/*
 * Supplies a minimal module host tied to one DeviceDescription fixed at construction, and turns
 * JSON text into an input/output parameter description. Messages and error details are shown
 * through MessageBoxEx with the current brand's application title. Notification, context-command
 * and slot-number requests throw NotSupportedException on every call.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using System;
using System.Drawing;
using System.Windows.Forms;
using AQteck.MessageBox;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using System.Text.Json;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public sealed class InputOutputModuleHost: IModuleHost, IModelDeserializable<IContainerInputOutputParameterDescription>
{
  private readonly DeviceDescription _deviceDescription;

  public InputOutputModuleHost(DeviceDescription deviceDescription)
  {
    _deviceDescription = deviceDescription;
  }

  public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window? owner = null, IHyperLinkProcessor? hyperLinkProcessor = null)
    => MessageBoxEx.Show(text, Brand.Current.AppTitle, buttons, image, null, hyperLinkProcessor);

  public void ShowNotification(string title, string message, Image image) => throw new NotSupportedException();

  public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner)
    => MessageBoxEx.ShowBaseErrorWithDetails(exception, Brand.Current.AppTitle);

  public DeviceDescription GetDeviceDescription() => _deviceDescription;

  public NCommand[] GetContextCommands(TreeNodeEx ownerNode) => throw new NotSupportedException();

  public uint GetFreeSlotNumber() => throw new NotSupportedException();

  /// <summary>
  /// The JSON is read into the concrete ContainerInputOutputParameterDescription, since
  /// System.Text.Json cannot create an instance of an interface type; a JSON literal null yields
  /// null.
  /// </summary>
  public IContainerInputOutputParameterDescription Deserialize(string data)
    => JsonSerializer.Deserialize<ContainerInputOutputParameterDescription>(data);
}
