// Stand-in for Spring.NET's ContextRegistry (Spring.NET is not served): one context per
// application, whose singletons are built from the <objects> section "spring/objects" of the
// application's config file, in Spring's XML form:
// <object id="..." type="Namespace.Type, Assembly"> with <property name="..." value="..."/> or
// <property name="..." ref="otherId"/>.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace Spring.Context.Support
{
    public static class ContextRegistry
    {
        private static readonly ApplicationContext context = new ApplicationContext((XmlElement)ConfigurationManager.GetSection("spring/objects"));

        public static ApplicationContext GetContext()
        {
            return context;
        }
    }

    public class ApplicationContext
    {
        private readonly XmlElement objects;
        private readonly Dictionary<string, object> singletons = new Dictionary<string, object>();

        public ApplicationContext(XmlElement objects)
        {
            this.objects = objects;
        }

        public object GetObject(string name)
        {
            lock (singletons)
            {
                object instance;
                if (!singletons.TryGetValue(name, out instance))
                {
                    // Spring builds non-lazy singletons when the context starts and honours
                    // singleton="false"; here each object is built on first request and kept as a
                    // singleton.
                    instance = CreateObject(FindDefinition(name));
                    singletons[name] = instance;
                }
                return instance;
            }
        }

        private XmlElement FindDefinition(string name)
        {
            if (objects != null)
            {
                foreach (XmlNode node in objects.ChildNodes)
                {
                    XmlElement definition = node as XmlElement;
                    if (definition != null && definition.LocalName == "object" && definition.GetAttribute("id") == name)
                        return definition;
                }
            }
            // Spring throws NoSuchObjectDefinitionException for an unknown name; this stub throws
            // ConfigurationErrorsException.
            throw new ConfigurationErrorsException("No object named '" + name + "' is defined in spring/objects.");
        }

        private object CreateObject(XmlElement definition)
        {
            Type type = Type.GetType(definition.GetAttribute("type"), true);
            object instance = Activator.CreateInstance(type);
            foreach (XmlNode node in definition.ChildNodes)
            {
                XmlElement property = node as XmlElement;
                if (property == null || property.LocalName != "property")
                    continue;
                PropertyInfo info = type.GetProperty(property.GetAttribute("name"));
                // Only the value and ref attributes are read, and <constructor-arg> elements are
                // skipped, unlike Spring.
                object value = property.HasAttribute("ref")
                    ? GetObject(property.GetAttribute("ref"))
                    : ConvertValue(property.GetAttribute("value"), info.PropertyType);
                info.SetValue(instance, value, null);
            }
            return instance;
        }

        private static object ConvertValue(string value, Type type)
        {
            if (type.IsEnum)
                return Enum.Parse(type, value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Hands the "spring/objects" section to ContextRegistry as it stands in the config file.
    /// </summary>
    public class DefaultSectionHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            return section;
        }
    }
}
