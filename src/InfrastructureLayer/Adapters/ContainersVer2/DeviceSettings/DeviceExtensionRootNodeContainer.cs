/*
 * Supplies the fixed root tree node for extension modules: it builds a TreeNodeEx captioned from
 * resources and fills its context menu with commands the injected factory creates for that node.
 * It has no controls, model or editable parameters, so those members return null, editing members
 * throw NotSupportedException, and validation always succeeds.
 */
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;

internal sealed class DeviceExtensionRootNodeContainer : INodeContainer, IDisposable
{
    private readonly TreeNodeEx _treeNode;

    public DeviceExtensionRootNodeContainer
    (
        IDeviceExtensionRootNodeContextCommandFactory extensionModulesContextCommandFactory
    )
    {
        // The node is built first, holding this container, because the factory needs the node to
        // create its commands.
        _treeNode = new(this, new List<NCommand>())
        {
            Text = Resources.ExtensionModules
        };

        _treeNode.ContextCommands.AddRange(
            extensionModulesContextCommandFactory.CreateDeviceModuleContextCommands(_treeNode));
    }
    
     public System.Windows.Forms.Control TopControl 
     {
         get => null;
     }
     
     public System.Windows.Forms.Control Content
     {
         get => null;
     }
     
     public NTreeNode GetTreeNode()
     {
         return _treeNode;
     }

     public IModelInfo GetModelInfo()
     {
         return null;
     }
     
     public void UpdateTreeNodeText()
     {
         throw new NotSupportedException();
     }
     
     public void UpdateModelFromParameters(out string error)
     {
         throw new NotSupportedException();
     }
     
     public ValidationResult ValidateData()
     {
         return ValidationResult.Success;
     }
     
     public void Dispose()
     {
     }
}
