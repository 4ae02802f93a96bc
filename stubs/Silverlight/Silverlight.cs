// Stand-in for the Silverlight runtime (System.Windows.dll), which cannot be had here: only the members
// that the game's files and XAML call, doing plain layout, hit testing, mouse routing and XAML loading.
// Nothing is drawn. The plug-in stand-in (stubs/Host) drives it through the internal members.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Xml.Linq;

namespace System.Windows
{
    public struct Point
    {
        public Point(double x, double y) : this() { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class RoutedEvent { }

    public class RoutedEventArgs : EventArgs { }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class UIElement
    {
        public static readonly RoutedEvent MouseLeftButtonDownEvent = new RoutedEvent();
        public static readonly RoutedEvent MouseLeftButtonUpEvent = new RoutedEvent();

        internal static UIElement Captured;
        internal UIElement Parent;
        internal int Row, Column, ZIndex;
        internal double Left, Top, ActualW, ActualH;
        private List<(RoutedEvent Event, Delegate Handler)> _handlers = new List<(RoutedEvent, Delegate)>();

        public event MouseEventHandler MouseMove;
        public Effect Effect { get; set; }
        public Transform RenderTransform { get; set; }

        public void AddHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo) => _handlers.Add((routedEvent, handler));
        public bool CaptureMouse()
        {
            Captured = this;
            return true;
        }

        public void ReleaseMouseCapture()
        {
            if (Captured == this)
            {
                Captured = null;
            }
        }

        public GeneralTransform TransformToVisual(UIElement visual) => new TranslateTransform { X = Left - (visual?.Left ?? 0), Y = Top - (visual?.Top ?? 0) };

        internal virtual IEnumerable<UIElement> VisualChildren => Enumerable.Empty<UIElement>();
        internal bool Holds(Point pt) => pt.X >= Left && pt.X <= Left + ActualW && pt.Y >= Top && pt.Y <= Top + ActualH;

        /// <summary>
        /// Places the element in its slot (page coordinates), shifted by a TranslateTransform, then its children.
        /// </summary>
        internal virtual void Arrange(double x, double y, double width, double height)
        {
            var translate = RenderTransform as TranslateTransform;
            Left = x + (translate?.X ?? 0);
            Top = y + (translate?.Y ?? 0);
            ActualW = width;
            ActualH = height;
            foreach (var child in VisualChildren)
            {
                child.Parent = this;
                ArrangeChild(child);
            }
        }

        /// <summary>
        /// Gives the child its slot: the whole of this element's box, unless a panel says otherwise.
        /// </summary>
        internal virtual void ArrangeChild(UIElement child) => child.Arrange(Left, Top, ActualW, ActualH);

        /// <summary>
        /// Sends a mouse event (routedEvent null: a move) to the element holding the capture, else to the
        /// topmost element under the point, and bubbles it up through the parents.
        /// </summary>
        internal static void RaiseMouse(UIElement root, RoutedEvent routedEvent, Point pt)
        {
            var args = new MouseButtonEventArgs { Position = pt };
            for (var element = Captured ?? VisualTreeHelper.FindElementsInHostCoordinates(pt, root).FirstOrDefault(); element != null; element = element.Parent)
            {
                if (routedEvent == null)
                {
                    element.MouseMove?.Invoke(element, args);
                }
                foreach (var handler in element._handlers.Where(h => h.Event == routedEvent))
                {
                    ((MouseButtonEventHandler)handler.Handler)(element, args);
                }
            }
        }
    }

    public class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> Names = new Dictionary<string, object>();

        public event RoutedEventHandler Loaded;
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;

        public object FindName(string name) => Names.TryGetValue(name, out var element) ? element : null;

        /// <summary>
        /// An element with its own Width or Height is centred in its slot; else it fills it.
        /// </summary>
        internal override void Arrange(double x, double y, double width, double height)
        {
            base.Arrange(double.IsNaN(Width) ? x : x + (width - Width) / 2, double.IsNaN(Height) ? y : y + (height - Height) / 2,
                double.IsNaN(Width) ? width : Width, double.IsNaN(Height) ? height : Height);
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (var child in VisualChildren.OfType<FrameworkElement>().ToList())
            {
                child.RaiseLoaded();
            }
        }
    }

    public class StartupEventArgs : EventArgs
    {
        public IDictionary<string, string> InitParams { get; internal set; }
    }

    public class Application
    {
        public UIElement RootVisual { get; set; }
        public event EventHandler<StartupEventArgs> Startup;

        internal void RaiseStartup(IDictionary<string, string> initParams) => Startup?.Invoke(this, new StartupEventArgs { InitParams = initParams });

        /// <summary>
        /// Builds the component's tree from the XAML that "/Assembly;component/File.xaml" names: the
        /// resource Assembly.File.xaml. The root element is the component itself.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var parts = resourceLocator.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
            using (var stream = Assembly.Load(parts[0]).GetManifestResourceStream(parts[0] + "." + parts[1].Replace('/', '.')))
            {
                Load(XElement.Load(stream), component, (FrameworkElement)component);
            }
        }

