/*
 * Turns parameter descriptors into a flat, lazily yielded stream of description nodes, building
 * catalog nodes from the backslash-separated path of each descriptor's mapping parameter.
 * Descriptors are paired with the mapping parameter found at their real variable address, sorted,
 * and grouped by that parameter's path. Groups without a path yield their descriptor nodes
 * unchanged. Otherwise each path prefix gets one catalog node plus a PROPERTY node and a
 * DESCRIPTOR node, numbered by a running counter and cached by path so later groups reuse shared
 * prefixes. Nested catalogs are attached to their owner's children, and only top-level catalogs
 * are yielded themselves.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.ProgrammableRelay;

using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public sealed class GenerateNodeCatalogsService : IGenerateNodeCatalogsService
    {
        internal const string UserCatalogName = "USERCATALOG";

        private readonly IMappingParameterRepository _mappingParameterRepository;
        private readonly IVariableInfoRepository _variableInfoRepo;
        private readonly UniquePropertyNodeFullValueManager _fullValueManager;
        private readonly UniqueIdManager _catalogUIdManager;

        public GenerateNodeCatalogsService(IMappingParameterRepository mappingParameterRepository, 
                                           IVariableInfoRepository variableInfoRepo, 
                                           UniquePropertyNodeFullValueManager fullValueManager,
                                           UniqueIdManager catalogUIdManager)
        {
            _mappingParameterRepository = mappingParameterRepository;
            _variableInfoRepo = variableInfoRepo;

            _fullValueManager = fullValueManager;
            _catalogUIdManager = catalogUIdManager;
        }


        /// <summary>
        /// Iterator method: the dictionary and counter are created per enumeration, and nothing
        /// runs until the result is enumerated.
        /// </summary>
        public IEnumerable<DescriptionItem> Generate(IParameterDescriptorRepository parameterDescriptorRepo, ProgramCode program)
        {
            var nodeCatalogs = new Dictionary<string, DescriptionItem>();
            int catalogNumber = 1;

            // Item2 is null when no mapping parameter exists at the address, which gives a null
            // group key that IsGroupWithoutCatalogs treats as "no catalog".
            foreach (var group in parameterDescriptorRepo.LoadAll()
                        .Select(item => (Item1: item, Item2: _mappingParameterRepository.LoadByRealVariableAddress(GetAddressByParameterDescriptor(item), _variableInfoRepo, program)))
                        .OrderBy(item => item, VariableAddressComparer.InstanceByParameter)
                        .GroupBy(item => item.Item2?.Path, item => item.Item1))
            {
                if(IsGroupWithoutCatalogs(group))
                {
                    foreach(var item in group)
                    {
                        yield return item.Node;
                    }

                    continue;
                }

                // Scan position in the group key; the loop visits each prefix in turn, e.g. "A\B"
                // gives "A" (separator at 1, index becomes 2) then "A\B" (no separator from 2,
                // index -1 ends the loop).
                int index = 0;

                var ownerPath = string.Empty;

                while (index >= 0)
                {
                    index = group.Key.IndexOf('\\', index);

                    // The post-increment moves past the separator so the next IndexOf starts after
                    // it; at the end index stays negative, which stops the while loop.
                    string path = IsEndOfPath(index) ? group.Key : group.Key.Substring(0, index++);

                    // An existing catalog only receives the group's nodes when this is the full
                    // path, and it still becomes the owner so deeper new catalogs attach beneath
                    // it.
                    if (nodeCatalogs.ContainsKey(path))
                    {
                        if (IsEndOfPath(index))
                        {
                            nodeCatalogs[path].Children.AddRange(group.Select(item => item.Node));
                        }

                        ownerPath = path;
                        continue;
                    }

                    // catalogNumber only grows when a catalog is created, so PR_/DES_ names are
                    // numbered consecutively from 1 within one enumeration.
                    string propertyName = $"PR_{UserCatalogName}{catalogNumber}";

                    string descriptorName = $"DES_{UserCatalogName}{catalogNumber}";

                    var nodeCat = NodeCatalogFactory.Create(propertyName, descriptorName);
                    
                    if (IsEndOfPath(index))
                    {
                        nodeCat.Children.AddRange(group.Select(item => item.Node));
                    }

                    // Only a catalog with no owner is yielded directly; nested catalogs reach the
                    // output through their parent's Children.
                    if(ownerPath == string.Empty)
                    {
                        yield return nodeCat;
                    }

                    // Every new catalog, nested or not, gets its own PROPERTY node with a freshly
                    // generated full value, yielded flat alongside the catalogs.
                    yield return new PropertySection(new DescriptionItem("PROPERTY")
                    {
                        OpeningAttributes = propertyName
                    })
                        .SetFullValue(_fullValueManager.Generate())
                        .PropertyNode;

                    yield return CreateDescriptorNode(path, descriptorName);

                    nodeCatalogs.Add(path, nodeCat);                    

                    // At the first prefix ownerPath is empty, which matches no stored path, so no
                    // parent is linked.
                    if (nodeCatalogs.TryGetValue(ownerPath, out DescriptionItem? ownerNode))
                    {
                        ownerNode.Children.Add(nodeCat);
                    }

                    catalogNumber++;

                    ownerPath = path;
                }
            }
        }

        /// <summary>
        /// IndexOf returns -1 once no further separator is found.
        /// </summary>
        private static bool IsEndOfPath(int index) => index < 0;

        /// <summary>
        /// Reads the VALUE attribute as an integer (hex-aware) and treats it as an input or output
        /// offset depending on the property node.
        /// </summary>
        private static VariableLocation GetAddressByParameterDescriptor(ParameterDescriptor descriptor)
        {
            string address = descriptor.Node.GetPropertyAttribute("VALUE");

            var addr = address.ParseWithHexRecognitionAsInt();

            if (PropertySection.IsInputParameter(descriptor.PropertyNode))
            {
                return VariableLocation.FromInputOffset(addr);
            }

            return VariableLocation.FromOutputOffset(addr);
        }

        private DescriptionItem CreateDescriptorNode(string path, string descriptorName)
        {
            var desNode = new DescriptorSection(new DescriptionItem("DESCRIPTOR")
            {
                OpeningAttributes = descriptorName
            })
                .SetUniqueId(_catalogUIdManager.GetNextId());

            // The display name is the last path segment, e.g. "A\B" gives "B"; a path with no
            // separator is used whole.
            int lastChunkIndex = path.LastIndexOf('\\');
            string shortName = lastChunkIndex < 0 ? path : path.Substring(lastChunkIndex + 1, path.Length - lastChunkIndex - 1);
            // A blank segment leaves the descriptor without a display name but it still consumes a
            // unique id.
            if (!string.IsNullOrWhiteSpace(shortName))
            {
                desNode.SetCurrentCultureDisplayName('\"' + shortName + '\"');
            }

            return desNode.DescriptorNode;
        }

        /// <summary>
        /// A null or empty key means the group gets no catalog; a key made only of spaces throws
        /// instead.
        /// </summary>
        private static bool IsGroupWithoutCatalogs(IGrouping<string, ParameterDescriptor> group)
        {
            var key = group.Key;

            if (string.IsNullOrEmpty(key))
            {
                return true;
            }
            else if (key.Trim(' ').Length == 0)
            {
                throw new System.InvalidOperationException();
            }

            return false;
        }

    }
}
