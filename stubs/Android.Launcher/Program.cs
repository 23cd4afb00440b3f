// The launcher stand-in's command line: it starts the app, then reads what the user does on the
// device from standard input, one command a line: back, link URI, pause, resume, quit.
using System;
using System.Reflection;

namespace Android.Launcher
{
    public static class Program
    {
        public static int Main()
        {
            var device = Device.Launch(Assembly.Load("SymeNix.Android"));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var parts = line.Trim().Split(new[] { ' ' }, 2);
                switch (parts[0])
                {
                    case "back": device.Back(); break;
                    case "link": device.OpenLink(parts[1]); break;
                    case "pause": device.Pause(); break;
                    case "resume": device.Resume(); break;
                    case "quit": device.Quit(); return 0;
                    case "": break;
                    default: Console.WriteLine("commands: back, link URI, pause, resume, quit"); break;
                }
                if (device.Activity.IsFinishing)
                    return 0;
            }
            device.Quit();
            return 0;
        }
    }
}
