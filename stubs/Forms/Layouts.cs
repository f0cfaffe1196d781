// Stand-in for Xamarin.Forms (not served by NuGet here): layouts and content holders. They keep their children
// in order (the device walks them); sizes and positions are kept as set, nothing is measured.
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
    public abstract class Layout : View
    {
        public Thickness Padding { get; set; }
    }

    public abstract class Layout<T> : Layout where T : View
    {
        readonly ElementCollection<T> children;

        protected Layout() : this(new ElementCollection<T>())
        {
        }

        internal Layout(ElementCollection<T> children)
        {
            this.children = children;
            children.Owner = this;
        }

        public IList<T> Children
        {
            get { return children; }
        }

        public override IEnumerable<Element> LogicalChildren
        {
            get { return children; }
        }
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; } = GridLength.Star;
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; } = GridLength.Star;
    }

    public class RowDefinitionCollection : List<RowDefinition>
    {
    }

    public class ColumnDefinitionCollection : List<ColumnDefinition>
    {
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);

        public Grid() : base(new GridChildren())
        {
        }

        public new GridChildren Children
        {
            get { return (GridChildren)base.Children; }
        }

        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public double RowSpacing { get; set; } = 6;
        public double ColumnSpacing { get; set; } = 6;

        public class GridChildren : ElementCollection<View>
        {
            public void Add(View view, int left, int top)
            {
                view.SetValue(ColumnProperty, left);
                view.SetValue(RowProperty, top);
                Add(view);
            }
        }
    }

    public class ContentView : Layout
    {
        View content;

        public View Content
        {
            get { return content; }
            set { content = ReplaceChild(content, value); }
        }

        public override IEnumerable<Element> LogicalChildren
        {
            get { return content == null ? Enumerable.Empty<Element>() : new Element[] { content }; }
        }
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty OutlineColorProperty = BindableProperty.Create("OutlineColor", typeof(Color), typeof(Frame), Color.Default);

        public Color OutlineColor
        {
            get { return (Color)GetValue(OutlineColorProperty); }
            set { SetValue(OutlineColorProperty, value); }
        }

        public bool HasShadow { get; set; } = true;
    }

    public class ScrollView : ContentView
    {
    }
}
