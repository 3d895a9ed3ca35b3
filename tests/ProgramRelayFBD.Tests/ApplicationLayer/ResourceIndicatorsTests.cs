using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using Xunit;

namespace ProgramRelayFBD.Tests.ApplicationLayer
{
    /// <summary>
    /// The status bar's resource indicators take their maximums from the device's description, so a new project's
    /// program (the device's own inputs and outputs, no blocks, a little code) stays below each of them.
    /// </summary>
    public class ResourceIndicatorsTests
    {
        [Theory]
        [InlineData("relay8.tag")]
        [InlineData("relay12.tag")]
        public void EveryShippedRelayGivesTheBarsMaximumsANewProgramFitsIn(string tag)
        {
            var description = ShippedDevices.Load(tag);
            var indicators = new RecordedIndicators();

            new InitializeIndicatorsService().InitializeByDeviceDescription(description, indicators);

            Assert.True(indicators.Maximums[TypeStatusPanel.Variable] > description.InputDescriptions.Count + description.OutputDescriptions.Count);
            Assert.True(indicators.Maximums[TypeStatusPanel.FunctionalBlock] > 0);
            Assert.True(indicators.Maximums[TypeStatusPanel.Rom] > 0);
        }

        /// <summary>Keeps the maximum set for each panel.</summary>
        private sealed class RecordedIndicators : IStatusPanelIndicatorsPresenter
        {
            public Dictionary<TypeStatusPanel, int> Maximums { get; } = new();

            public void SetMaxValueProgress(TypeStatusPanel statusPanelType, int max) => Maximums[statusPanelType] = max;

            public void ChangeStatusPanelVisibled(TypeStatusPanel statusPanelType, VisibledStatusPanel visibledStatus, bool visibled) { }

            public void UpdateFunctionalBlockCount(int value) { }

            public void UpdateVariableCount(int value) { }

            public void UpdateStackValueUsed(int value) { }

            public void UpdateRetainValueUsed(int value) { }

            public void UpdateRamValueUsed(int value) { }

            public void UpdateRomValueUsed(int value) { }

            public void UpdateSystemRamValueUsed(int value) { }

            public void UpdateSystemRetainValueUsed(int value) { }

            public void UpdateVisualizationValueUsed(int value) { }
        }
    }
}
