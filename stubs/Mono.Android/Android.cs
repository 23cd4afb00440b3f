// Stand-in for Mono.Android (the Android platform can't run here): only the members the Android
// head uses. An Activity's lifecycle calls come from the launcher stand-in (stubs/Android.Launcher).
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// The body is empty in this stub; in Mono.Android, Dispose releases the handle to the
        /// object's Java peer.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Java.Nio
{
    public class ByteBuffer : Java.Lang.Object
    {
        private readonly byte[] _data = new byte[0];

        public int Capacity() => _data.Length;

        /// <summary>
        /// The buffer is always empty here, so nothing is copied and dst keeps its bytes; Java's
        /// ByteBuffer.get(byte[]) throws BufferUnderflowException when fewer bytes remain than dst
        /// holds.
        /// </summary>
        public ByteBuffer Get(byte[] dst)
        {
            Array.Copy(_data, dst, Math.Min(dst.Length, _data.Length));
            return this;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        Q = 29,
        R = 30
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The simulated device runs Android 11.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _value;

        private Uri(string value)
        {
            _value = value;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _value;
    }
}

namespace Android.Graphics
{
    public readonly struct Color
    {
        private readonly int _argb;

        public Color(byte r, byte g, byte b, byte a)
        {
            _argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public static Color Argb(int a, int r, int g, int b) => new Color((byte)r, (byte)g, (byte)b, (byte)a);

        public int ToArgb() => _argb;
    }
}

namespace Android.Content.PM
{
    public enum ConfigChanges
    {
        ScreenSize = 1024
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public enum LaunchMode
    {
        SingleTask = 2
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
        None = 0
    }

    public class ResolveInfo : Java.Lang.Object
    {
    }

    /// <summary>The simulated device has no browser that offers custom tabs.</summary>
    public class PackageManager : Java.Lang.Object
    {
        public IList<ResolveInfo> QueryIntentServices(Android.Content.Intent intent, PackageInfoFlags flags) => new List<ResolveInfo>();
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
        NoHistory = 0x40000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri) : this(action)
        {
            Data = uri;
        }

        public string Action { get; }

        public Android.Net.Uri Data { get; }

        public string DataString => Data?.ToString();

        public string Package { get; private set; }

        private readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var value) ? value : null;

        public ActivityFlags Flags { get; private set; }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }

    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        public Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();

        /// <summary>
        /// Only the input method name yields a service here, and any other name gives null; Android
        /// returns the matching system service for each name it knows.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) =>
            name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager() : null;
    }
}

namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        public Android.Graphics.Color StatusBarColor { get; private set; }

        /// <summary>
        /// This only records the color; on Android the call also repaints the status bar.
        /// </summary>
        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
    }

    public class View : Java.Lang.Object
    {
        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public bool IsFocused { get; private set; }

        /// <summary>The view takes or loses the focus, and tells its listeners.</summary>
        public void SetFocus(bool focused)
        {
            if (IsFocused == focused)
                return;
            IsFocused = focused;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags
    {
        Implicit = 1
    }

    /// <summary>The simulated keyboard has nothing to show.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool ShowSoftInput(Android.Views.View view, ShowFlags flags) => true;
    }
}

namespace Android.Widget
{
    public class EditText : Android.Views.View
    {
    }
}

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }

        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }

        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string DataScheme { get; set; }

        public string DataHost { get; set; }

        public string DataPathPrefix { get; set; }

        public string[] Categories { get; set; }

        public bool AutoVerify { get; set; }
    }

    /// <summary>The lifecycle calls are made by the launcher stand-in, as Android makes them.</summary>
    public class Activity : Android.Content.Context
    {
        public Android.Views.Window Window { get; } = new Android.Views.Window();

        public Android.Content.Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Android.Content.Intent intent)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
        {
        }

        /// <summary>
        /// This only sets IsFinishing; on Android, Finish also ends the activity, and its lifecycle
        /// runs on through onPause to onDestroy.
        /// </summary>
        public void Finish() => IsFinishing = true;

        /// <summary>Android's calls into the activity, for the launcher stand-in.</summary>
        public void PerformCreate(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void PerformNewIntent(Android.Content.Intent intent) => OnNewIntent(intent);

        public void PerformResume() => OnResume();

        public void PerformPause() => OnPause();

        public void PerformActivityResult(int requestCode, Result resultCode, Android.Content.Intent data) => OnActivityResult(requestCode, resultCode, data);
    }
}

namespace Android.Media
{
    public class Image : Java.Lang.Object
    {
        public class Plane : Java.Lang.Object
        {
            public Java.Nio.ByteBuffer Buffer { get; set; }
        }

        public Plane[] Planes { get; set; } = new Plane[0];

        public Plane[] GetPlanes() => Planes;

        /// <summary>
        /// The body is empty in this stub; on Android, Close frees the image so that the reader can
        /// hand out another.
        /// </summary>
        public void Close()
        {
        }
    }

    /// <summary>The simulated device has no camera frames to hand out.</summary>
    public class ImageReader : Java.Lang.Object
    {
        public interface IOnImageAvailableListener
        {
            void OnImageAvailable(ImageReader reader);
        }

        public Image AcquireLatestImage() => null;
    }
}
