using System;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Services;
using Xunit;

namespace ProgramRelayFBD.Tests.ApplicationLayer
{
    /// <summary>
    /// New variables get a free indexed name, and names and comments are checked against the code
    /// page of the device that stores them.
    /// </summary>
    public class NamingTests
    {
        [Fact]
        public void GetIndexedName_GivesTheBareNameWhileItIsFree()
        {
            Assert.Equal("Var", new GetIndexedNameService().Get(new[] { "Other", "Var-1" }, "Var"));
        }

        [Fact]
        public void GetIndexedName_ReusesTheLowestFreeIndex()
        {
            Assert.Equal("Var-2", new GetIndexedNameService().Get(new[] { "Var", "Var-1", "Var - 3" }, "Var"));
        }

        [Fact]
        public void ValidateTextByCodePage_NamesEachCharacterTheDeviceCannotStoreOnce()
        {
            var service = new ValidateTextByCodePageService(1251);

            service.Validate("Насос 1");
            var error = Assert.Throws<FormatException>(() => service.Validate("a☺b☺★"));
            Assert.EndsWith(": ☺ ★", error.Message);
        }
    }
}
