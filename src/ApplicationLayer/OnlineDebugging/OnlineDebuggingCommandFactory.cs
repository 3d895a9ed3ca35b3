/*
 * Builds the command contexts for the start and stop debugging buttons, each showing its resource
 * image drawn to fit while keeping its aspect ratio.
 */
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    public static class OnlineDebuggingCommandFactory
    {
        /// <summary>
        /// Returns a new context on every call, so callers never share one instance.
        /// </summary>
        public static NCommandContext CreateStartDebuggingContext()
        {
            return new NCommandContext
            {
                Properties =
                {
                    ImageInfo =
                    {
                        Image = Resources.SimulatorPlay_24,
                        DrawMode = ImageDrawMode.AspectFit
                    }
                }
            };
        }

        public static NCommandContext CreateStopDebuggingContext()
        {
            return new NCommandContext
            {
                Properties =
                {
                    ImageInfo =
                    {
                        Image = Resources.Stop_24,
                        DrawMode = ImageDrawMode.AspectFit
                    }
                }
            };
        }
    }
}
