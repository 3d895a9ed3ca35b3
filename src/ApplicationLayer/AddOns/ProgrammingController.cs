/*
 * Implements the programming step as a series of events. It reads the whole frame stream from
 * position 0 into a byte array. It then has the loader write the configuration through an
 * event-publishing DeviceCommunication, sends the load command, and publishes
 * BuildProcessCompletedEvent carrying those bytes.
 */
using CommandProcessor;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFbd.Messages.Events.ProjectBuilding;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.AddOns
{
    public sealed class ProgrammingController : IProgrammingController
    {
        private readonly IEventAggregator _eventAggregator;

        public ProgrammingController(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public Task<bool> Programming(Stream framesStream, IDeviceLoader configurationLoader, IMessageStreamOut errorStreamOut)
        {
            var data = new byte[framesStream.Length];
            framesStream.Position = 0;
            framesStream.Read(data, 0, data.Length);

            // The progress counter is local and is not reported anywhere. CancellationToken.None
            // means the configuration write cannot be cancelled from here.
            int progress = 0;
            var deviceCommunication = new DeviceCommunication(_eventAggregator);
            configurationLoader.WriteConfigurationWithoutProtectionParameter(ref progress, deviceCommunication, CancellationToken.None);
            // Отправляем команду на включение логики
            deviceCommunication.SendLoadCmd();
            _eventAggregator.Publish(new BuildProcessCompletedEvent(data));
            // The result is an already completed true: all device work has been handed off as
            // published events.
            return Task.FromResult(true);
        }
    }
}
