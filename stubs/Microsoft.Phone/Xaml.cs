// Stand-in for the Silverlight XAML reader: builds a page's XAML, embedded in the app's assembly, onto its root.
// An attribute sets the member that the stand-in type has and is passed over where it has none.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    internal class Xaml
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private readonly Dictionary<string, object> resources = new Dictionary<string, object>();
        private readonly object root;

        internal Xaml(object root)
        {
            this.root = root;
        }

        // "/汇率查询;component/MainPage.xaml" and "/MainPage.xaml" both name the resource MainPage.xaml.
        internal static XElement Read(Assembly assembly, Uri uri)
        {
            var stream = assembly.GetManifestResourceStream(uri.OriginalString.Split(";component/").Last().TrimStart('/'));
            return stream == null ? null : XElement.Load(stream);
        }

        internal object Create(XElement element, object item)
        {
            var ns = element.Name.NamespaceName;
            var assembly = typeof(Application).Assembly;
            // Types are looked up only in this stub assembly, and any assembly part of a
            // clr-namespace is ignored; the XAML reader loads the named assembly.
            var type = ns.StartsWith("clr-namespace:")
                ? assembly.GetType(ns.Substring(14).Split(';')[0] + "." + element.Name.LocalName)
                : assembly.GetType("System.Windows.Controls." + element.Name.LocalName) ?? assembly.GetType("System.Windows." + element.Name.LocalName);
            var created = Activator.CreateInstance(type);
            Fill(created, element, item);
            return created;
        }

        internal void Fill(object target, XElement element, object item)
        {
            var type = target.GetType();
            foreach (var attribute in element.Attributes())
            {
                var name = attribute.Name.LocalName;
                var property = type.GetProperty(name);
                var handler = type.GetEvent(name);
                if (name == "Name")
                    ((FrameworkElement)root).names[attribute.Value] = target;
                if (property != null)
                    property.SetValue(target, Value(attribute.Value, property.PropertyType, item));
                else if (handler != null)
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root,
                        root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)));
            }
            if (target is DataTemplate template)
            {
                template.xaml = this;
                template.content = element.Elements().First();
                return;
            }
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName.Contains('.'))
                {
                    var collection = type.GetProperty(child.Name.LocalName.Split('.')[1])?.GetValue(target);
                    foreach (var entry in collection == null ? Enumerable.Empty<XElement>() : child.Elements())
                    {
                        var value = Create(entry, item);
                        var key = (string)entry.Attribute(X + "Key");
                        if (collection is IDictionary dictionary)
                            dictionary.Add(key, resources[key] = value);
                        else
                            ((IList)collection).Add(value);
                    }
                }
                else if (target is Panel panel)
                    panel.Children.Add((UIElement)Create(child, item));
                else
                    ((ContentControl)target).Content = Create(child, item);
            }
        }

        private object Value(string text, Type type, object item)
        {
            if (text.StartsWith("{StaticResource "))
                return resources[text.Substring(16).TrimEnd('}')];
            // A binding here reads the item's property once, by path, with no change notification,
            // converter or two-way update, unlike a Silverlight Binding.
            if (text.StartsWith("{Binding "))
                return item.GetType().GetProperty(text.Substring(9).TrimEnd('}')).GetValue(item);
            return type == typeof(object) ? text : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
