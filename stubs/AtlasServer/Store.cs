// Stand-in for the Atlas server (stubs/AtlasServer): the in-memory store, seeded from an XML data
// file that declares each entity set's properties, navigation properties and rows, and the
// coordination service's state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtlasServer
{
    public class PropertyDefinition
    {
        public string Name;
        public string EdmType;
        public int? MaxLength;
    }

    /// <summary>
    /// A navigation property: to one (this row's Key column holds the target's Id), to many (the
    /// target's TargetKey column holds this row's Id), or to many through a link set (From holds
    /// this row's Id, To the target's).
    /// </summary>
    public class NavigationDefinition
    {
        public string Name;
        public string Target;
        public bool Many;
        public string Key;
        public string TargetKey;
        public string Link;
        public string From;
        public string To;
    }

    public class EntitySet
    {
        public string Name;
        public int PermissionObject;
        public readonly List<PropertyDefinition> Properties = new List<PropertyDefinition>();
        public readonly List<NavigationDefinition> Navigations = new List<NavigationDefinition>();
        public readonly List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
        public int NextId = 1;

        public PropertyDefinition Property(string name) => Properties.FirstOrDefault(p => p.Name == name);

        public NavigationDefinition Navigation(string name) => Navigations.FirstOrDefault(n => n.Name == name);

        public Dictionary<string, object> Find(int id) => Rows.FirstOrDefault(r => Equals(r["Id"], id));
    }

    public class Store
    {
        public readonly Dictionary<string, EntitySet> Sets = new Dictionary<string, EntitySet>();
        public readonly Dictionary<string, int> State = new Dictionary<string, int>();
        public readonly List<XElement> Applications = new List<XElement>();
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        public readonly List<XElement> Events = new List<XElement>();
        public readonly List<string> Broadcasts = new List<string>();
        public bool DatabaseConnected = true;

        public Store(XDocument data)
        {
            foreach (var set in data.Root.Elements("Set"))
            {
                var entitySet = new EntitySet { Name = (string)set.Attribute("Name"), PermissionObject = (int?)set.Attribute("PermissionObject") ?? 0 };
                entitySet.Properties.AddRange(set.Elements("Property").Select(p => new PropertyDefinition
                {
                    Name = (string)p.Attribute("Name"),
                    EdmType = (string)p.Attribute("Type") ?? "Edm.String",
                    MaxLength = (int?)p.Attribute("MaxLength")
                }));
                entitySet.Navigations.AddRange(set.Elements("Navigation").Select(n => new NavigationDefinition
                {
                    Name = (string)n.Attribute("Name"),
                    Target = (string)n.Attribute("Target"),
                    Many = (bool?)n.Attribute("Many") ?? false,
                    Key = (string)n.Attribute("Key"),
                    TargetKey = (string)n.Attribute("TargetKey"),
                    Link = (string)n.Attribute("Link"),
                    From = (string)n.Attribute("From"),
                    To = (string)n.Attribute("To")
                }));
                foreach (var row in set.Elements("Row"))
                {
                    entitySet.Rows.Add(entitySet.Properties.ToDictionary(p => p.Name, p => Parse(p.EdmType, (string)row.Attribute(p.Name))));
                }

                entitySet.NextId = entitySet.Rows.Select(r => (int)r["Id"]).DefaultIfEmpty(0).Max() + 1;
                Sets.Add(entitySet.Name, entitySet);
            }

            var service = data.Root.Element("Service");
            foreach (var name in new[] { "CurrentUserId", "CurrentClinicId", "CurrentPatientId", "CurrentSessionId" })
            {
                State[name] = (int?)service.Attribute(name) ?? 0;
            }

            Applications.AddRange(service.Elements("Application").Select(a => new XElement("application", a.Attributes(), a.Elements())));
            foreach (var value in service.Elements("Value"))
            {
                Values[(string)value.Attribute("Key")] = value.Value;
            }
        }

        /// <summary>The rows a navigation property of a row leads to.</summary>
        public IEnumerable<Dictionary<string, object>> Follow(Dictionary<string, object> row, NavigationDefinition navigation)
        {
            var target = Sets[navigation.Target];
            if (navigation.Link != null)
            {
                var ids = Sets[navigation.Link].Rows.Where(l => Equals(l[navigation.From], row["Id"])).Select(l => l[navigation.To]).ToList();
                return target.Rows.Where(r => ids.Contains(r["Id"]));
            }

            if (navigation.Many)
            {
                return target.Rows.Where(r => Equals(r[navigation.TargetKey], row["Id"]));
            }

            return target.Rows.Where(r => row[navigation.Key] != null && Equals(r["Id"], row[navigation.Key]));
        }

        public void AddEvent(XElement change)
        {
            change.SetAttributeValue("n", Events.Count + 1);
            Events.Add(change);
        }

        public static object Parse(string edmType, string text)
        {
            if (text == null)
            {
                return null;
            }

            switch (edmType)
            {
                case "Edm.Int32":
                    return int.Parse(text, CultureInfo.InvariantCulture);
                case "Edm.Int16":
                    return short.Parse(text, CultureInfo.InvariantCulture);
                case "Edm.Int64":
                    return long.Parse(text, CultureInfo.InvariantCulture);
                case "Edm.Byte":
                    return byte.Parse(text, CultureInfo.InvariantCulture);
                case "Edm.Boolean":
                    return XmlConvert.ToBoolean(text);
                case "Edm.Double":
                    return XmlConvert.ToDouble(text);
                case "Edm.Decimal":
                    return XmlConvert.ToDecimal(text);
                case "Edm.DateTime":
                    return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
                case "Edm.Guid":
                    return Guid.Parse(text);
                case "Edm.Binary":
                    return Convert.FromBase64String(text);
                default:
                    return text;
            }
        }

        public static string Format(object value)
        {
            switch (value)
            {
                case bool b:
                    return XmlConvert.ToString(b);
                case DateTime d:
                    return XmlConvert.ToString(d, XmlDateTimeSerializationMode.RoundtripKind);
                case byte[] bytes:
                    return Convert.ToBase64String(bytes);
                case IFormattable f:
                    return f.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value?.ToString();
            }
        }
    }
}
