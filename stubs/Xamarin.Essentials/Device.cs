// Stand-in for Xamarin.Essentials' device features (its netstandard build throws on this machine).
// The device is simulated: the app's package and version come from its AndroidManifest.xml, the
// location from SYMENIX_LOCATION ("latitude,longitude"), permissions are granted unless named in
// SYMENIX_DENIED_PERMISSIONS, and what the app would open outside itself (links, maps, dialer,
// e-mail) is written to DeviceActions.Log and the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    public static class DeviceActions
    {
        private static readonly List<string> Entries = new List<string>();

        public static IReadOnlyList<string> Log
        {
            get { lock (Entries) return Entries.ToList(); }
        }

        internal static Task Record(string action)
        {
            lock (Entries) Entries.Add(action);
            Console.WriteLine("[device] " + action);
            return Task.CompletedTask;
        }
    }

    /// <summary>The app's package, read from the AndroidManifest.xml that the Android head ships beside it.</summary>
    public static class AppInfo
    {
        private static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";

        private static XElement Manifest
        {
            get
            {
                var path = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
                // When the manifest file is absent, PackageName, VersionString and BuildString all
                // come back null; Essentials reads them from the installed package instead.
                return File.Exists(path) ? XDocument.Load(path).Root : new XElement("manifest");
            }
        }

        public static string PackageName => (string)Manifest.Attribute("package");

        public static string VersionString => (string)Manifest.Attribute(Android + "versionName");

        public static string BuildString => (string)Manifest.Attribute(Android + "versionCode");

        public static void ShowSettingsUI() => DeviceActions.Record("AppInfo.ShowSettingsUI " + PackageName);
    }

    public static class VersionTracking
    {
        private const string VersionsKey = "VersionTracking.Versions";

        /// <summary>
        /// Keeps only the list of versions seen; the VersionTracking in Essentials also tracks
        /// builds and first-launch state.
        /// </summary>
        public static void Track()
        {
            var versions = Preferences.Get(VersionsKey, string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (!versions.Contains(CurrentVersion))
                Preferences.Set(VersionsKey, string.Join("|", versions.Concat(new[] { CurrentVersion })));
        }

        public static string CurrentVersion => AppInfo.VersionString;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;

        private DevicePlatform(string name)
        {
            _name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => _name == other._name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public override string ToString() => _name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Fixed to Android on whatever machine runs it, where Essentials reports the actual
        /// platform.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public enum ConnectionProfile
    {
        Unknown = 0,
        Bluetooth = 1,
        Cellular = 2,
        Ethernet = 3,
        WiFi = 4
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }

        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        /// <summary>
        /// Starts as Internet and changes only through SetNetworkAccess, whereas Essentials asks
        /// the device.
        /// </summary>
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        /// <summary>
        /// Always WiFi while there is any access, unlike Essentials, which reports the device's
        /// real connections.
        /// </summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            NetworkAccess == NetworkAccess.None ? new ConnectionProfile[0] : new[] { ConnectionProfile.WiFi };

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>The simulated network goes down or comes back, as the device would report it.</summary>
        public static void SetNetworkAccess(NetworkAccess access)
        {
            if (access == NetworkAccess)
                return;
            NetworkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access, ConnectionProfiles));
        }
    }

    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            internal bool IsDenied =>
                (Environment.GetEnvironmentVariable("SYMENIX_DENIED_PERMISSIONS") ?? string.Empty)
                    .Split(',').Select(p => p.Trim()).Contains(GetType().Name);
        }

        public class Camera : BasePermission
        {
        }

        public class Microphone : BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        /// <summary>
        /// Only Denied or Granted come back here; Essentials can also report Unknown, Disabled or
        /// Restricted.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(new TPermission().IsDenied ? PermissionStatus.Denied : PermissionStatus.Granted);

        /// <summary>
        /// Prompts nothing and returns the same status as CheckStatusAsync; Essentials asks the
        /// user when the permission is not yet granted.
        /// </summary>
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            CheckStatusAsync<TPermission>();
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message)
        {
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public enum DistanceUnits
    {
        Kilometers,
        Miles
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationAccuracy DesiredAccuracy { get; }
    }

    public class Location
    {
        private const double EarthRadiusKm = 6371.0;
        private const double KmPerMile = 1.609344;

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>The great-circle (haversine) distance between two points.</summary>
        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units)
        {
            double Radians(double degrees) => degrees * Math.PI / 180.0;
            var dLat = Radians(latitudeEnd - latitudeStart);
            var dLon = Radians(longitudeEnd - longitudeStart);
            var a = Math.Pow(Math.Sin(dLat / 2), 2) +
                    Math.Cos(Radians(latitudeStart)) * Math.Cos(Radians(latitudeEnd)) * Math.Pow(Math.Sin(dLon / 2), 2);
            var km = EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return units == DistanceUnits.Miles ? km / KmPerMile : km;
        }
    }

    public static class Geolocation
    {
        /// <summary>The simulated device location, or null when SYMENIX_LOCATION is not set.</summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            // The requested accuracy is ignored and no permission check runs, unlike Essentials,
            // which throws PermissionException when location is not granted.
            var setting = Environment.GetEnvironmentVariable("SYMENIX_LOCATION");
            if (string.IsNullOrWhiteSpace(setting))
                return Task.FromResult<Location>(null);
            var parts = setting.Split(',').Select(p => double.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToArray();
            return Task.FromResult(new Location(parts[0], parts[1]));
        }
    }

    public static class Launcher
    {
        /// <summary>
        /// Only tests that the text parses as an absolute URI; Essentials asks the device whether
        /// any app can open it.
        /// </summary>
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(Uri.TryCreate(uri, UriKind.Absolute, out _));

        public static Task OpenAsync(string uri) => DeviceActions.Record("Launcher.OpenAsync " + uri);

        public static Task OpenAsync(Uri uri) => OpenAsync(uri.ToString());
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options) =>
            DeviceActions.Record(string.Format(CultureInfo.InvariantCulture, "Map.OpenAsync {0},{1} {2}", latitude, longitude, options?.Name));
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => DeviceActions.Record("PhoneDialer.Open " + number);
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message) =>
            DeviceActions.Record($"Email.ComposeAsync {string.Join(";", message.To ?? new List<string>())} {message.Subject}");
    }

    public static class Platform
    {
        /// <summary>On Android it takes the activity; the simulated device needs nothing from it.</summary>
        public static void Init(object activity, object bundle)
        {
        }

        /// <summary>
        /// Does nothing here; Essentials passes these results to the permission request that is
        /// waiting.
        /// </summary>
        public static void OnRequestPermissionsResult<TPermission>(int requestCode, string[] permissions, TPermission[] grantResults)
        {
        }
    }
}
