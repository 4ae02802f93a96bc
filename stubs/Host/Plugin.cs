// Stand-in for the Silverlight browser plug-in: its arguments are the page's initParams (Name=value).
// It starts the App, lays out its RootVisual at the root's Width x Height, raises Loaded, and then
// delivers each line of standard input, "down X Y", "move X Y" or "up X Y" (page pixels), as the left
// mouse button's press, a move, or its release.
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using SLPegSolitaire;

namespace Host
{
    public static class Plugin
    {
        public static App Start(params string[] initParams)
        {
            var app = new App();
            app.RaiseStartup(initParams.Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p[1]));
            Layout(app);
            ((FrameworkElement)app.RootVisual).RaiseLoaded();
            Layout(app);
            return app;
        }

        public static void Deliver(App app, string line)
        {
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var pt = new Point(double.Parse(parts[1], CultureInfo.InvariantCulture), double.Parse(parts[2], CultureInfo.InvariantCulture));
            var routedEvent = parts[0] == "down" ? UIElement.MouseLeftButtonDownEvent
                : parts[0] == "up" ? UIElement.MouseLeftButtonUpEvent
                : parts[0] == "move" ? null
                : throw new FormatException("Expected down, move or up: " + line);
            Layout(app);
            UIElement.RaiseMouse(app.RootVisual, routedEvent, pt);
            Layout(app);
        }

        private static void Layout(App app)
        {
            var root = (FrameworkElement)app.RootVisual;
            root.Arrange(0, 0, root.Width, root.Height);
        }

        public static void Main(string[] args)
        {
            var app = Start(args);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Deliver(app, line);
            }
        }
    }
}
