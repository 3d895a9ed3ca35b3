/*
 * Compiles a user program and sends it to a device. WriteUserProgram runs the compiler into
 * memory, pads and frames the bytes, and hands the frames, together with a ProjectDeviceLoader, to
 * the programming controller. While it runs, two domain events raised during compilation are
 * turned into CompilerException, which aborts the write.
 */
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay.Events;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Series200 {
    public sealed class DefaultBuildEnvironment : IBuildEnvironment {
        readonly IProjectSettingsFacade _projectSettingsFacade;
        public DefaultBuildEnvironment(IProjectSettingsFacade projectSettingsFacade) {
            _projectSettingsFacade = projectSettingsFacade;
        }
        /// <summary>
        /// Pads the program with 0xFF bytes up to a non-zero multiple of 8 before framing. For
        /// example, 13 bytes become 16, and an empty program becomes 8 bytes of 0xFF. Despite its
        /// name it runs synchronously.
        /// </summary>
        static void PackUserProgramAsync(Stream framesStream, IEnumerable<byte> userProgram, Owen.ProgrammableRelay.DeviceDescription deviceDescription) {
            var program = userProgram.ToList();
            while (program.Count == 0 || program.Count % 8 != 0) {
                program.Add(0xff);
            }
            var framesProtocol = new Owen.ProgrammableRelay.Frames();
            framesProtocol.MakeFrames(deviceDescription, program.ToArray(), program.Count, new BinaryWriter(framesStream));
        }
        public async Task<bool> WriteUserProgram(BaseCompiler compiler, IProgrammingController programmingController, IProgrammingView programmingView, Owen.ProgrammableRelay.DeviceDescription deviceDescription, IEnumerable<Owen.ExternalInterfaces.IConfigurationParameters> configurationParameters, IMessageStreamOut messenger) {
            // The handlers are scoped by this using block, so the events raise CompilerException
            // only during this write. The incompatibility exception also carries the offending
            // element.
            using (DomainEvents.RegisterHandler<OutOfMemoryEvent>(ev => { throw new CompilerException(ev.Message); }).
                Union(DomainEvents.RegisterHandler<ElementNotCompatibleWithDeviceEvent>(ev => { throw new CompilerException(ev.Message, new[] { ev.Element }); }))) {
                using (var memory = new MemoryStream()) {
                    using (var framesStream = new MemoryStream()) {
                        // Compilation must finish before packing, because the packed bytes are the
                        // whole contents of memory.
                        await compiler.RunAsync(memory, true).WithAggregatedExceptions();
                        PackUserProgramAsync(framesStream, memory.ToArray(), deviceDescription);
                        var deviceController = new ProjectDeviceLoader(programmingView, configurationParameters, _projectSettingsFacade);
                        return await programmingController.Programming(framesStream, deviceController, messenger);
                    }
                }
            }
        }
    }
}
