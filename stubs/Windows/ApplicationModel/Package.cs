// Stand-in for Windows.ApplicationModel.Package (the package identity of the UWP app the tray ships
// in) and Windows.ApplicationModel.Core.AppListEntry (its launchable app).
// Settings: IGCC_PACKAGE_FAMILY_NAME (default "IGCC.UIApp_local"), IGCC_PACKAGE_LOCATION (default the
// folder of the running program), IGCC_UIAPP_COMMAND (shell command LaunchAsync starts; unset -> false).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;
using Windows.Foundation;
using Windows.Storage;

namespace Windows.ApplicationModel
{
    public sealed class Package
    {
        private static readonly Lazy<Package> current = new Lazy<Package>(() => new Package());

        public static Package Current => current.Value;

        public PackageId Id { get; }

        public StorageFolder InstalledLocation { get; }

        private Package()
        {
            var familyName = Environment.GetEnvironmentVariable("IGCC_PACKAGE_FAMILY_NAME");
            Id = new PackageId(string.IsNullOrEmpty(familyName) ? "IGCC.UIApp_local" : familyName);
            var location = Environment.GetEnvironmentVariable("IGCC_PACKAGE_LOCATION");
            InstalledLocation = new StorageFolder(string.IsNullOrEmpty(location) ? AppDomain.CurrentDomain.BaseDirectory : location);
        }

        public IAsyncOperation<IReadOnlyList<AppListEntry>> GetAppListEntriesAsync()
        {
            // This stub always gives exactly one entry, whatever the package declares. Windows
            // lists the entries the package manifest declares.
            IReadOnlyList<AppListEntry> entries = new[] { new AppListEntry() };
            return new AsyncOperation<IReadOnlyList<AppListEntry>>(Task.FromResult(entries));
        }
    }

    public sealed class PackageId
    {
        public string FamilyName { get; }

        internal PackageId(string familyName) { FamilyName = familyName; }
    }
}

namespace Windows.ApplicationModel.Core
{
    public sealed class AppListEntry
    {
        internal AppListEntry() { }

        /// <summary>Starts the IGCC_UIAPP_COMMAND shell command; false when it is unset or cannot start.</summary>
        public IAsyncOperation<bool> LaunchAsync()
        {
            return new AsyncOperation<bool>(Task.Run(() =>
            {
                var command = Environment.GetEnvironmentVariable("IGCC_UIAPP_COMMAND");
                if (string.IsNullOrEmpty(command))
                    return false;
                try
                {
                    // The stub runs a shell command through /bin/sh instead of activating the app
                    // entry as Windows does.
                    var start = new ProcessStartInfo("/bin/sh") { UseShellExecute = false };
                    start.Arguments = "-c \"" + command.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                    using (Process.Start(start))
                        return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }));
        }
    }
}
