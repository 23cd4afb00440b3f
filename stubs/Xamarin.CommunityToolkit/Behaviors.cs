// Stand-in for Xamarin.CommunityToolkit (not served here): the Entry behaviours the XAML uses under
// the toolkit's schema, and the namespaces the app imports.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Behaviors")]

namespace Xamarin.CommunityToolkit.Behaviors
{
    public class MaxLengthReachedEventArgs : EventArgs
    {
        public MaxLengthReachedEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    /// <summary>A behaviour that follows the text of the InputView it is attached to.</summary>
    public abstract class TextChangedBehavior : Behavior<InputView>
    {
        protected override void OnAttachedTo(InputView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(InputView bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        protected abstract void OnTextChanged(object sender, TextChangedEventArgs e);
    }

    /// <summary>Raises MaxLengthReached, and may drop the focus, once the Entry holds MaxLength characters.</summary>
    public class MaxLengthReachedBehavior : TextChangedBehavior
    {
        public static readonly BindableProperty ShouldDismissKeyboardAutomaticallyProperty =
            BindableProperty.Create(nameof(ShouldDismissKeyboardAutomatically), typeof(bool), typeof(MaxLengthReachedBehavior), false);

        public bool ShouldDismissKeyboardAutomatically
        {
            get => (bool)GetValue(ShouldDismissKeyboardAutomaticallyProperty);
            set => SetValue(ShouldDismissKeyboardAutomaticallyProperty, value);
        }

        public event EventHandler<MaxLengthReachedEventArgs> MaxLengthReached;

        protected override void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var view = (InputView)sender;
            if ((e.NewTextValue ?? string.Empty).Length < view.MaxLength)
                return;
            if (ShouldDismissKeyboardAutomatically)
                view.Unfocus();
            MaxLengthReached?.Invoke(view, new MaxLengthReachedEventArgs(e.NewTextValue));
        }
    }

    /// <summary>Formats the Entry's text to Mask: each UnMaskedCharacter takes the next typed character,
    /// every other mask character is put in as it stands.</summary>
    public class MaskedBehavior : TextChangedBehavior
    {
        public static readonly BindableProperty MaskProperty =
            BindableProperty.Create(nameof(Mask), typeof(string), typeof(MaskedBehavior));

        public static readonly BindableProperty UnMaskedCharacterProperty =
            BindableProperty.Create(nameof(UnMaskedCharacter), typeof(char), typeof(MaskedBehavior), 'X');

        public string Mask
        {
            get => (string)GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }

        public char UnMaskedCharacter
        {
            get => (char)GetValue(UnMaskedCharacterProperty);
            set => SetValue(UnMaskedCharacterProperty, value);
        }

        protected override void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var view = (InputView)sender;
            var masked = Apply(e.NewTextValue);
            if (masked != view.Text)
                view.Text = masked;
        }

        private string Apply(string text)
        {
            if (string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(text))
                return text;
            var literals = Mask.Where(c => c != UnMaskedCharacter).Distinct().ToArray();
            var typed = new Queue<char>(text.Where(c => !literals.Contains(c)));
            var result = new StringBuilder();
            foreach (var maskCharacter in Mask)
            {
                if (typed.Count == 0)
                    break;
                result.Append(maskCharacter == UnMaskedCharacter ? typed.Dequeue() : maskCharacter);
            }
            return result.ToString();
        }
    }

    /// <summary>When the Entry is completed, the element named by NextElement takes the focus.</summary>
    public static class SetFocusOnEntryCompletedBehavior
    {
        public static readonly BindableProperty NextElementProperty =
            BindableProperty.CreateAttached("NextElement", typeof(VisualElement), typeof(SetFocusOnEntryCompletedBehavior), null,
                propertyChanged: OnNextElementChanged);

        public static VisualElement GetNextElement(BindableObject view) => (VisualElement)view.GetValue(NextElementProperty);

        public static void SetNextElement(BindableObject view, VisualElement value) => view.SetValue(NextElementProperty, value);

        private static void OnNextElementChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is Entry entry)
            {
                entry.Completed -= OnCompleted;
                if (newValue != null)
                    entry.Completed += OnCompleted;
            }
        }

        private static void OnCompleted(object sender, EventArgs e) => GetNextElement((BindableObject)sender)?.Focus();
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    /// <summary>Only its namespace is imported by the app.</summary>
    public static class NavigationExtensions
    {
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>Only its namespace is imported by the app.</summary>
    public abstract class ObservableObject
    {
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>Only its namespace is imported by the app.</summary>
    public class Expander : ContentView
    {
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>Only its namespace is imported by the app.</summary>
    public static class LocalizationResourceManager
    {
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>Only its namespace is imported by the app.</summary>
    public static class TouchEffect
    {
    }
}
