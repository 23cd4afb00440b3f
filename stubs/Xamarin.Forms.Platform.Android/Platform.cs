// Stand-in for Xamarin.Forms' Android platform (it can't run here): the screen. Whenever the main
// looper is idle it finds the page on top (a popup, a modal page, else the current page of the
// main page), sends it Appearing and the page it covers Disappearing, gives views their registered
// renderers as they join the app, and keeps the alert dialog a page shows until it is answered.
// The host (the launcher stand-in) reads the screen and prints it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class Platform
    {
        internal static readonly BindableProperty RendererProperty =
            BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        private readonly Context _context;
        private Page _mainPage;
        private Page _page;

        internal Platform(Context context)
        {
            _context = context;
            Looper.MainLooper.Idle += Refresh;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => CurrentAlert = alert);
        }

        /// <summary>Shows the application: its views get their renderers as they join it, before anyone talks to them.</summary>
        internal void Attach(Application application)
        {
            application.DescendantAdded += (sender, e) => CreateRenderers(e.Element);
            Refresh();
        }

        /// <summary>The alert dialog on show, until a button of it is pressed.</summary>
        public static AlertArguments CurrentAlert { get; private set; }

        /// <summary>Presses the accept (true) or cancel (false) button of the alert on show.</summary>
        public static void AnswerAlert(bool accept)
        {
            var alert = CurrentAlert ?? throw new InvalidOperationException("No alert is on show.");
            CurrentAlert = null;
            alert.SetResult(accept);
        }

        /// <summary>The page on top of the screen.</summary>
        public static Page CurrentPage { get; private set; }

        internal void Refresh()
        {
            var application = Application.Current;
            if (application?.MainPage == null)
                return;
            if (application.MainPage != _mainPage)
            {
                _mainPage?.SendDisappearing();
                _mainPage = application.MainPage;
                CreateRenderers(_mainPage);
                _mainPage.SendAppearing();
            }
            // A popup shows over the page without the page disappearing.
            var page = FindTopPage(_mainPage.Navigation.ModalStack.LastOrDefault() ?? _mainPage);
            if (page != _page)
            {
                if (_page != null && _page != _mainPage)
                    _page.SendDisappearing();
                _page = page;
                page.SendAppearing();
                CreateRenderers(page);
            }
            var top = (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? page;
            if (top == CurrentPage)
                return;
            CurrentPage = top;
            CreateRenderers(top);
        }

        private static Page FindTopPage(Page page)
        {
            while (true)
            {
                switch (page)
                {
                    case Shell shell when shell.CurrentItem?.CurrentItem?.CurrentItem != null:
                        var content = (IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem;
                        var shown = shell.CurrentPage ?? content.GetOrCreateContent();
                        if (shown == null || shown == page)
                            return page;
                        page = shown;
                        break;
                    case IPageContainer<Page> container when container.CurrentPage != null:
                        page = container.CurrentPage;
                        break;
                    default:
                        return page;
                }
            }
        }

        private static readonly PropertyInfo IsPlatformEnabled =
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        private void CreateRenderers(Element element)
        {
            // A page on the platform may show its alerts.
            if (element is Page shown)
                IsPlatformEnabled.SetValue(shown, true);
            if (element is VisualElement visual && visual.GetValue(RendererProperty) == null)
            {
                var rendererType = Registrar.Registered.GetHandlerType(visual.GetType());
                if (rendererType != null && typeof(IVisualElementRenderer).IsAssignableFrom(rendererType))
                {
                    var renderer = (IVisualElementRenderer)Activator.CreateInstance(rendererType, _context);
                    visual.SetValue(RendererProperty, renderer);
                    renderer.SetElement(visual);
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                CreateRenderers(child);
        }
    }

    public interface IVisualElementRenderer
    {
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    /// <summary>The native view of an element: its focus follows the element's focus requests.</summary>
    public abstract class ViewRenderer<TView, TNativeView> : IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View, new()
    {
        private static readonly BindablePropertyKey IsFocusedPropertyKey = (BindablePropertyKey)typeof(VisualElement)
            .GetField("IsFocusedPropertyKey", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        protected ViewRenderer(Context context)
        {
            Context = context;
        }

        protected Context Context { get; }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = (TView)element;
            Control = new TNativeView();
            Control.FocusChange += (sender, e) => ((IElementController)Element).SetValueFromRenderer(IsFocusedPropertyKey, e.HasFocus);
            Element.FocusChangeRequested += (sender, e) =>
            {
                Control.SetFocus(e.Focus);
                e.Result = true;
            };
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }
    }
}
