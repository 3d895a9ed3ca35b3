/*
 * Converts diagram elements and connectors to and from their serializable store models. Dynamic
 * input/output elements and module input/output elements are handled here: each is rebuilt from
 * its snapshot together with a module resolved through the dynamic in-out proxy. Every other
 * element goes through ElementTranslator. Connectors map to simple or feedback store models.
 * During loading, each module lookup gets a host that suppresses user interaction and only
 * supports deserializing parameter descriptions.
 */
using Nevron.Diagram;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using System.Text.Json;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

/// <summary>
/// Транслятор документа.
/// </summary>
public class DrawingDocumentTranslator
{
    internal static Element From(BaseElementStoreModel storeModel, List<(Element,Guid)> connectedElements,IDynamicInOutProxy dynamicInOutProxy)
    {        
        // A new host is created on every call and shared by whichever module lookup the matched
        // case performs.
        var host = new DeserializingModuleHost();
        switch (storeModel)
        {
            case InputDynamicStoreModel input:
                return InputDynamicElement.FromSnapshot(input.CreatElementSnapshot(),dynamicInOutProxy.GetModule(input.ModuleName, input.Company, host));
            case OutputDynamicStoreModel output:
                return OutputDynamicElement.FromSnapshot(output.CreateElementSnapshot(),dynamicInOutProxy.GetModule(output.ModuleName, output.Company, host));
            case ModuleInputElementStoreModel input:
                return ModuleInputElement.FromSnapshot(input.CreateElementSnapshot(),dynamicInOutProxy.GetModule(input.ModuleName, input.Company, host));
            case ModuleOutputElementStoreModel output:
                return ModuleOutputElement.FromSnapshot(output.CreateElementSnapshot(),dynamicInOutProxy.GetModule(output.ModuleName, output.Company, host));
            default:
                // Only this fallback uses connectedElements; the four dynamic and module cases
                // ignore the list.
                return ElementTranslator.From(storeModel, connectedElements);
        }
    }

    /// <summary>
    /// Any connector store model other than the simple or feedback kind throws
    /// NotSupportedException.
    /// </summary>
    internal static Connector From(BaseConnectorStoreModel storeModel) =>
        storeModel switch
        {
            SimpleConnectorStoreModel connector => connector.CreateConnector(),
            FeedBackConnectorStoreModel connector => connector.CreateConnector(),
            _ => throw new NotSupportedException()
        };

    internal static BaseElementStoreModel To(Element element)
    {
        return element switch
        {
            InputDynamicElement dynamicInoutElement => InputDynamicStoreModel.From(dynamicInoutElement.CreateSnapshot()),
            OutputDynamicElement dynamicInoutElement => OutputDynamicStoreModel.From(dynamicInoutElement.CreateSnapshot()),
            ModuleInputElement input => ModuleInputElementStoreModel.From(input.CreateSnapshot()),
            ModuleOutputElement output => ModuleOutputElementStoreModel.From(output.CreateSnapshot()),
            _ => ElementTranslator.To(element)
        };
    }

    /// <summary>
    /// The feedback case must stay first, because the not-null pattern matches every connector; if
    /// the order were swapped, feedback connectors would be saved as simple ones.
    /// </summary>
    internal static BaseConnectorStoreModel To(Connector connector) =>
        connector switch
        {
            FeedBackConnector feedBackConnector => FeedBackConnectorStoreModel.From(feedBackConnector),
            not null => SimpleConnectorStoreModel.From(connector),
            _ => throw new NotSupportedException(connector.GetType().FullName),
        };
    /// <summary>
    /// During loading, message calls return DialogResult.None, and notifications and error reports
    /// do nothing. Context commands come back empty. Device description and free slot number calls
    /// throw NotSupportedException, so a module that needs them cannot be resolved through this
    /// host.
    /// </summary>
    private sealed class DeserializingModuleHost : IModuleHost, IShowingMessage, IDeviceDescriptor, IModelDeserializable<IContainerInputOutputParameterDescription>
    {
        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null, AQteck.MessageBox.IHyperLinkProcessor hyperLinkProcessor = null)
        {
            return DialogResult.None;
        }

        public void ShowNotification(string title, string message, Image image)
        {

        }

        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner = null)
        {

        }

        public DeviceDescription GetDeviceDescription()
        {
            throw new NotSupportedException();
        }

        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            return [];
        }

        public uint GetFreeSlotNumber()
        {
            throw new NotSupportedException();
        }

        public IContainerInputOutputParameterDescription Deserialize(string data)
        {
            // The JSON is read as the concrete ContainerInputOutputParameterDescription type and
            // returned through its interface.
            return JsonSerializer.Deserialize<ContainerInputOutputParameterDescription>(data);
        }
    }
}
