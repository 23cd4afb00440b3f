// Stand-in for Xamarin.Forms' Android platform (it can't run here). Forms.Init installs a headless
// platform: Device.PlatformServices on the Android main looper, timers, named sizes and the system
// resources Application needs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
#pragma warning disable CS0618
            Context = activity;
#pragma warning restore CS0618
            if (IsInitialized)
                return;
            LoadPackage(activity.GetType().Assembly);
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone here, whereas Xamarin.Forms on Android picks Tablet when
            // the smallest screen width is at least 600 dp.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        /// <summary>Loads every assembly the app ships, as the package holds them, so XAML finds their xmlns.</summary>
        private static void LoadPackage(Assembly assembly, HashSet<string> loaded = null)
        {
            loaded = loaded ?? new HashSet<string>();
            foreach (var reference in assembly.GetReferencedAssemblies())
            {
                if (!loaded.Add(reference.Name))
                    continue;
                try
                {
                    LoadPackage(Assembly.Load(reference), loaded);
                }
                catch (FileNotFoundException)
                {
                }
            }
        }

        private sealed class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// These are the fixed sizes of one phone screen, whereas Xamarin.Forms reads them from
            /// the device's display metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 2160);

            public override Size ScaledScreenSize => new Size(411, 823);

            public override double ScalingFactor => 2.625;
        }

        private sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Posts to the main looper of the moment; a new launch of the app prepares a new one.</summary>
        private static void Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        private sealed class AndroidTicker : Ticker
        {
            private Timer _timer;

            protected override void EnableTimer() =>
                _timer = new Timer(_ => Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        /// <summary>The app's private files: a folder in the temporary directory.</summary>
        private sealed class AppStorage : IIsolatedStorageFile
        {
            private static readonly string Root = Path.Combine(Path.GetTempPath(), "SymeNix.Android.files");

            private static string Full(string path) => Path.Combine(Root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        private sealed class AndroidPlatformServices : IPlatformServices
        {
            private static readonly HttpClient Http = new HttpClient();

            public bool IsInvokeRequired => Thread.CurrentThread != Looper.MainLooper.Thread;

            /// <summary>
            /// This is always Light, whereas Xamarin.Forms reads the night mode from the device's
            /// configuration.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Post(action);

            public Ticker CreateTicker() => new AndroidTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("X2")));
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>
            /// The cancellation token is ignored, so cancelling does not stop the request, unlike
            /// Xamarin.Forms, which passes the token to HttpClient.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri);

            public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

            /// <summary>
            /// This only prints the address, whereas Xamarin.Forms starts an activity with an
            /// ACTION_VIEW intent for it.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine("[device] open " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Post(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            public void QuitApplication() => Looper.MainLooper.Quit();

            /// <summary>
            /// This gives a fixed height of 40 and the width constraint, or 100 when the width is
            /// unbounded, instead of measuring a native view as Xamarin.Forms does.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? 100 : widthConstraint, 40));
        }
    }
}
