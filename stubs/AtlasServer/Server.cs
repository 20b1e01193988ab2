// Stand-in for the Atlas server (stubs/AtlasServer): an HTTP server on 127.0.0.1 that answers the
// OData (Atom, versions 1 and 2) data service under /data/ and the coordination service under
// /service/, over the in-memory Store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using Row = System.Collections.Generic.Dictionary<string, object>;

namespace AtlasServer
{
    public class Server : IDisposable
    {
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace D = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        private static readonly XNamespace M = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
        private const string Related = "http://schemas.microsoft.com/ado/2007/08/dataservices/related/";
        private const string Scheme = "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";

        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;

        public Server(int port, string dataFile)
        {
            Store = new Store(XDocument.Load(dataFile));
            Uri = new Uri("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add(Uri.AbsoluteUri);
            listener.Start();
            thread = new Thread(Listen) { IsBackground = true };
            thread.Start();
        }

        public Uri Uri { get; }

        public Store Store { get; }

        private string DataRoot => Uri.AbsoluteUri + "data/";

        public void Dispose()
        {
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(state => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }

                var path = context.Request.Url.AbsolutePath;
                var query = HttpUtility.ParseQueryString(context.Request.Url.Query);
                lock (Store)
                {
                    if (path.StartsWith("/data/"))
                    {
                        response.AddHeader("DataServiceVersion", "2.0;");
                        HandleData(context.Request.HttpMethod, Uri.UnescapeDataString(path.Substring(6)), query, body, response);
                    }
                    else if (path.StartsWith("/service/"))
                    {
                        HandleService(context.Request.HttpMethod, path.Substring(9), query, body, response);
                    }
                    else
                    {
                        Reply(response, 404, "text/plain", "Not found");
                    }
                }
            }
            catch (Exception ex)
            {
                var status = ex is KeyNotFoundException ? 404 : ex is FormatException || ex is ArgumentException ? 400 : 500;
                Reply(response, status, "application/xml",
                    new XElement(M + "error", new XAttribute(XNamespace.Xmlns + "m", M), new XElement(M + "code"), new XElement(M + "message", ex.Message)).ToString());
            }
        }

        private static void Reply(HttpListenerResponse response, int status, string contentType, string text)
        {
            response.StatusCode = status;
            if (text != null)
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                response.ContentType = contentType + ";charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }

            response.Close();
        }

        private void HandleService(string method, string path, System.Collections.Specialized.NameValueCollection query, string body, HttpListenerResponse response)
        {
            var segments = path.Split(new[] { '/' }, 2);
            switch (method + " " + segments[0])
            {
                case "GET state":
                    Reply(response, 200, "application/xml", new XElement("state", Store.State.Select(s => new XAttribute(s.Key, s.Value))).ToString());
                    return;
                case "PUT state":
                    Store.State[segments[1]] = int.Parse(body);
                    var kind = segments[1] == "CurrentUserId" ? "User" : segments[1] == "CurrentClinicId" ? "Clinic" : segments[1] == "CurrentPatientId" ? "Patient" : "Session";
                    Store.AddEvent(new XElement("event", new XAttribute("kind", kind), new XAttribute("id", body)));
                    Reply(response, 204, null, null);
                    return;
                case "GET applications":
                    Reply(response, 200, "application/xml", new XElement("applications", Store.Applications).ToString());
                    return;
                case "POST broadcast":
                    Store.Broadcasts.Add(body);
                    Store.AddEvent(new XElement("event", new XAttribute("kind", "BroadCast"), new XAttribute("message", body)));
                    Reply(response, 204, null, null);
                    return;
                case "GET values":
                    if (!Store.Values.TryGetValue(Uri.UnescapeDataString(segments[1]), out var value))
                    {
                        Reply(response, 404, "text/plain", "No value");
                        return;
                    }

                    Reply(response, 200, "text/plain", value);
                    return;
                case "PUT values":
                    Store.Values[Uri.UnescapeDataString(segments[1])] = body;
                    Reply(response, 204, null, null);
                    return;
                case "PUT database":
                    Store.DatabaseConnected = bool.Parse(body);
                    Reply(response, 204, null, null);
                    return;
                case "GET events":
                    var after = int.Parse(query["after"] ?? "0");
                    Reply(response, 200, "application/xml", new XElement("events",
                        new XAttribute("last", Store.Events.Count), new XAttribute("databaseConnected", Store.DatabaseConnected),
                        Store.Events.Where(e => (int)e.Attribute("n") > after)).ToString());
                    return;
                default:
                    Reply(response, 404, "text/plain", "Not found");
                    return;
            }
        }

