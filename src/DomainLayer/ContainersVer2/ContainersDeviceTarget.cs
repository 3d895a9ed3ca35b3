/*
 * Describes a deployable device target. Deployment unpacks the device's resources into the device
 * bin folder, runs an injected utility-deployment command, and then unpacks firmware files into
 * the firmware folder. Cleanup is handed entirely to a second injected command. The extraction
 * service, both commands and the device image come from the constructor and are kept for the
 * object's life.
 */
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Helper;
using System.Drawing;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public sealed class ContainersDeviceTarget : BaseDeviceTarget
{
    private readonly IExtractDeviceResourcesService _extractDeviceResourcesService;
    private readonly ICommand _deployUtilsCommand;
    private readonly ICommand _cleanupDeploymentCommand;

    public ContainersDeviceTarget(DeviceDescription deviceDescription,
                                  IExtractDeviceResourcesService extractDeviceResourcesService,
                                  ICommand deployUtilsCommand,
                                  ICommand cleanupDeploymentCommand,
                                  Image deviceImage) :
        base(deviceDescription)
    {
        Image = deviceImage;
        // A description whose inputs or outputs do not each have their own variable index is refused.
        if (!InOutDescriptionVariableIndexSpecification.Instance.IsSatisfied(deviceDescription))
            throw new ArgumentException(null, nameof(deviceDescription));
        _extractDeviceResourcesService = extractDeviceResourcesService;
        _deployUtilsCommand = deployUtilsCommand;
        _cleanupDeploymentCommand = cleanupDeploymentCommand;
    }


    /// <summary>
    /// Runs three steps in fixed order: all resources, then the utility command, then firmware. An
    /// exception in any step stops the later ones.
    /// </summary>
    public override void Deploy()
    {
        _extractDeviceResourcesService.ExtractAllResourcesTo(OwenLogicFolderPath.OwenLogicBinDevicePath);
        _deployUtilsCommand.Execute();
        DeployFirmware();
    }

    public override void CleanupDeployment()
    {
        _cleanupDeploymentCommand.Execute();
    }

    private void DeployFirmware()
    {
        _extractDeviceResourcesService.ExtractFirmwareFilesTo(OwenLogicFolderPath.OwenLogicFirmwaresPath);
    }
}
