// Stand-in for Xamarin.Forms (not served by NuGet here): the element tree (parents, children, names,
// inherited binding context, dynamic resources) and the visual elements' common state.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    public class Element : BindableObject
    {
        Element parent;
        internal Dictionary<string, object> NameScope;

        public Element Parent
        {
            get { return parent; }
            set
            {
                parent = value;
                if (value != null)
                {
                    SetInheritedBindingContext(value.BindingContext);
                }
            }
        }

        public string AutomationId { get; set; }

        // The element's children in the tree (layouts' children, a page's or view's content, a list's cells).
        public virtual IEnumerable<Element> LogicalChildren
        {
            get { return Enumerable.Empty<Element>(); }
        }

        internal void AdoptChild(Element child)
        {
            if (child != null)
            {
                child.Parent = this;
            }
        }

        // A single-child slot (a page's or view's Content): the old child is let go and the new one adopted.
        internal T ReplaceChild<T>(T old, T child) where T : Element
        {
            if (old != null)
            {
                old.Parent = null;
            }
            AdoptChild(child);
            return child;
        }

        protected override void OnBindingContextChanged()
        {
            foreach (var child in LogicalChildren.ToList())
            {
                child.SetInheritedBindingContext(BindingContext);
            }
            base.OnBindingContextChanged();
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            object value;
            var resources = Application.Current?.Resources;
            if (resources != null && resources.TryGetValue(key, out value))
            {
                SetValue(property, value);
            }
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            object found;
            return element.NameScope != null && element.NameScope.TryGetValue(name, out found) ? (T)found : default(T);
        }
    }

    public interface IAnimatable
    {
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused)
        {
            VisualElement = visualElement;
            IsFocused = isFocused;
        }

        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class VisualElement : Element, IAnimatable
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create("IsEnabled", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create("InputTransparent", typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create("HeightRequest", typeof(double), typeof(VisualElement), -1d);

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public bool InputTransparent
        {
            get { return (bool)GetValue(InputTransparentProperty); }
            set { SetValue(InputTransparentProperty, value); }
        }

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public double HeightRequest
        {
            get { return (double)GetValue(HeightRequestProperty); }
            set { SetValue(HeightRequestProperty, value); }
        }

        public double WidthRequest { get; set; } = -1;
        public double MinimumWidthRequest { get; set; } = -1;
        public Style Style { get; set; }
        public bool IsFocused { get; private set; }

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        public bool Focus()
        {
            IsFocused = true;
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        public void Unfocus()
        {
            IsFocused = false;
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }
    }

    public class View : VisualElement
    {
        public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Fill;
        public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;
        public Thickness Margin { get; set; }
        public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
    }

    // A list of child elements that makes its owner their parent.
    public class ElementCollection<T> : Collection<T> where T : Element
    {
        internal Element Owner;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Owner.AdoptChild(item);
        }

        protected override void SetItem(int index, T item)
        {
            this[index].Parent = null;
            base.SetItem(index, item);
            Owner.AdoptChild(item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.Parent = null;
            }
            base.ClearItems();
        }
    }
}