        private void HandleData(string method, string path, System.Collections.Specialized.NameValueCollection query, string body, HttpListenerResponse response)
        {
            // This stub has no branch for the $batch or $links paths that OData version 2 defines;
            // a $links segment after a key is looked up as a navigation property and gives 404.
            if (path == "$metadata")
            {
                Reply(response, 200, "application/xml", Metadata().ToString());
                return;
            }

            // Set, Set(key), Set(key)/Navigation, Set/$count
            // The client writes "Set()" for a whole set and "Set(1)" for one entity.
            var segments = path.Split('/').Select(p => p.EndsWith("()") ? p.Substring(0, p.Length - 2) : p).ToArray();
            var open = segments[0].IndexOf('(');
            var set = Store.Sets[open < 0 ? segments[0] : segments[0].Substring(0, open)];
            var row = open < 0 ? null : set.Find(int.Parse(segments[0].Substring(open + 1, segments[0].Length - open - 2).TrimEnd('L')))
                ?? throw new KeyNotFoundException("Resource not found for the segment '" + segments[0] + "'.");

            switch (method)
            {
                case "GET":
                    break;
                case "POST":
                    var created = set.Properties.ToDictionary(p => p.Name, p => (object)null);
                    ReadProperties(set, body, created);
                    created["Id"] = set.NextId++;
                    set.Rows.Add(created);
                    Changed(set, created, 1);
                    response.AddHeader("Location", DataRoot + set.Name + "(" + created["Id"] + ")");
                    Reply(response, 201, "application/atom+xml;type=entry", Document(Entry(set, created, null)));
                    return;
                case "MERGE":
                case "PATCH":
                // PUT is handled like MERGE, so properties missing from the body keep their
                // values, whereas OData defines PUT as replacing the whole entity and resetting
                // the properties it leaves out.
                case "PUT":
                    ReadProperties(set, body, row);
                    Changed(set, row, 4);
                    Reply(response, 204, null, null);
                    return;
                case "DELETE":
                    set.Rows.Remove(row);
                    Changed(set, row, 8);
                    Reply(response, 204, null, null);
                    return;
                default:
                    throw new ArgumentException("Method " + method + " is not supported.");
            }

            // Of the query options only $filter, $orderby, $expand, $skip, $top and $inlinecount
            // are read; $select is ignored, so every property is written, unlike OData, which
            // returns just the selected ones.
            var expand = Expansions(query["$expand"]);
            if (segments.Length > 1 && segments[1] != "$count")
            {
                var navigation = set.Navigation(segments[1]) ?? throw new KeyNotFoundException("No navigation property " + segments[1]);
                var target = Store.Sets[navigation.Target];
                var related = Store.Follow(row, navigation);
                if (navigation.Many)
                {
                    Reply(response, 200, "application/atom+xml;type=feed", Document(Feed(target, Query(target, related, query), expand, query)));
                    return;
                }

                var single = related.FirstOrDefault();
                Reply(response, single == null ? 204 : 200, "application/atom+xml;type=entry", single == null ? null : Document(Entry(target, single, expand)));
                return;
            }

            if (row != null)
            {
                Reply(response, 200, "application/atom+xml;type=entry", Document(Entry(set, row, expand)));
                return;
            }

            var rows = Query(set, set.Rows, query);
            if (segments.Length > 1)
            {
                Reply(response, 200, "text/plain", rows.Count.ToString());
                return;
            }

            // Responses are always Atom XML whatever the Accept header or $format asks for, while
            // OData version 2 also defines a JSON format.
            Reply(response, 200, "application/atom+xml;type=feed", Document(Feed(set, rows, expand, query)));
        }

        private List<Row> Query(EntitySet set, IEnumerable<Row> rows, System.Collections.Specialized.NameValueCollection query)
        {
            if (query["$filter"] != null)
            {
                rows = rows.Where(Filter.Where(Store, set, query["$filter"]));
            }

            rows = Filter.OrderBy(Store, set, rows, query["$orderby"] ?? "Id");
            return rows.ToList();
        }

        private void Changed(EntitySet set, Row row, int crud)
        {
            Store.AddEvent(new XElement("event", new XAttribute("kind", "Data"), new XAttribute("user", Store.State["CurrentUserId"]),
                new XAttribute("object", set.PermissionObject), new XAttribute("id", row["Id"]), new XAttribute("crud", crud)));
        }

        private static void ReadProperties(EntitySet set, string body, Row row)
        {
            var properties = XElement.Parse(body).Descendants(M + "properties").FirstOrDefault();
            foreach (var element in properties?.Elements() ?? Enumerable.Empty<XElement>())
            {
                var definition = set.Property(element.Name.LocalName);
                if (definition != null && definition.Name != "Id")
                {
                    row[definition.Name] = (bool?)element.Attribute(M + "null") == true ? null : Store.Parse(definition.EdmType, element.Value);
                }
            }
        }

