using System;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using Xunit;

namespace ProgramRelayFBD.Tests.ApplicationLayer
{
    /// <summary>
    /// Pasting takes elements copied by this version or an older one, whatever their build, and
    /// refuses elements copied by a newer one.
    /// </summary>
    public class ClipboardTests
    {
        [Theory]
        [InlineData("1.2.9", "1.2.0", true)]
        [InlineData("1.1.0", "1.2.0", true)]
        [InlineData("1.3.0", "1.2.5", false)]
        public void CheckByVersion_ComparesMajorAndMinorOnly(string clipboardVersion, string currentVersion, bool compatible)
        {
            Assert.Equal(compatible, new CheckClipboardDataForCompatibility().CheckByVersion(Version.Parse(clipboardVersion), Version.Parse(currentVersion)));
        }
    }
}
