/*
 * Chooses the service that reads information from a connected device by looking at the connected
 * description's device family. A null description gives a not-connected reader. The
 * ContainersVer2System family gets a Modbus-based reader, assembled from the loaded device target,
 * the device's connection service, a template repository and a description repository. Every other
 * family gets a protocol reader that receives both the project's description and the connected
 * one. The local builder captures the factory's arguments and runs only when the switch picks that
 * arm.
 */
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;

using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed class DeviceInformationReaderServiceFactory
    {
        internal static IReadDeviceInformationService CreateByConnectedDescription(
            DeviceDescription connectedDescription,
            DrawingDocument project,
            IProjectSettingsModelRepository deviceAdjustmentOptionsRepo,
            IDeviceTargetRepository loadedTargetRepo,
            Device device)
        {
            // The null-conditional sends a null connectedDescription to the null arm, and project
            // is dereferenced only in the default arm.
            return connectedDescription?.DeviceFamily switch
            {
                ContainersVer2System => CreateCs2Service(),
                null => new NotConnectedDeviceInformationReaderService(),
                _ => new ReadDeviceInformationByJalmenexProtocolService(
                    project.DeviceDescription,
                    connectedDescription,
                    project,
                    deviceAdjustmentOptionsRepo,
                    loadedTargetRepo,
                    device)
            };

            ReadDeviceInformationService CreateCs2Service()
            {
                // Only a device package gives a ContainersDeviceTarget; without one the package is
                // reported missing.
                var cs2Target = loadedTargetRepo.GetByDevValue(connectedDescription.Dev) as ContainersDeviceTarget
                    ?? throw new ApplicationException(Properties.Resources.DeviceTargetNotFound);
                var modbusMaster = device.ConnectionService.CreateModbusMaster(
                        device,
                        -1
                );

                // The connection and the Modbus master both come from the same device's connection
                // service, so the reader talks through one device link.
                var communicationService = new ModbusParametersCommunicationService(
               device.ConnectionService.CreateModbusConnection(device),
               modbusMaster);

                var templateRepo = new ContainerTemplateRepository(
                       new DescriptionItemFileRepository());

                // This repository is built from the connected description rather than
                // project.DeviceDescription, so parameters follow the device that actually
                // answered.
                var DeviceDescriptionRepository = new DeviceDescriptionRepository(connectedDescription, deviceAdjustmentOptionsRepo);

                return new ReadDeviceInformationService(cs2Target,
                    communicationService,
                    templateRepo,
                    DeviceDescriptionRepository);
            }
        }
    }
}
