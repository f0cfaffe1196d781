// Stand-in for Mono.Android's Java.Lang, Java.Lang.Reflect and Java.Interop (not served by NuGet here):
// plain C# objects in place of Java peers, with just the members EventApp calls.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public class Object : IJavaObject
    {
        static long nextHandle;
        readonly IntPtr handle;

        public Object()
        {
            handle = new IntPtr(System.Threading.Interlocked.Increment(ref nextHandle));
        }

        public Object(IntPtr javaReference, JniHandleOwnership transfer) : this()
        {
        }

        public IntPtr Handle => handle;

        public Class Class => new Class(GetType());

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(long value) => new Long(value);
        public static implicit operator Object(bool value) => new Boolean(value);
        public static implicit operator Object(double value) => new Double(value);
        public static implicit operator Object(Object[] value) => value == null ? null : new JavaObjectWrapper(value);
        public static explicit operator string(Object value) => value?.ToString();
        // as the binding converts (Convert.ToInt32): no object is 0
        public static explicit operator int(Object value) => value == null ? 0 : ((Integer)value).Value;
        public static explicit operator long(Object value) => ((Long)value).Value;
        public static explicit operator bool(Object value) => ((Boolean)value).Value;

        // Wraps a plain value the way the binding does when it hands a .NET value to Java.
        public static Object FromValue(object value)
        {
            if (value == null || value is Object)
                return (Object)value;
            return new JavaObjectWrapper(value);
        }

        public static object ToValue(Object value)
        {
            switch (value)
            {
                case JavaObjectWrapper w: return w.Instance;
                case String s: return s.ToString();
                case Integer i: return i.Value;
                case Long l: return l.Value;
                case Boolean b: return b.Value;
                case Double d: return d.Value;
                default: return value;
            }
        }
    }

    // Holds a .NET value handed where a Java object is wanted.
    public sealed class JavaObjectWrapper : Object
    {
        public JavaObjectWrapper(object instance)
        {
            Instance = instance;
        }

        public object Instance { get; }

        public override string ToString() => Instance?.ToString();
        public override bool Equals(object obj) => obj is JavaObjectWrapper w ? Equals(Instance, w.Instance) : Equals(Instance, obj);
        public override int GetHashCode() => Instance?.GetHashCode() ?? 0;
    }

    public interface ICharSequence : IJavaObject, System.Collections.Generic.IEnumerable<char>
    {
        int Length();
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value)
        {
            this.value = value ?? "";
        }

        public int Length() => value.Length;
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String s ? s.value == value : obj is string t && t == value;
        public override int GetHashCode() => value.GetHashCode();
        public System.Collections.Generic.IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => value.GetEnumerator();
    }

    public sealed class Integer : Object
    {
        public Integer(int value) { Value = value; }
        public int Value { get; }
        public override string ToString() => Value.ToString();
        public override bool Equals(object obj) => obj is Integer i && i.Value == Value;
        public override int GetHashCode() => Value;
        public static int ParseInt(string s) => int.Parse(s);
    }

    public sealed class Long : Object
    {
        public Long(long value) { Value = value; }
        public long Value { get; }
        public override string ToString() => Value.ToString();
        public override bool Equals(object obj) => obj is Long l && l.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
    }

    public sealed class Boolean : Object
    {
        public Boolean(bool value) { Value = value; }
        public bool Value { get; }
        public override string ToString() => Value ? "true" : "false";
        public override bool Equals(object obj) => obj is Boolean b && b.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
    }

    public sealed class Double : Object
    {
        public Double(double value) { Value = value; }
        public double Value { get; }
        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public sealed class Class : Object
    {
        public Class(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
        public string Name => Type.FullName;
        public string SimpleName => Type.Name;

        public static Class FromType(Type type) => new Class(type);

        public Reflect.Method GetMethod(string name, params Class[] parameterTypes)
        {
            var method = Type.GetMethod(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static);
            if (method == null)
                throw new NoSuchMethodException(name);
            return new Reflect.Method(method);
        }

        public Reflect.Field GetDeclaredField(string name)
        {
            var field = Type.GetField(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static);
            if (field == null)
                throw new NoSuchFieldException(name);
            return new Reflect.Field(field);
        }

        public override bool Equals(object obj) => obj is Class c && c.Type == Type;
        public override int GetHashCode() => Type.GetHashCode();
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException(string message) : base(message) { }
    }

    public class NullPointerException : RuntimeException
    {
        public NullPointerException() { }
        public NullPointerException(string message) : base(message) { }
    }

    public class ReflectiveOperationException : Exception
    {
        public ReflectiveOperationException() { }
        public ReflectiveOperationException(string message) : base(message) { }
    }

    public class NoSuchMethodException : ReflectiveOperationException
    {
        public NoSuchMethodException() { }
        public NoSuchMethodException(string message) : base(message) { }
    }

    public class NoSuchFieldException : ReflectiveOperationException
    {
        public NoSuchFieldException() { }
        public NoSuchFieldException(string message) : base(message) { }
    }

    public class IllegalAccessException : ReflectiveOperationException
    {
        public IllegalAccessException() { }
        public IllegalAccessException(string message) : base(message) { }
    }

    public static class JavaSystem
    {
        public static string GetProperty(string name) => name == "line.separator" ? "\n" : null;
    }

    public static class Math
    {
        public static long Round(double value) => (long)System.Math.Floor(value + 0.5d);
        public static int Round(float value) => (int)System.Math.Floor(value + 0.5f);
    }
}

namespace Java.Lang.Reflect
{
    public class InvocationTargetException : Java.Lang.ReflectiveOperationException
    {
        public InvocationTargetException() { }
        public InvocationTargetException(string message) : base(message) { }
    }

    public sealed class Method : Java.Lang.Object
    {
        readonly System.Reflection.MethodInfo method;

        public Method(System.Reflection.MethodInfo method)
        {
            this.method = method;
        }

        public bool Accessible { get; set; }

        public Java.Lang.Object Invoke(Java.Lang.Object receiver, params Java.Lang.Object[] args)
        {
            var values = Array.ConvertAll(args ?? new Java.Lang.Object[0], Java.Lang.Object.ToValue);
            try
            {
                return Java.Lang.Object.FromValue(method.Invoke(receiver, values));
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                throw new InvocationTargetException(ex.InnerException?.Message);
            }
        }
    }

    public sealed class Field : Java.Lang.Object
    {
        readonly System.Reflection.FieldInfo field;

        public Field(System.Reflection.FieldInfo field)
        {
            this.field = field;
        }

        public bool Accessible { get; set; }
        public Java.Lang.Object Get(Java.Lang.Object receiver) => Java.Lang.Object.FromValue(field.GetValue(field.IsStatic ? null : receiver));
        public void SetInt(Java.Lang.Object receiver, int value) => field.SetValue(receiver, value);
    }
}
