using System.Collections;
using Xamarin.Forms;

namespace RenleDex.Forms.Controls
{
    /// <summary>
    /// A stack of views made from ItemTemplate, one per item of ItemsSource (with the item as its BindingContext).
    /// </summary>
    public class StackLayoutList : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(StackLayoutList),
            propertyChanged: (bindable, oldValue, newValue) => ((StackLayoutList)bindable).Populate());

        private DataTemplate itemTemplate;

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
                Populate();
            }
        }

        private void Populate()
        {
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                var content = ItemTemplate.CreateContent();
                var view = content as View ?? ((ViewCell)content).View;
                view.BindingContext = item;
                Children.Add(view);
            }
        }
    }
}
