// Stand-in for Xamarin.Forms (not served by NuGet here): ListView with its cells. The list makes one cell per
// item from its ItemTemplate (with the item as the cell's BindingContext) whenever its items change, and
// fires ItemTapped on NotifyRowTapped, as a touch on a row does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class DataTemplate
    {
        readonly Func<object> loadTemplate;

        public DataTemplate(Func<object> loadTemplate)
        {
            this.loadTemplate = loadTemplate;
        }

        public DataTemplate(Type type) : this(() => Activator.CreateInstance(type))
        {
        }

        public object CreateContent()
        {
            return loadTemplate();
        }
    }

    public abstract class Cell : Element
    {
        public double RenderHeight
        {
            get { return (Parent as ListView)?.RowHeight ?? -1; }
        }

        protected virtual void OnAppearing()
        {
        }

        public void SendAppearing()
        {
            OnAppearing();
        }
    }

    public class ViewCell : Cell
    {
        View view;

        public View View
        {
            get { return view; }
            set
            {
                view = value;
                AdoptChild(value);
            }
        }

        public override IEnumerable<Element> LogicalChildren
        {
            get { return view == null ? Enumerable.Empty<Element>() : new Element[] { view }; }
        }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item)
        {
            Group = group;
            Item = item;
        }

        public object Group { get; }
        public object Item { get; }
    }

    public class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    public abstract class ItemsView<TVisual> : View where TVisual : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(ItemsView<TVisual>), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ItemsView<TVisual>)bindable).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

        DataTemplate itemTemplate;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set
            {
                itemTemplate = value;
                OnItemsChanged();
            }
        }

        void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= OnCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += OnCollectionChanged;
            }
            OnItemsChanged();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnItemsChanged();
        }

        protected abstract void OnItemsChanged();
    }

    public class ListView : ItemsView<Cell>
    {
        readonly List<Cell> cells = new List<Cell>();
        readonly HashSet<Cell> headerCells = new HashSet<Cell>();

        public ListView()
        {
        }

        public ListView(ListViewCachingStrategy cachingStrategy)
        {
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;

        public object SelectedItem { get; set; }
        public int RowHeight { get; set; } = -1;
        public bool HasUnevenRows { get; set; }
        public Color SeparatorColor { get; set; } = Color.Default;
        public SeparatorVisibility SeparatorVisibility { get; set; }
        public bool IsPullToRefreshEnabled { get; set; }
        public ICommand RefreshCommand { get; set; }
        public bool IsRefreshing { get; set; }
        public object Footer { get; set; }
        public BindingBase GroupDisplayBinding { get; set; }
        public DataTemplate GroupHeaderTemplate { get; set; }

        public bool IsGroupingEnabled
        {
            get { return isGroupingEnabled; }
            set
            {
                isGroupingEnabled = value;
                OnItemsChanged();
            }
        }

        bool isGroupingEnabled;

        // The cells on screen, in order (group headers included when grouping).
        public IReadOnlyList<Cell> TemplatedItems
        {
            get { return cells; }
        }

        public override IEnumerable<Element> LogicalChildren
        {
            get { return cells.ToList(); }
        }

        public void ScrollTo(object item, ScrollToPosition position, bool animated)
        {
        }

        public void NotifyRowTapped(int index)
        {
            var cell = cells[index];
            if (headerCells.Contains(cell))
            {
                return;
            }
            var group = isGroupingEnabled ? cells.Take(index).LastOrDefault(c => headerCells.Contains(c))?.BindingContext : null;
            SelectedItem = cell.BindingContext;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(group, cell.BindingContext));
        }

        protected override void OnItemsChanged()
        {
            foreach (var cell in cells)
            {
                cell.Parent = null;
            }
            cells.Clear();
            headerCells.Clear();
            if (ItemsSource == null)
            {
                return;
            }
            foreach (var item in ItemsSource.Cast<object>().ToList())
            {
                if (!isGroupingEnabled)
                {
                    AddCell(ItemTemplate, item);
                    continue;
                }
                if (GroupHeaderTemplate != null)
                {
                    headerCells.Add(AddCell(GroupHeaderTemplate, item));
                }
                foreach (var child in ((IEnumerable)item).Cast<object>().ToList())
                {
                    AddCell(ItemTemplate, child);
                }
            }
        }

        Cell AddCell(DataTemplate template, object item)
        {
            var cell = template?.CreateContent() as Cell ?? new ViewCell { View = new Label { Text = item?.ToString() } };
            cell.BindingContext = item;
            cell.Parent = this;
            cells.Add(cell);
            cell.SendAppearing();
            ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(item));
            return cell;
        }
    }
}
