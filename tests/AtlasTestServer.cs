using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using AtlasServer;
using ZALNERO.Atlas.Adapter;

namespace ZALNERO.Atlas.Tests
{
    /// <summary>
    /// The Atlas server stand-in on a free loopback port, seeded from stubs/atlas-data.xml, and
    /// an adapter connected to it.
    /// </summary>
    public sealed class AtlasTestServer : IDisposable
    {
        public AtlasTestServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new Server(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "atlas-data.xml"));
            Adapter = new AtlasAdapter(Server.Uri, TimeSpan.FromMilliseconds(50));
        }

        public Server Server { get; }

        public AtlasAdapter Adapter { get; }

        public EntitySet Set(string name) => Server.Store.Sets[name];

        /// <summary>Adds a row to a set as the server's own data, without a change event.</summary>
        public void AddRow(string set, params (string Name, object Value)[] values)
        {
            lock (Server.Store)
            {
                var entitySet = Set(set);
                var row = entitySet.Properties.ToDictionary(p => p.Name, p => (object)null);
                foreach (var value in values)
                {
                    row[value.Name] = value.Value;
                }

                row["Id"] = entitySet.NextId++;
                entitySet.Rows.Add(row);
            }
        }

        /// <summary>Reports a change on the server, as the data service does after a write.</summary>
        public void ReportChange(int permissionObject, int id)
        {
            lock (Server.Store)
            {
                Server.Store.AddEvent(new XElement("event", new XAttribute("kind", "Data"), new XAttribute("user", 1),
                    new XAttribute("object", permissionObject), new XAttribute("id", id), new XAttribute("crud", 4)));
            }
        }

        public static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(50);
            }

            if (!condition())
            {
                throw new TimeoutException("The condition did not come true in 5 seconds.");
            }
        }

        public void Dispose()
        {
            Adapter.Dispose();
            Server.Dispose();
        }
    }
}
