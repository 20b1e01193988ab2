/*
 * Gives typed access to the Atlas data service: each query property opens a query on the entity
 * set of the same name, and each AddTo method queues a new object for that set until the context
 * saves its changes.
 */
using System;
using System.Data.Services.Client;

namespace ZALNERO.Atlas.Adapter.DataService
{
    /// <summary>
    /// The client of the Atlas data service: one query a set and one AddToX a set. The server names
    /// the entity types "AtlasModel.X"; they map to the classes of this namespace.
    /// </summary>
    public partial class Entities : DataServiceContext
    {
        private const string ServerNamespace = "AtlasModel.";

        public Entities(Uri serviceRoot)
            : base(serviceRoot)
        {
            // Client type to server name, e.g. Patient becomes "AtlasModel.Patient".
            ResolveName = type => ServerNamespace + type.Name;
            // Keeps only the text after the last dot, so "AtlasModel.Patient" finds this
            // namespace's Patient; a name without a dot is used whole.
            ResolveType = name => typeof(Entities).Assembly.GetType(typeof(Entities).Namespace + "." + name.Substring(name.LastIndexOf('.') + 1));
            // Server properties with no matching member here are skipped instead of failing the
            // read.
            IgnoreMissingProperties = true;
            // A set the server reports as not found reads as empty instead of throwing.
            IgnoreResourceNotFoundException = true;
        }

        public DataServiceQuery<Patient> Patient => CreateQuery<Patient>(nameof(Patient));

        public DataServiceQuery<Session> Session => CreateQuery<Session>(nameof(Session));

        public DataServiceQuery<User> User => CreateQuery<User>(nameof(User));

        public DataServiceQuery<Examiner> Examiner => CreateQuery<Examiner>(nameof(Examiner));

        public DataServiceQuery<Clinic> Clinic => CreateQuery<Clinic>(nameof(Clinic));

        public DataServiceQuery<Group> Group => CreateQuery<Group>(nameof(Group));

        public DataServiceQuery<Permission> Permission => CreateQuery<Permission>(nameof(Permission));

        public DataServiceQuery<PermissionGroup> PermissionGroup => CreateQuery<PermissionGroup>(nameof(PermissionGroup));

        public DataServiceQuery<Log> Log => CreateQuery<Log>(nameof(Log));

        public void AddToPatient(Patient patient) => AddObject(nameof(Patient), patient);

        public void AddToSession(Session session) => AddObject(nameof(Session), session);

        public void AddToLog(Log log) => AddObject(nameof(Log), log);
    }
}
