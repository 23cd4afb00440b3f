// The launcher stand-in's screen and touch (a phone's display and finger are the host's part): it
// reads what the page on top shows, and finds the button, label, span, entry, check box or tab that
// the user names by what they see, then acts on it as a touch would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Acr.UserDialogs;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms;

namespace Android.Launcher
{
    public sealed partial class Device
    {
        /// <summary>The page on top at this moment: a popup, else the page the app shows.</summary>
        public Page Top => Run(() => (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Prism.Navigation.PageNavigationService.TopPage());

        /// <summary>The dialogs the app shows: a confirm on show, a progress dialog loading.</summary>
        internal static UserDialogsImplementation Dialogs => (UserDialogsImplementation)UserDialogs.Instance;

        /// <summary>The screen as a line: the page on top, the open dialog, what the page shows (a QR code by
        /// its value, a web view by its address, a picture that takes a tap by its file name), and the tabs.</summary>
        public string Describe() => Run(() =>
        {
            var page = Top;
            if (page == null)
                return "nothing";
            var fields = FieldNames(page);
            var shown = Elements(page).Select(e => e switch
            {
                Label l when l.FormattedText == null && l.GestureRecognizers.Count > 0 => $"[{Shown(l)}]",
                Label l => Shown(l, markTaps: true),
                Button b => $"[{Glyphs(b.Text)}]",
                InputView i => $"{fields[i].Name}: \"{(i is Entry { IsPassword: true } ? new string('•', i.Text?.Length ?? 0) : i.Text)}\"",
                CheckBox c => c.IsChecked ? "[x]" : "[ ]",
                ZXingBarcodeImageView z => $"QR \"{z.BarcodeValue}\"",
                WebView w => $"web {(w.Source as UrlWebViewSource)?.Url}",
                View v when Picture(v) is string picture => $"[{picture}]",
                _ => null,
            }).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
            if (Platform.CurrentAlert is var alert && alert != null)
                shown.Insert(0, $"alert {alert.Title}: {alert.Message} [{alert.Accept}] [{alert.Cancel}]");
            if (Dialogs.Current is ShownDialog dialog)
                shown.Insert(0, $"dialog {dialog.Title}: {dialog.Message} [{dialog.OkText}] [{dialog.CancelText}]");
            if (Application.Current.MainPage is Shell shell && PopupNavigation.Instance.PopupStack.Count == 0 && Shell.GetTabBarIsVisible(page) && shell.CurrentItem?.Items.Count > 1)
                shown.Add("tabs: " + string.Join(", ", shell.CurrentItem.Items.Where(t => t.IsEnabled).Select(t => t.Title)));
            return $"{page.GetType().Name}: {string.Join(" | ", shown)}";
        });

        /// <summary>Every text the page on top shows: labels (their spans joined) and buttons.</summary>
        public List<string> Texts() => Run(() => Elements(Top).Select(e => e switch
        {
            Label l => Shown(l),
            Button b => Glyphs(b.Text),
            _ => null,
        }).Where(t => !string.IsNullOrEmpty(t)).ToList());

        /// <summary>The label's text, its spans joined; with markTaps, a span that takes a tap stands in [..].</summary>
        private static string Shown(Label label, bool markTaps = false) => Glyphs(label.FormattedText == null
            ? label.Text
            : string.Concat(label.FormattedText.Spans.Select(s => markTaps && s.GestureRecognizers.Count > 0 && !string.IsNullOrEmpty(s.Text) ? $"[{s.Text}]" : s.Text)));

        /// <summary>The text with each glyph of an icon font (a private-use character) written as its code, U+F6D0.</summary>
        private static string Glyphs(string text) =>
            text == null ? null : Regex.Replace(text, "[\uE000-\uF8FF]", m => $"U+{(int)m.Value[0]:X4}");

        /// <summary>The file name of the picture that a view taking a tap shows instead of text; null for any other view.</summary>
        private static string Picture(View view) =>
            view is Label || !view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() || Elements(view).Any(e => e is Button || e is Label l && !string.IsNullOrWhiteSpace(Shown(l)))
                ? null
                : view.Descendants().Select(e => e is CachedImage c ? c.Source : (e as Image)?.Source).Select(source => source switch
                {
                    UriImageSource u => Path.GetFileName(u.Uri.AbsolutePath),
                    FileImageSource f => f.File,
                    _ => null,
                }).FirstOrDefault(name => name != null);

        /// <summary>The element and what it shows, leaving out what is hidden.</summary>
        private static IEnumerable<Element> Elements(Element root) => root is VisualElement v && !v.IsVisible
            ? Enumerable.Empty<Element>()
            : new[] { root }.Concat(((IElementController)root).LogicalChildren.SelectMany(Elements));

        private InvalidOperationException NotShown(string what) =>
            new InvalidOperationException($"{what}; the screen shows {Describe()}");

        /// <summary>Presses the visible button, or taps the visible label, span or picture, whose text or file
        /// name is the given one (the nth of them, counting from 0), else the tab with that title. A glyph of an
        /// icon font is named by its code, U+F6D0.</summary>
        public void Tap(string text, int nth = 0) => Run(() =>
        {
            text = Regex.Replace(text, "U\\+([EF][0-9A-F]{3})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
            var views = Elements(Top).OfType<View>().ToList();
            views = views.Where(v => !(v is Label l && l.Text == text) || views.OfType<Label>().Where(x => x.Text == text).Skip(nth).FirstOrDefault() == l).ToList();
            if (views.FirstOrDefault(v => Picture(v) == text) is View pictured)
            {
                pictured.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(pictured);
                return;
            }
            if (views.OfType<Button>().Where(b => b.Text == text).Skip(nth).FirstOrDefault() is Button button)
            {
                Press(button);
                return;
            }
            foreach (var label in views.OfType<Label>())
            {
                var span = label.FormattedText?.Spans.FirstOrDefault(s => s.Text == text);
                if (label.Text != text && span == null)
                    continue;
                // The tap lands on the span, else on the label or the nearest view around it that listens.
                var listener = span?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                for (Element e = label; listener == null && e is View v; e = e.Parent)
                {
                    listener = v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (listener != null)
                    {
                        listener.SendTapped(v);
                        return;
                    }
                }
                if (listener != null)
                {
                    listener.SendTapped(label);
                    return;
                }
            }
            if (!TapTab(text))
                throw NotShown($"Nothing shows \"{text}\" to tap");
        });

        /// <summary>Presses the first visible button that matches, such as an icon button without text.</summary>
        public void Press(Func<Button, bool> which) => Run(() => Press(Elements(Top).OfType<Button>().First(which)));

        private static void Press(Button button) => ((IButtonController)button).SendClicked();

        /// <summary>Taps a tab of the dashboard's tab bar; a disabled tab does not react.</summary>
        public bool TapTab(string title) => Run(() =>
        {
            var shell = Application.Current.MainPage as Shell;
            var tab = shell?.CurrentItem.Items.FirstOrDefault(t => t.Title == title);
            if (tab == null || !tab.IsEnabled)
                return false;
            // As on the device, the tab on show goes back to its first page.
            if (shell.CurrentItem.CurrentItem == tab)
                shell.Navigation.PopToRootAsync();
            else
                shell.CurrentItem.CurrentItem = tab;
            return true;
        });

        /// <summary>Holds the button with that text down for a while, then lets it go.</summary>
        public void Hold(string text, int ms)
        {
            var button = Run(() => Elements(Top).OfType<Button>().FirstOrDefault(b => b.Text == text) ?? throw NotShown($"No button \"{text}\" to hold"));
            Run(() => ((IButtonController)button).SendPressed());
            Thread.Sleep(ms);
            Run(() => ((IButtonController)button).SendReleased());
        }

        /// <summary>Types into the entry with that placeholder, label before it or x:Name.</summary>
        public void Type(string field, string text) => Run(() => Field(field).Text = text);

        /// <summary>Types into the first entry that matches, such as one with neither name nor placeholder.</summary>
        public void Type(Func<InputView, bool> which, string text) =>
            Run(() => Elements(Top).OfType<InputView>().First(which).Text = text);

        /// <summary>What the entry with that placeholder, label before it or x:Name holds.</summary>
        public string TextOf(string field) => Run(() => Field(field).Text);

        private InputView Field(string field) => FieldNames(Top)
            .FirstOrDefault(e => e.Key.StyleId == field || e.Value.Name == field || e.Value.Label == field || e.Key.FindByName(field) == e.Key).Key
            ?? throw NotShown($"No field \"{field}\" to type into");

        /// <summary>What names each entry to the user: its placeholder, else the nearest label before it; and that label.</summary>
        private static Dictionary<InputView, (string Name, string Label)> FieldNames(Page page)
        {
            var names = new Dictionary<InputView, (string Name, string Label)>();
            string label = null;
            foreach (var element in Elements(page))
            {
                if (element is Label l && !string.IsNullOrWhiteSpace(Shown(l)))
                    label = Shown(l);
                else if (element is InputView entry)
                    names[entry] = (entry is Entry { Placeholder: { Length: > 0 } placeholder } ? placeholder : label ?? entry.StyleId, label);
            }
            return names;
        }

        /// <summary>Ticks or clears the check box named x:Name, or the one beside the label with that text.</summary>
        public void Check(string nameOrLabel, bool isChecked = true) => Run(() =>
        {
            var boxes = Elements(Top).OfType<CheckBox>();
            var box = boxes.FirstOrDefault(b => b.FindByName(nameOrLabel) == b)
                ?? boxes.FirstOrDefault(b => ((Layout)b.Parent).Children.OfType<Label>().Any(l => Shown(l) == nameOrLabel))
                ?? throw NotShown($"No check box \"{nameOrLabel}\"");
            box.IsChecked = isChecked;
        });

        /// <summary>Presses yes (accept, OK) or no (cancel) on the alert or confirm dialog on show.</summary>
        public void Answer(bool yes) => Run(() =>
        {
            if (Platform.CurrentAlert != null)
                Platform.AnswerAlert(yes);
            else if (Dialogs.Current != null)
                Dialogs.Answer(yes);
            else
                throw NotShown("No alert or dialog is open");
        });
    }
}