        /// <summary>"A,B/C" gives A with nothing below it and B with C below it.</summary>
        private static Expansion Expansions(string text)
        {
            var result = new Expansion();
            foreach (var path in (text ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var level = result;
                foreach (var name in path.Trim().Split('/'))
                {
                    if (!level.TryGetValue(name, out var next))
                    {
                        level[name] = next = new Expansion();
                    }

                    level = next;
                }
            }

            return result;
        }

        private string Document(XElement element)
        {
            element.SetAttributeValue(XNamespace.Xml + "base", DataRoot);
            element.SetAttributeValue(XNamespace.Xmlns + "d", D.NamespaceName);
            element.SetAttributeValue(XNamespace.Xmlns + "m", M.NamespaceName);
            return new XDeclaration("1.0", "utf-8", "yes") + Environment.NewLine + element;
        }

        private XElement Feed(EntitySet set, List<Row> rows, Expansion expand, System.Collections.Specialized.NameValueCollection query)
        {
            var count = rows.Count;
            IEnumerable<Row> page = rows;
            if (query?["$skip"] != null)
            {
                page = page.Skip(int.Parse(query["$skip"]));
            }

            if (query?["$top"] != null)
            {
                page = page.Take(int.Parse(query["$top"]));
            }

            return new XElement(Atom + "feed",
                new XElement(Atom + "title", new XAttribute("type", "text"), set.Name),
                new XElement(Atom + "id", DataRoot + set.Name),
                new XElement(Atom + "updated", DateTime.UtcNow.ToString("o")),
                new XElement(Atom + "link", new XAttribute("rel", "self"), new XAttribute("title", set.Name), new XAttribute("href", set.Name)),
                query?["$inlinecount"] == "allpages" ? new XElement(M + "count", count) : null,
                page.Select(r => Entry(set, r, expand)));
        }

        private XElement Entry(EntitySet set, Row row, Expansion expand)
        {
            var key = set.Name + "(" + row["Id"] + ")";
            return new XElement(Atom + "entry",
                new XElement(Atom + "id", DataRoot + key),
                new XElement(Atom + "title", new XAttribute("type", "text")),
                new XElement(Atom + "updated", DateTime.UtcNow.ToString("o")),
                new XElement(Atom + "author", new XElement(Atom + "name")),
                new XElement(Atom + "link", new XAttribute("rel", "edit"), new XAttribute("title", set.Name), new XAttribute("href", key)),
                set.Navigations.Select(n => new XElement(Atom + "link",
                    new XAttribute("rel", Related + n.Name),
                    new XAttribute("type", "application/atom+xml;type=" + (n.Many ? "feed" : "entry")),
                    new XAttribute("title", n.Name),
                    new XAttribute("href", key + "/" + n.Name),
                    expand != null && expand.TryGetValue(n.Name, out var below) ? Inline(n, row, below) : null)),
                new XElement(Atom + "category", new XAttribute("term", "AtlasModel." + set.Name), new XAttribute("scheme", Scheme)),
                new XElement(Atom + "content", new XAttribute("type", "application/xml"),
                    new XElement(M + "properties", set.Properties.Select(p => Property(p, row[p.Name])))));
        }

        private XElement Inline(NavigationDefinition navigation, Row row, Expansion expand)
        {
            var target = Store.Sets[navigation.Target];
            var related = Store.Follow(row, navigation).ToList();
            return new XElement(M + "inline", navigation.Many
                ? Feed(target, related, expand, null)
                : related.Select(r => Entry(target, r, expand)).FirstOrDefault());
        }

        private static XElement Property(PropertyDefinition definition, object value)
        {
            return new XElement(D + definition.Name,
                definition.EdmType == "Edm.String" ? null : new XAttribute(M + "type", definition.EdmType),
                value == null ? new XAttribute(M + "null", "true") : null,
                Store.Format(value));
        }

        /// <summary>The entity types with their properties (and text lengths) and navigation properties.</summary>
        private XElement Metadata()
        {
            XNamespace edmx = "http://schemas.microsoft.com/ado/2007/06/edmx";
            XNamespace edm = "http://schemas.microsoft.com/ado/2008/09/edm";
            // Only entity types with their key and properties are written here, with no entity
            // container, entity sets, associations or navigation properties, all of which OData
            // metadata normally declares.
            return new XElement(edmx + "Edmx", new XAttribute("Version", "1.0"),
                new XElement(edmx + "DataServices", new XAttribute(M + "DataServiceVersion", "2.0"),
                    new XElement(edm + "Schema", new XAttribute("Namespace", "AtlasModel"),
                        Store.Sets.Values.Select(s => new XElement(edm + "EntityType", new XAttribute("Name", s.Name),
                            new XElement(edm + "Key", new XElement(edm + "PropertyRef", new XAttribute("Name", "Id"))),
                            s.Properties.Select(p => new XElement(edm + "Property", new XAttribute("Name", p.Name), new XAttribute("Type", p.EdmType),
                                p.MaxLength == null ? null : new XAttribute("MaxLength", p.MaxLength))))))));
        }

        private class Expansion : Dictionary<string, Expansion>
        {
        }
    }
}
