/*
 * Identifies a parameter by three parts: its display name, its container name and the chain of
 * catalog display names leading to it, joined with "->". FromParameterLocation finds the
 * parameter's descriptor by id and walks the container's catalog tree to collect the catalogs that
 * hold it. It then turns each catalog into its current-culture display name. Equality compares all
 * three parts, and a snapshot carries the same parts so FromSnapshot can rebuild an equal
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.Services;
using Owen.General;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Owen.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public sealed class ParameterPath : ValueObject<ParameterPath>
    {
        public const string Separator = "->";

        private readonly string _parameterName;
        private readonly string _pathFromCatalogNames;

        public string ContainerName { get; }
        /// <summary>
        /// For example, the catalog path "Inputs-&gt;Analog" with the parameter "Level" gives
        /// "Inputs-&gt;Analog-&gt;Level".
        /// </summary>
        public string FullPath => _pathFromCatalogNames + Separator + _parameterName;

        public ParameterPath(string parameterName, string containerName, string pathFromCatalogNames)
        {
            // An empty or null container name is rejected; the parameter name and catalog path are
            // rejected only when null, so empty strings are allowed for them.
            if (string.IsNullOrEmpty(containerName))
            {
                throw new ArgumentException(nameof(containerName));
            }

            ContainerName = containerName;
            _parameterName = parameterName ?? throw new ArgumentNullException(nameof(parameterName));
            _pathFromCatalogNames =
                pathFromCatalogNames ?? throw new ArgumentNullException(nameof(pathFromCatalogNames));
        }

        public static ParameterPath FromParameterLocation(ParameterLocation location,
            ContainerDescriptor container, IGetCurrentLanguage? getCurrentLanguage = null)
        {
            var findParameterDescriptorService = new FindDescriptorSectionService();

            // Only the children of each descriptor section are searched, not the section nodes
            // themselves.
            var descriptorNodes = container.GetDescriptorsSections().SelectMany(item => item.Children).ToList();
            var parameterDescriptor =
                findParameterDescriptorService.FindByParameterId(location.ParameterId.ToString(), descriptorNodes, getCurrentLanguage);

            if (parameterDescriptor is null)
            {
                throw new InvalidOperationException();
            }

            var stack = new List<DescriptionItem>();
            string descriptorOpeningAttribute = parameterDescriptor.Name;
            // The list is filled innermost catalog first, so it is reversed when joined; if no
            // catalog contains the descriptor, InvalidOperationException is thrown.
            var isGenerated = GeneratePath(container.GetNodeCatalogs(), stack, descriptorOpeningAttribute);

            if (!isGenerated)
            {
                throw new InvalidOperationException();
            }

            var catalogNames = stack.Select(item =>
                findParameterDescriptorService
                .FindByOpeningAttribute(item.GetPropertyValue("DESCRIPTOR"), descriptorNodes)
                .GetCurrentCultureDisplayName());

            // A null display name becomes an empty string.
            return new ParameterPath(parameterDescriptor.GetCurrentCultureDisplayName() ?? string.Empty, location.ContainerName,
                string.Join(Separator, catalogNames.Reverse()));
        }

        internal static ParameterPath FromSnapshot(ParameterPathSnapshot snapshot)
            => new(snapshot.ParameterName, snapshot.ContainerName, snapshot.PathFromCatalogNames);

        /// <summary>
        /// The snapshot constructor takes the container name first, unlike this class's
        /// constructor, which takes the parameter name first.
        /// </summary>
        public ParameterPathSnapshot CreateSnapshot() =>
            new(ContainerName, _parameterName, _pathFromCatalogNames);

        public ParameterPath ChangeParameterName(string name)
        {
            return new(name, ContainerName, _pathFromCatalogNames);
        }

        public bool EqualsParameterName(string name)
            => string.Equals(_parameterName, name, StringComparison.CurrentCulture);

        protected override IEnumerable<object?> GetEqualityAttributes()
        {
            yield return _parameterName;
            yield return ContainerName;
            yield return _pathFromCatalogNames;
        }

        /// <summary>
        /// Depth-first search: a catalog matches when one of its NODE children has a DESCRIPTOR
        /// that equals the target by ordinal comparison, or when a nested NODE_KAT catalog matches
        /// recursively. Each matching catalog is added as the recursion unwinds, so for root A
        /// holding B holding the node, the collection ends as B, A. The first match wins, and later
        /// catalogs are not examined.
        /// </summary>
        private static bool GeneratePath(IEnumerable<DescriptionItem> catalogs, ICollection<DescriptionItem> currentPath,
            string descriptorOpeningAttribute)
        {
            foreach (var catalog in catalogs)
            {
                bool isFound = catalog.Children.GetNodes("NODE")
                                   .FirstOrDefault(item => string.Equals(
                                       item.GetPropertyValue("DESCRIPTOR"),
                                       descriptorOpeningAttribute, StringComparison.Ordinal)) is not null ||
                               GeneratePath(catalog.Children.GetNodes("NODE_KAT"), currentPath,
                                   descriptorOpeningAttribute);

                if (isFound)
                {
                    currentPath.Add(catalog);
                    return true;
                }
            }

            return false;
        }

        public override string ToString()
        {
            return $"{nameof(ParameterPath)} [ParameterName={_parameterName}, " +
                $"ContainerName={ContainerName}, PathFromCatalogs={_pathFromCatalogNames}]";
        }
    }

    /// <summary>
    /// A plain holder of the three parts with no checks, so it accepts an empty container name,
    /// which FromSnapshot then rejects when rebuilding.
    /// </summary>
    public sealed class ParameterPathSnapshot
    {
        public string ContainerName { get; }
        public string ParameterName { get; }
        public string PathFromCatalogNames { get; }

        public ParameterPathSnapshot(string containerName, string parameterName, string pathFromCatalogNames)
        {
            ContainerName = containerName;
            ParameterName = parameterName;
            PathFromCatalogNames = pathFromCatalogNames;
        }
    }
}
