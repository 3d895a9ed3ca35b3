using Owen.DeviceContainersVer2;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using Xunit;

namespace ProgramRelayFBD.Tests.Containers
{
    /// <summary>
    /// Linking the logic with a device's containers finds the node of a variable by its address written as hex
    /// and by a property its storage may write (RAM cannot, EEPROM can), counting nodes through sub-catalogs,
    /// then reads the node's value back at that index.
    /// </summary>
    public class ContainerNodeTests
    {
        private static ContainerDescriptor CreateContainer()
        {
            var catalog = new DescriptionItem("NODE_KAT");
            catalog.Children.Add(Node("0x0010", "P_RAM", "VAL_A"));
            var subCatalog = new DescriptionItem("NODE_KAT");
            subCatalog.Children.Add(Node("0x001A", "P_RAM", "VAL_B"));
            subCatalog.Children.Add(Node("0x001a", "P_EE", "VAL_C"));
            catalog.Children.Add(subCatalog);

            var properties = new DescriptionItem("PROPERTIES");
            properties.Children.Add(new DescriptionItem("PROPERTY") { OpeningAttributes = "P_RAM" }.SetPropertyValue("WRITE", "NO"));
            properties.Children.Add(new DescriptionItem("PROPERTY") { OpeningAttributes = "P_EE" }.SetPropertyValue("WRITE", "YES"));

            return new ContainerDescriptor(new[] { catalog, properties });
        }

        private static DescriptionItem Node(string address, string property, string value) =>
            new DescriptionItem("NODE")
                .SetPropertyValue("VALUE", value).SetPropertyAttribute("VALUE", address)
                .SetPropertyValue("PROPERTY", property);

        private static BaseVariable Variable(int address, StorageType storage) =>
            new(1, address, new VariableTemplate { ValueType = VariableType.Word, StorageType = storage });

        [Theory]
        [InlineData(StorageType.Ram, 1, "VAL_B")]
        [InlineData(StorageType.Ee, 2, "VAL_C")]
        public void TheNodeOfAVariable_IsFoundByAddressAndWritableProperty(StorageType storage, int index, string value)
        {
            var container = CreateContainer();

            var found = new FindNodeIndexService().FindByVariable(Variable(26, storage), container);

            Assert.Equal(index, found);
            Assert.Equal(value, new FindNodeValueService().FindByNodeIndex(found, container));
        }

        [Fact]
        public void AVariableWithoutANode_IsNotFound()
        {
            Assert.Equal(-1, new FindNodeIndexService().FindByVariable(Variable(27, StorageType.Ram), CreateContainer()));
        }
    }
}
