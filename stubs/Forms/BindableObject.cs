// Stand-in for Xamarin.Forms (not served by NuGet here): bindable properties, bindings and value conversion.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

    public sealed class BindableProperty
    {
        BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode, BindingPropertyChangedDelegate propertyChanged)
        {
            PropertyName = propertyName;
            ReturnType = returnType;
            DeclaringType = declaringType;
            DefaultValue = defaultValue ?? (returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null ? Activator.CreateInstance(returnType) : null);
            DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
            PropertyChanged = propertyChanged;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
        {
            return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, propertyChanged);
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
        {
            return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, propertyChanged);
        }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }

        public static implicit operator BindingBase(string bindingPath)
        {
            return new Binding(bindingPath);
        }
    }

    public sealed class Binding : BindingBase
    {
        public Binding()
        {
        }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            Source = source;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingExpression> bindings = new Dictionary<BindableProperty, BindingExpression>();
        object bindingContext;
        bool bindingContextSetExplicitly;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get { return bindingContext; }
            set
            {
                bindingContextSetExplicitly = true;
                ChangeBindingContext(value);
            }
        }

        internal void SetInheritedBindingContext(object value)
        {
            if (!bindingContextSetExplicitly)
            {
                ChangeBindingContext(value);
            }
        }

        void ChangeBindingContext(object value)
        {
            if (ReferenceEquals(bindingContext, value))
            {
                return;
            }
            bindingContext = value;
            foreach (var binding in bindings.Values.ToList())
            {
                binding.Apply();
            }
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        public object GetValue(BindableProperty property)
        {
            object value;
            return values.TryGetValue(property, out value) ? value : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            SetValueCore(property, value, false);
        }

        internal void SetValueCore(BindableProperty property, object value, bool fromBinding)
        {
            value = TypeConversion.ConvertTo(value, property.ReturnType);
            var oldValue = GetValue(property);
            values[property] = value;
            BindingExpression binding;
            if (!fromBinding && bindings.TryGetValue(property, out binding))
            {
                binding.WriteBack(value);
            }
            if (Equals(oldValue, value))
            {
                return;
            }
            property.PropertyChanged?.Invoke(this, oldValue, value);
            OnPropertyChanged(property.PropertyName);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            BindingExpression old;
            if (bindings.TryGetValue(targetProperty, out old))
            {
                old.Detach();
            }
            var expression = new BindingExpression(this, targetProperty, (Binding)binding);
            bindings[targetProperty] = expression;
            expression.Apply();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null)
        {
            self.SetBinding(targetProperty, new Binding(path, mode, converter));
        }
    }

    // Follows the binding's path from its source (the target's BindingContext), sets the target property,
    // re-applies when an object on the path raises PropertyChanged, and writes two-way changes back.
    sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        readonly Binding binding;
        readonly List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>> subscriptions = new List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>>();
        object leafObject;
        PropertyInfo leafProperty;
        bool applying;

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            this.target = target;
            this.property = property;
            this.binding = binding;
        }

        public void Apply()
        {
            Detach();
            object current = binding.Source ?? target.BindingContext;
            if (current == null)
            {
                return;
            }
            var parts = string.IsNullOrEmpty(binding.Path) || binding.Path == "." ? new string[0] : binding.Path.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                Subscribe(current, parts[i]);
                var info = current.GetType().GetProperty(parts[i]);
                if (info == null)
                {
                    return;
                }
                leafObject = current;
                leafProperty = info;
                current = info.GetValue(current);
                if (current == null && i < parts.Length - 1)
                {
                    return;
                }
            }
            if (binding.Converter != null)
            {
                current = binding.Converter.Convert(current, property.ReturnType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
            }
            applying = true;
            try
            {
                target.SetValueCore(property, current, true);
            }
            finally
            {
                applying = false;
            }
        }

        void Subscribe(object source, string propertyName)
        {
            var notifier = source as INotifyPropertyChanged;
            if (notifier == null)
            {
                return;
            }
            PropertyChangedEventHandler handler = (s, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == propertyName)
                {
                    Apply();
                }
            };
            notifier.PropertyChanged += handler;
            subscriptions.Add(new KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>(notifier, handler));
        }

        public void Detach()
        {
            foreach (var subscription in subscriptions)
            {
                subscription.Key.PropertyChanged -= subscription.Value;
            }
            subscriptions.Clear();
            leafObject = null;
            leafProperty = null;
        }

        public void WriteBack(object value)
        {
            var mode = binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;
            if (applying || leafProperty == null || !leafProperty.CanWrite || (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource))
            {
                return;
            }
            if (binding.Converter != null)
            {
                value = binding.Converter.ConvertBack(value, leafProperty.PropertyType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
            }
            leafProperty.SetValue(leafObject, TypeConversion.ConvertTo(value, leafProperty.PropertyType));
        }
    }

    // Converts a bound value or a XAML attribute's text to a property's type.
    static class TypeConversion
    {
        public static object ConvertTo(object value, Type type)
        {
            if (value == null)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            var target = Nullable.GetUnderlyingType(type) ?? type;
            var implicitOperator = target.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == target && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (implicitOperator != null)
            {
                return implicitOperator.Invoke(null, new[] { value });
            }
            if (target == typeof(string))
            {
                return value.ToString();
            }
            var text = value as string;
            if (text != null)
            {
                return FromString(text, target);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
            {
                return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            return value;
        }

        static object FromString(string text, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            var named = type.GetField(text, BindingFlags.Public | BindingFlags.Static);
            if (named != null && named.FieldType == type)
            {
                return named.GetValue(null);
            }
            if (type == typeof(Color))
            {
                return Color.FromHex(text);
            }
            if (type == typeof(Thickness))
            {
                return Thickness.Parse(text);
            }
            if (type == typeof(GridLength))
            {
                return text == "*" ? GridLength.Star : new GridLength(double.Parse(text, CultureInfo.InvariantCulture));
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
