/*
 * Copies plugin packages that the current installation lacks from the AddOn folders of older
 * installed versions. Resolve gathers the older AddOn folders and asks the current content client
 * which packages are installed. It then opens a client on each older folder to find packages the
 * current installation does not have, and records the first folder that holds each id. The scan
 * stops early once every configured but missing id has a source. The recorded packages are then
 * copied into the current AddOn directory and that directory's access rules are widened. An
 * UnauthorizedAccessException anywhere in the run is swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using ContentUpdater;
using ContentUpdater.Configurations;
using Owen.ExternalInterfaces;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.Helper;

public class OlderVersionInstalledPluginResolver
{
    private readonly IContentClient _currentVersionClient;

    public OlderVersionInstalledPluginResolver(IContentClient currentVersionClient)
    {
        _currentVersionClient = currentVersionClient ?? throw new ArgumentNullException(nameof(currentVersionClient));
    }

    public async Task Resolve()
    {
        try
        {
            var olderFoldersVersion = FindOlderVersionFolders();
            var installed = (await _currentVersionClient.InstalledPackages().WithAggregatedExceptions()).ToList();

            var comparer = new PackageIdComparer();
            // These are the ids configured for the current version but not installed. They are
            // used only to decide when the folder scan can stop.
            var initiallyMissing = _currentVersionClient.Configuration.Packages.Select(c => c.Id)
                .Except(installed.Select(p => p.Id)).ToList();
            var packsToCopy = new Dictionary<string, string>();

            foreach (var directoryInfo in olderFoldersVersion)
            {
                if (AreEveryMissingPackagesFound(initiallyMissing, packsToCopy))
                {
                    break;
                }

                var client = ContentClientFactory.CreateClient((ClientConfiguration)_currentVersionClient.Configuration, directoryInfo);

                // Every package that the older folder has and the current installation lacks,
                // matched by Id, is recorded, even if its id is not among the configured ones.
                var missing = (await client.InstalledPackages()).Except(installed, comparer);

                foreach (var package in missing)
                {
                    // For each id, the first folder in enumeration order wins.
                    if (!packsToCopy.ContainsKey(package.Id))
                    {
                        packsToCopy[package.Id] = directoryInfo.FullName;
                    }
                }
            }

            CopyMissingPackages(packsToCopy);
        }
        catch (UnauthorizedAccessException)
        {
            // Can't handle this
        }
    }

    #region Private

    private static IEnumerable<DirectoryInfo> FindOlderVersionFolders()
    {
        try
        {
            // Keeps subfolders whose name parses as a Version, whose Minor part is smaller than
            // the running application's Minor, and which contain an AddOn folder. Major is not
            // compared. For example, with application minor 5, folder 1.4 qualifies and folder 1.6
            // does not.
            return Directory.GetDirectories(Brand.Current.CommonApplicationDataPath, "?.*")
                .Where(d => Version.TryParse(Path.GetFileName(d), out _))
                .Where(d => NativeMethods.ApplicationVersion.Minor > Version.Parse(Path.GetFileName(d)).Minor)
                .Where(d => Directory.Exists(Path.Combine(d, "AddOn")))
                .Select(d => new DirectoryInfo(Path.Combine(d, "AddOn")));
        }
        catch (DirectoryNotFoundException)
        {
            return Enumerable.Empty<DirectoryInfo>();
        }
    }

    private static bool AreEveryMissingPackagesFound(IEnumerable<string> initiallyMissing,
        IDictionary<string, string> found)
    {
        return !initiallyMissing.Except(found.Keys).Any();
    }

    private static void CopyMissingPackages(IDictionary<string, string> found)
    {
        foreach (var pair in found)
        {
            // Each package is a folder named by its id plus a sibling id.package.info file, and
            // both overwrite any existing copies.
            new DirectoryInfo(Path.Combine(pair.Value, pair.Key))
                .DirectoryCopy(Path.Combine(NativeMethods.AddOnDirectoryFullPath, pair.Key), true);

            var destinationFilePath = Path.Combine(NativeMethods.AddOnDirectoryFullPath, $"{pair.Key}.package.info");
            File.Copy(Path.Combine(pair.Value, $"{pair.Key}.package.info"), destinationFilePath, true);
        }

        GrantAccessToDirectory(NativeMethods.AddOnDirectoryFullPath);
    }

    private static void GrantAccessToDirectory(string fullPath)
    {
        try
        {
            var directoryInfo = new DirectoryInfo(fullPath);
            if (!directoryInfo.Exists)
            {
                return;
            }

            var acl = directoryInfo.GetAccessControl();
            // Grants the world SID full control, inherited by subfolders and files. Because of
            // InheritOnly, the rule is not applied to the folder itself.
            acl.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.InheritOnly,
                AccessControlType.Allow));
            directoryInfo.SetAccessControl(acl);
        }
        catch (InvalidOperationException)
        {
            throw new InvalidOperationException(string.Format(Properties.Resources.PluginAccessError,
                Path.GetDirectoryName(fullPath)));
        }
    }

    #endregion

    private class PackageIdComparer : IEqualityComparer<Package>
    {
        public bool Equals(Package x, Package y)
        {
            return x.Id == y.Id;
        }

        public int GetHashCode(Package package)
        {
            return package.Id.GetHashCode();
        }
    }
}
