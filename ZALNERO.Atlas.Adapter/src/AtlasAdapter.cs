using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Adapter
{
    /// <summary>
    /// Connects to the Atlas server at the given address: the data service under "data/" and the
    /// coordination service under "service/". The server's change events are read in the
    /// background and raised as UserChanged, ClinicChanged, DataChanged and
    /// DatabaseConnectedChanged, posted to the synchronization context current at its creation
    /// (the UI thread), or on the reading thread when there was none.
    /// </summary>
    public class AtlasAdapter : IAtlasAdapter, IDisposable
    {
        private readonly AtlasService service;
        private readonly Timer eventReader;
        private readonly object readLock = new object();
        private readonly SynchronizationContext eventContext = SynchronizationContext.Current;
        private int lastEvent;
        private bool databaseConnected;
        private Dictionary<string, int> maxLengths;

        public AtlasAdapter(Uri serverUri)
            : this(serverUri, TimeSpan.FromSeconds(1))
        {
        }

        public AtlasAdapter(Uri serverUri, TimeSpan eventInterval)
        {
            Entities = new Entities(new Uri(serverUri, "data/"));
            service = new AtlasService(new Uri(serverUri, "service/"));
            try
            {
                var events = service.GetEvents(int.MaxValue);
                lastEvent = (int)events.Attribute("last");
                databaseConnected = (bool)events.Attribute("databaseConnected");
                ConnectedRemotely = true;
            }
            catch (WebException)
            {
                ConnectionError = ConnectionError.Service;
            }

            eventReader = new Timer(state => ReadEvents(), null, eventInterval, eventInterval);
        }

        public event EventHandler<int> UserChanged;

        public event EventHandler<int> ClinicChanged;

        public event EventHandler<IHaveChanged> DataChanged;

        public event EventHandler<bool> DatabaseConnectedChanged;

        public Entities Entities { get; }

        public IAtlasService Service => service;

        public bool ConnectedRemotely { get; private set; }

        public ConnectionError ConnectionError { get; private set; }

        public User CurrentUser
        {
            get
            {
                var userId = service.CurrentUserId;
                return userId == 0 ? null : Entities.User.Where(u => u.Id == userId).FirstOrDefault();
            }
        }

        public Patient CurrentPatient
        {
            get
            {
                var patientId = service.CurrentPatientId;
                return patientId == 0 ? null : Entities.Patient.Where(p => p.Id == patientId).FirstOrDefault();
            }
        }

        public Examiner CurrentExaminer
        {
            get
            {
                var examinerId = CurrentUser?.ExaminerId;
                return examinerId == null ? null : Entities.Examiner.Where(e => e.Id == examinerId.Value).FirstOrDefault();
            }
        }

        public void StartApplication(Guid applicationGuid, string arguments)
        {
            var application = service.Applications.FirstOrDefault(a => a.Guid == applicationGuid);
            if (application == null)
            {
                return;
            }

            Process.Start(new ProcessStartInfo(application.ExecutablePath, arguments) { UseShellExecute = false });
        }

        /// <summary>
        /// Read from the MaxLength facets of the data service's metadata, once.
        /// </summary>
        public int? GetMaxLength(string entityType, string propertyName)
        {
            if (maxLengths == null)
            {
                var metadata = XDocument.Load(Entities.GetMetadataUri().AbsoluteUri);
                maxLengths = metadata.Descendants().Where(e => e.Name.LocalName == "Property" && int.TryParse((string)e.Attribute("MaxLength"), out _))
                    .ToDictionary(e => (string)e.Parent.Attribute("Name") + "." + (string)e.Attribute("Name"), e => (int)e.Attribute("MaxLength"));
            }

            return maxLengths.TryGetValue(entityType + "." + propertyName, out var maxLength) ? maxLength : (int?)null;
        }

        public void Dispose()
        {
            eventReader.Dispose();
        }

        /// <summary>
        /// Raises the events the server reported since the last read. A server that does not
        /// answer counts as a lost database connection until it answers again.
        /// </summary>
        private void ReadEvents()
        {
            if (!Monitor.TryEnter(readLock))
            {
                return;
            }

            try
            {
                XElement events;
                try
                {
                    events = service.GetEvents(lastEvent);
                }
                catch (WebException)
                {
                    SetDatabaseConnected(false);
                    return;
                }

                foreach (var change in events.Elements("event"))
                {
                    lastEvent = (int)change.Attribute("n");
                    var id = (int?)change.Attribute("id") ?? 0;
                    switch ((string)change.Attribute("kind"))
                    {
                        case "User":
                            Raise(() => UserChanged?.Invoke(this, id));
                            break;
                        case "Clinic":
                            Raise(() => ClinicChanged?.Invoke(this, id));
                            break;
                        case "Data":
                            var changed = new Change(change);
                            Raise(() => DataChanged?.Invoke(this, changed));
                            break;
                    }
                }

                SetDatabaseConnected((bool)events.Attribute("databaseConnected"));
            }
            finally
            {
                Monitor.Exit(readLock);
            }
        }

        private void SetDatabaseConnected(bool connected)
        {
            if (databaseConnected == connected)
            {
                return;
            }

            databaseConnected = connected;
            Raise(() => DatabaseConnectedChanged?.Invoke(this, connected));
        }

        private void Raise(Action raise)
        {
            if (eventContext == null)
            {
                raise();
            }
            else
            {
                eventContext.Post(state => raise(), null);
            }
        }

        private class Change : IHaveChanged
        {
            public Change(XElement element)
            {
                UserId = (int)element.Attribute("user");
                PermissionObjectId = (int)element.Attribute("object");
                ObjectId = (int)element.Attribute("id");
                Crud = (Crud)(int)element.Attribute("crud");
            }

            public int UserId { get; }

            public int PermissionObjectId { get; }

            public int ObjectId { get; }

            public Crud Crud { get; }
        }
    }
}
