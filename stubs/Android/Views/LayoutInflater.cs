// Stand-in for Mono.Android's Android.Views.LayoutInflater (not served by NuGet here): builds the view tree from the
// app's layout XML: stand-in views by element name, the app's own and the libraries' views by their class name,
// each made through its (Context, IAttributeSet) constructor so that it reads its own attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, Type> viewTypes = new Dictionary<string, Type>();
        static readonly string[] standInNamespaces = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

        internal LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = FrameworkLayout(resource);
            if (view == null)
            {
                var document = ResourceTable.File(resource);
                if (document == null)
                    throw new Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + " (layout " + ResourceTable.Name(resource) + ")");
                var element = document.Root;
                if (element.Name.LocalName == "merge")
                {
                    if (root == null || !attachToRoot)
                        throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                    AddChildren(element, root);
                    return root;
                }
                view = CreateView(element, root);
                if (view is ViewGroup group)
                    AddChildren(element, group);
                view.FinishInflate();
                if (root != null)
                {
                    var attrs = new XmlAttributeSet(element);
                    view.LayoutParameters = root.GenerateLayoutParams(attrs);
                }
            }
            if (root != null && attachToRoot)
            {
                root.AddView(view, view.LayoutParameters);
                return root;
            }
            return view;
        }

        // The framework's own layouts that the code names.
        View FrameworkLayout(int resource)
        {
            if (resource != Android.Resource.Layout.SimpleSpinnerDropDownItem && resource != Android.Resource.Layout.SimpleListItem1)
                return null;
            return new Android.Widget.TextView(Context) { Id = Android.Resource.Id.Text1 };
        }

        void AddChildren(XElement parentElement, ViewGroup parent)
        {
            foreach (var element in parentElement.Elements())
            {
                string name = element.Name.LocalName;
                if (name == "requestFocus")
                    continue;
                var attrs = new XmlAttributeSet(element);
                if (name == "include")
                {
                    int layout = IdOf(element.Attribute("layout")?.Value);
                    var included = Inflate(layout, parent, false);
                    var id = attrs.GetAttributeValue(XmlAttributeSet.AndroidNamespace, "id");
                    if (id != null)
                        included.Id = IdOf(id);
                    if (attrs.Android("layout_width") != null)
                        included.LayoutParameters = parent.GenerateLayoutParams(attrs);
                    parent.AddView(included, included.LayoutParameters);
                    continue;
                }
                var view = CreateView(element, parent);
                if (view is ViewGroup group)
                    AddChildren(element, group);
                view.FinishInflate();
                parent.AddView(view, parent.GenerateLayoutParams(attrs));
            }
        }

        View CreateView(XElement element, ViewGroup parent)
        {
            string name = element.Name.LocalName;
            if (name == "view")
                name = ((string)element.Attribute("class")).Replace('$', '+');
            var type = ViewType(name) ?? (element.HasElements ? typeof(Android.Widget.FrameLayout) : typeof(View));
            var attrs = new XmlAttributeSet(element);
            var constructor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            try
            {
                if (constructor != null)
                    return (View)constructor.Invoke(new object[] { Context, attrs });
                return (View)Activator.CreateInstance(type, Context);
            }
            catch (TargetInvocationException ex)
            {
                throw new InflateException("Binary XML file: Error inflating class " + name + ": " + ex.InnerException?.Message, ex.InnerException);
            }
        }

        // A view class by its layout element name: "TextView", "androidx.recyclerview.widget.RecyclerView",
        // "EventApp.CustomView.RoundImageView" ...; found among the loaded assemblies by full or simple name.
        static Type ViewType(string name)
        {
            lock (viewTypes)
            {
                if (viewTypes.TryGetValue(name, out var cached))
                    return cached;
                var views = ViewAssemblies()
                    .SelectMany(a =>
                    {
                        try
                        {
                            return a.GetTypes();
                        }
                        catch (ReflectionTypeLoadException ex)
                        {
                            return ex.Types.Where(t => t != null).ToArray();
                        }
                    })
                    .Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract).ToList();
                Type type;
                if (!name.Contains("."))
                {
                    type = standInNamespaces.Select(ns => typeof(View).Assembly.GetType(ns + name)).FirstOrDefault(t => t != null);
                }
                else
                {
                    string dotted = name.StartsWith("com.") || name.StartsWith("org.") ? name.Substring(4) : name;
                    string simple = name.Substring(name.LastIndexOf('.') + 1);
                    type = views.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
                        ?? views.FirstOrDefault(t => string.Equals(t.FullName, dotted, StringComparison.OrdinalIgnoreCase))
                        ?? views.FirstOrDefault(t => t.Name == simple && t.Assembly == DeviceHost.AppAssembly)
                        ?? views.FirstOrDefault(t => t.Name == simple);
                }
                viewTypes[name] = type;
                return type;
            }
        }

        // The app's assembly and the assemblies it references (the libraries' views), loaded if need be.
        static IEnumerable<Assembly> ViewAssemblies()
        {
            var assemblies = new List<Assembly> { typeof(View).Assembly };
            var app = DeviceHost.AppAssembly;
            if (app != null)
            {
                assemblies.Add(app);
                foreach (var name in app.GetReferencedAssemblies())
                {
                    try
                    {
                        assemblies.Add(Assembly.Load(name));
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
            }
            return assemblies.Distinct();
        }

        // "@+id/name", "@id/name", "@android:id/name", "@layout/name" to the id the app's Resource class gives it.
        internal static int IdOf(string reference)
        {
            if (string.IsNullOrEmpty(reference))
                return View.NoId;
            string text = reference.TrimStart('@', '+');
            int slash = text.IndexOf('/');
            if (slash < 0)
                return View.NoId;
            string type = text.Substring(0, slash);
            string name = text.Substring(slash + 1);
            if (type.StartsWith("android:"))
            {
                var field = typeof(Android.Resource).GetNestedType(char.ToUpper(type[8]) + type.Substring(9))?
                    .GetFields().FirstOrDefault(f => string.Equals(f.Name, name.Replace("_", ""), StringComparison.OrdinalIgnoreCase));
                return field == null ? View.NoId : (int)field.GetValue(null);
            }
            int id = ResourceTable.Id(type, name);
            return id == 0 ? View.NoId : id;
        }
    }

    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message)
        {
        }

        public InflateException(string message, Exception inner) : base(message)
        {
        }
    }
}
