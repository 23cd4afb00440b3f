/*
 * Replaces the Android renderer for every Entry, but only an entry whose StyleId is "DateOfBirth"
 * gets a focus handler. On focus, its placeholder shows the lower-cased date pattern and the soft
 * keyboard is requested. On losing focus, the placeholder saved at first setup is restored.
 */
using System.Threading;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SymeNix.Sources;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(SymeNix.Droid.EntryRenderer))]

namespace SymeNix.Droid
{
    public class EntryRenderer : Xamarin.Forms.Platform.Android.EntryRenderer
    {
        private bool _initialized;

        private readonly Context _context;

        private string _originalPlaceHolder;

        public EntryRenderer(Context context) : base(context)
        {
            _context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Control is null until the base has built the native view, and _initialized keeps the
            // handler from being attached a second time when the element changes again.
            if (Control != null && !_initialized && e.NewElement.StyleId == "DateOfBirth")
            {
                _originalPlaceHolder = e.NewElement.Placeholder;

                Control.FocusChange += (sender, evt) =>
                {
                    if (evt.HasFocus)
                    {

                        // The update is queued on the thread pool and then posted back to the main
                        // thread, so it runs after the focus change itself has finished.
                        ThreadPool.QueueUserWorkItem(s => { Device.BeginInvokeOnMainThread(() =>
                        {
                            e.NewElement.Placeholder = DateConst.PatternFormat.ToLowerInvariant();
                            ((InputMethodManager)_context.GetSystemService(Context.InputMethodService)).ShowSoftInput(Control, ShowFlags.Implicit);
                        }); });
                    }
                    else
                    {
                        e.NewElement.Placeholder = _originalPlaceHolder;
                    }
                };

                _initialized = true;
            }
        }
    }
}
