// The launcher stand-in's command line: it starts the app, prints the screen whenever the page on
// top changes or a dialog opens over it and after each command, and reads what the user does on
// the device from standard input, one command a line (see Usage).
using System;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Android.Launcher
{
    public static class Program
    {
        private const string Usage = "commands: tap TEXT [N], type FIELD = TEXT, check LABEL, hold TEXT SECONDS, answer yes|no, back, link URI, pause, resume, quit";

        public static int Main()
        {
            var device = Device.Launch(Assembly.Load("SymeNix.Android"));
            // The trace is printed; as on the phone, the app is gone.
            device.Crashed += _ => Environment.Exit(1);
            // The page on top and the dialog open over it, as last printed.
            (Page, object, object) Showing() => (device.Top, Platform.CurrentAlert, Device.Dialogs.Current);
            var shown = Showing();
            var last = "";
            var prints = 0;
            void Print(string screen)
            {
                last = screen;
                prints++;
                Console.WriteLine("[screen] " + screen);
            }
            Print(device.Describe());
            device.Looper.Idle += () =>
            {
                var showing = Showing();
                if (!showing.Equals(shown))
                {
                    shown = showing;
                    var screen = device.Describe();
                    if (screen != last)
                        Print(screen);
                }
            };
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var parts = line.Trim().Split(new[] { ' ' }, 2);
                var argument = parts.Length > 1 ? parts[1].Trim() : "";
                var printed = prints;
                try
                {
                    switch (parts[0])
                    {
                        case "tap":
                            // A trailing number picks the nth (from 1) of equal texts, unless it is part of the text.
                            var nth = Regex.Match(argument, @"^(.+) (\d+)$");
                            if (nth.Success && !device.Texts().Contains(argument))
                                device.Tap(nth.Groups[1].Value, int.Parse(nth.Groups[2].Value) - 1);
                            else
                                device.Tap(argument);
                            break;
                        case "type":
                            // Nothing after the = clears the field.
                            var field = Regex.Match(argument, @"^(.+?) =(?: (.*))?$");
                            device.Type(field.Success ? field.Groups[1].Value : argument, field.Groups[2].Value);
                            break;
                        case "check": device.Check(argument); break;
                        case "hold":
                            var hold = Regex.Match(argument, @"^(.+) ([\d.]+)$");
                            device.Hold(hold.Groups[1].Value, (int)(double.Parse(hold.Groups[2].Value, CultureInfo.InvariantCulture) * 1000));
                            break;
                        case "answer" when argument == "yes" || argument == "no": device.Answer(argument == "yes"); break;
                        case "back": device.Back(); break;
                        case "link": device.OpenLink(argument); break;
                        case "pause": device.Pause(); break;
                        case "resume": device.Resume(); break;
                        case "quit": device.Quit(); return 0;
                        case "": break;
                        default: Console.WriteLine(Usage); continue;
                    }
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is FormatException)
                {
                    Console.WriteLine(ex.InnerException?.Message ?? ex.Message);
                    continue;
                }
                if (device.Activity.IsFinishing)
                    return 0;
                // What the command started settles first: a page coming on top, a request behind a progress dialog.
                Thread.Sleep(300);
                device.WaitFor(() => !Device.Dialogs.IsLoading);
                // On the main thread, as the prints when a page comes on top: not twice the same screen.
                device.Run(() =>
                {
                    var screen = device.Describe();
                    if (prints == printed || screen != last)
                        Print(screen);
                });
            }
            device.Quit();
            return 0;
        }
    }
}
