// Stand-in for Rg.Plugins.Popup (not served here): popup pages shown over the app on a real popup
// stack; a pushed popup joins the app's element tree and appears, a popped one disappears.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    /// <summary>
    /// Declares nothing here, whereas the interface in Rg.Plugins.Popup has the methods that
    /// prepare and run a popup's animation.
    /// </summary>
    public interface IPopupAnimation
    {
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>
    /// Only stores the two durations and never moves a page; the MoveAnimation in Rg.Plugins.Popup
    /// also has in and out positions and animates the page.
    /// </summary>
    public class MoveAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; }

        public uint DurationOut { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>Back closes a popup unless the popup says otherwise.</summary>
        protected override bool OnBackButtonPressed() => false;
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>
    /// The interface in Rg.Plugins.Popup also has RemovePageAsync and events for pushing and
    /// popping, which are absent here.
    /// </summary>
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        private sealed class PopupNavigationImpl : IPopupNavigation
        {
            private readonly List<PopupPage> _stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => _stack.ToList();

            /// <summary>
            /// The animate flag is ignored here, while Rg.Plugins.Popup animates the page by
            /// default.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true) => OnMainThread(() =>
            {
                if (_stack.Contains(page))
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again.");
                _stack.Add(page);
                page.Parent = Application.Current;
                page.SendAppearing();
            });

            public Task PopAsync(bool animate = true) => OnMainThread(() =>
            {
                if (_stack.Count == 0)
                    throw new IndexOutOfRangeException("No Page in PopupStack");
                Remove(_stack[_stack.Count - 1]);
            });

            public Task PopAllAsync(bool animate = true) => OnMainThread(() =>
            {
                if (_stack.Count == 0)
                    throw new IndexOutOfRangeException("No Page in PopupStack");
                while (_stack.Count > 0)
                    Remove(_stack[_stack.Count - 1]);
            });

            /// <summary>The stack changes on the main thread, whichever thread asks.</summary>
            private static Task OnMainThread(Action change)
            {
                if (!Device.IsInvokeRequired)
                {
                    change();
                    return Task.CompletedTask;
                }
                return Device.InvokeOnMainThreadAsync(change);
            }

            private void Remove(PopupPage page)
            {
                _stack.Remove(page);
                page.SendDisappearing();
                page.Parent = null;
            }
        }
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>On Android it takes the activity; here the popups need nothing from it.</summary>
        public static void Init(object context)
        {
        }

        /// <summary>Offers Back to the top popup and, unless it keeps itself open, closes it; true when there is one.</summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (top == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!top.SendBackButtonPressed())
                Device.BeginInvokeOnMainThread(() => PopupNavigation.Instance.PopAsync());
            return true;
        }
    }
}