        /// <summary>
        /// Attributes are events (bound to the component's method of that name), properties, or x:Name;
        /// others, such as Fill, are left out. A property element fills a collection or sets the property;
        /// a child element is a panel's child or a user control's content.
        /// </summary>
        private static object Load(XElement xml, object target, FrameworkElement component)
        {
            var type = target.GetType();
            foreach (var attribute in xml.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                var eventInfo = type.GetEvent(attribute.Name.LocalName);
                var property = type.GetProperty(attribute.Name.LocalName);
                if (attribute.Name.Namespace != XNamespace.None)
                {
                    if (attribute.Name.LocalName == "Name")
                    {
                        component.Names[attribute.Value] = target;
                    }
                }
                else if (eventInfo != null)
                {
                    var method = component.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, component, method));
                }
                else if (property != null)
                {
                    property.SetValue(target, Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture));
                }
            }
            foreach (var element in xml.Elements())
            {
                var name = element.Name.LocalName;
                if (name.Contains("."))
                {
                    var property = type.GetProperty(name.Substring(name.IndexOf('.') + 1));
                    foreach (var child in element.Elements().Select(e => Load(e, Create(e), component)))
                    {
                        if (property.GetValue(target) is IList list)
                        {
                            list.Add(child);
                        }
                        else
                        {
                            property.SetValue(target, child);
                        }
                    }
                }
                else if (target is Panel panel)
                {
                    panel.Children.Add((UIElement)Load(element, Create(element), component));
                }
                else
                {
                    ((UserControl)target).Content = (UIElement)Load(element, Create(element), component);
                }
            }
            return target;
        }

        /// <summary>
        /// Element names are this runtime's types by simple name.
        /// </summary>
        private static object Create(XElement xml) => Activator.CreateInstance(typeof(Application).Assembly.GetTypes().First(t => t.Name == xml.Name.LocalName));
    }

    public static class MessageBox
    {
        /// <summary>
        /// There is no screen: the message goes to standard output.
        /// </summary>
        public static void Show(string messageText) => Console.WriteLine(messageText);
    }
}

// PegBoard.xaml.cs imports these three namespaces and uses none of their types. A using compiles only
// where a referenced assembly holds a type in the namespace, so each holds one placeholder.
namespace System.Windows.Documents { internal class Placeholder { } }
namespace System.Windows.Ink { internal class Placeholder { } }
namespace System.Windows.Media.Animation { internal class Placeholder { } }

namespace System.Windows.Controls
{
    public class UserControl : FrameworkElement
    {
        public UIElement Content { get; set; }
        internal override IEnumerable<UIElement> VisualChildren => Content == null ? Enumerable.Empty<UIElement>() : new[] { Content };
    }

    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
        internal override IEnumerable<UIElement> VisualChildren => Children;
    }

    public class RowDefinition
    {
        public double ActualHeight { get; internal set; }
    }

    public class ColumnDefinition
    {
        public double ActualWidth { get; internal set; }
    }

    /// <summary>
    /// Rows and columns are star-sized: they share the grid's height and width evenly.
    /// </summary>
    public class Grid : Panel
    {
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static int GetRow(FrameworkElement element) => element.Row;
        public static void SetRow(FrameworkElement element, int value) => element.Row = value;
        public static int GetColumn(FrameworkElement element) => element.Column;
        public static void SetColumn(FrameworkElement element, int value) => element.Column = value;

        internal override void Arrange(double x, double y, double width, double height)
        {
            base.Arrange(x, y, width, height);
            RowDefinitions.ForEach(r => r.ActualHeight = ActualH / RowDefinitions.Count);
            ColumnDefinitions.ForEach(c => c.ActualWidth = ActualW / ColumnDefinitions.Count);
        }

        internal override void ArrangeChild(UIElement child)
        {
            double width = ActualW / ColumnDefinitions.Count, height = ActualH / RowDefinitions.Count;
            child.Arrange(Left + width * child.Column, Top + height * child.Row, width, height);
        }
    }

    public class Canvas : Panel
    {
        public static void SetZIndex(UIElement element, int value) => element.ZIndex = value;
    }
}

namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs
    {
        internal Point Position;

        /// <summary>
        /// The pointer's position relative to the element, or to the page when relativeTo is null.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) => relativeTo == null ? Position : new Point(Position.X - relativeTo.Left, Position.Y - relativeTo.Top);
    }

    public class MouseButtonEventArgs : MouseEventArgs { }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}

namespace System.Windows.Media
{
    public abstract class GeneralTransform
    {
        public abstract GeneralTransform Inverse { get; }
        public abstract Point Transform(Point point);
    }

    public abstract class Transform : GeneralTransform { }

    public class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
        public override GeneralTransform Inverse => new TranslateTransform { X = -X, Y = -Y };
        public override Point Transform(Point point) => new Point(point.X + X, point.Y + Y);
    }

    public static class VisualTreeHelper
    {
        /// <summary>
        /// Every element of the subtree whose laid-out box holds the point, topmost first: higher ZIndex,
        /// then later children, children before their parent.
        /// </summary>
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            var hits = subtree.VisualChildren.Reverse().OrderByDescending(c => c.ZIndex).SelectMany(c => FindElementsInHostCoordinates(intersectingPoint, c)).ToList();
            if (subtree.Holds(intersectingPoint))
            {
                hits.Add(subtree);
            }
            return hits;
        }
    }
}

namespace System.Windows.Media.Effects
{
    public abstract class Effect { }

    public class DropShadowEffect : Effect { }
}

namespace System.Windows.Shapes
{
    public class Ellipse : FrameworkElement { }
}
