/*
 * Runs the adapter end to end against a live AtlasTestServer that each test builds in a using
 * block, so that the adapter and its HTTP server are disposed when the test ends. Writes go out
 * through the adapter's OData client context. Changes made on the server side (store edits,
 * AddRow, ReportChange, a raw HTTP PUT) come back as adapter events. The tests wait for those
 * events with AtlasTestServer.WaitFor, which checks every 50 ms and gives up after about five
 * seconds. Permissions objects read their rights from the same server, so rows added with AddRow
 * decide what they report.
 */
using System.Data.Services.Client;
using System.Linq;
using System.Threading;
using Xunit;
using ZALNERO.Atlas.Adapter;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Tests
{
    public class AdapterTests
    {
        [Fact]
        public void TheAdapterCreatesFindsAndUpdatesAPatient()
        {
            using (var atlas = new AtlasTestServer())
            {
                var entities = atlas.Adapter.Entities;
                // The apostrophe in the last name puts a single quote into the string literal of
                // the filter that the lookup below sends.
                var patient = new Patient { Pid = "2001", FirstName = "Karl", LastName = "O'Neill", BirthDate = "19800202000000" };
                entities.AddToPatient(patient);
                entities.SaveChanges();
                // SaveChanges writes the server's new Id back into the patient object. The seed
                // data already holds patient 1, and Store starts NextId above the highest seeded
                // Id, so the new row's Id is 2 or more.
                Assert.True(patient.Id > 1);

                // A second context on the same address, so the lookup and the later update come
                // from a different client than the one that created the row.
                var reader = new Entities(entities.BaseUri);
                var found = reader.Patient.Where(p => p.Pid == "2001" && p.LastName.Equals("O'Neill")).FirstOrDefault();
                Assert.Equal(patient.Id, found.Id);
                Assert.Equal("Karl", found.FirstName);

                found.City = "Graz";
                reader.UpdateObject(found);
                reader.SaveChanges();
                // MergeOption.OverwriteChanges lets the values read again replace those of the
                // patient object the first context already tracks; that is what makes patient.City
                // show the city written through the other context.
                entities.Refresh(() => entities.Patient.Where(p => p.Id == patient.Id).ToList(), MergeOption.OverwriteChanges);
                Assert.Equal("Graz", patient.City);
                // Expand("Examiner") brings the user's examiner in the same response, so
                // user.Examiner is filled without a second request; the user is the one the
                // service names as current.
                var user = AsyncExtension.Expand(entities, entities.User.Expand("Examiner").Where(u => u.Id == atlas.Adapter.Service.CurrentUserId), null).Single();
                Assert.Equal("DB", user.Examiner.Initials);
                Assert.Equal(50, atlas.Adapter.GetMaxLength("Patient", "Pid"));
            }
        }

        [Fact]
        public void TheAdapterRaisesTheChangesTheServerReports()
        {
            using (var atlas = new AtlasTestServer())
            {
                IHaveChanged change = null;
                var userId = -1;
                // The handlers only record what they receive; -1 and null mean "not raised yet",
                // which is what the later asserts and waits test against.
                atlas.Adapter.DataChanged += (s, c) => change = c;
                atlas.Adapter.UserChanged += (s, id) => userId = id;

                atlas.Adapter.Entities.AddToSession(new Session { PatientId = 1, Name = "Tympanometry" });
                atlas.Adapter.Entities.SaveChanges();
                atlas.Adapter.Service.CurrentPatientId = 1;

                // The data change arrives through the adapter's polling, not through SaveChanges,
                // so the test waits for it instead of asserting at once.
                AtlasTestServer.WaitFor(() => change != null);
                Assert.Equal((int)PermissionObject.Session, change.PermissionObjectId);
                Assert.Equal(Crud.Create, change.Crud);
                Assert.Equal(1, atlas.Adapter.Service.CurrentPatientId);
                // Setting the current patient must not raise UserChanged, so userId is still the
                // -1 it started with.
                Assert.Equal(-1, userId);

                bool? databaseConnected = null;
                atlas.Adapter.DatabaseConnectedChanged += (s, connected) => databaseConnected = connected;
                // Only the server's flag changes here; the adapter learns of it from the server
                // and raises DatabaseConnectedChanged with false.
                atlas.Server.Store.DatabaseConnected = false;
                AtlasTestServer.WaitFor(() => databaseConnected == false);
                atlas.Adapter.Service.BroadCast("PENDINGPATIENTCHANGE");
                // The PUT goes straight to the server's state resource, bypassing the adapter, so
                // UserChanged with 2 can only come from the server's report of the change.
                new System.Net.WebClient().UploadString(new System.Uri(atlas.Server.Uri, "service/state/CurrentUserId"), "PUT", "2");
                AtlasTestServer.WaitFor(() => userId == 2);
            }
        }

        [Fact]
        public void TheAdapterRaisesItsEventsOnTheContextItWasCreatedOn()
        {
            var previous = SynchronizationContext.Current;
            var context = new RecordingContext();
            // The context is installed before the server and adapter are built, so it is the one
            // current when the adapter is created.
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                using (var atlas = new AtlasTestServer())
                {
                    var raised = false;
                    var raisedIn = (SynchronizationContext)null;
                    atlas.Adapter.DatabaseConnectedChanged += (s, connected) =>
                    {
                        raisedIn = SynchronizationContext.Current;
                        raised = true;
                    };
                    atlas.Server.Store.DatabaseConnected = false;
                    AtlasTestServer.WaitFor(() => raised);
                    // Assert.Same holds only if the event handler ran inside a Post of this
                    // context, since RecordingContext makes itself current only for the callbacks
                    // posted to it.
                    Assert.Same(context, raisedIn);
                }
            }
            finally
            {
                // Restores the thread's earlier context so that later tests on the same thread do
                // not inherit RecordingContext.
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>Runs what is posted to it on a pool thread, with itself as the current context.</summary>
        private class RecordingContext : SynchronizationContext
        {
            /// <summary>
            /// Send is not overridden, so only work delivered through Post runs with this context
            /// current.
            /// </summary>
            public override void Post(SendOrPostCallback callback, object state)
            {
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    SetSynchronizationContext(this);
                    callback(state);
                    // Cleared after the callback so that the pool thread does not keep this
                    // context for later work.
                    SetSynchronizationContext(null);
                });
            }
        }

        [Fact]
        public void RightsAreOredWithinACodeAndAndedAcrossCodes()
        {
            using (var atlas = new AtlasTestServer())
            {
                var permissions = new Permissions(atlas.Adapter);
                // The seed data gives the user Create, Read and Update on patients, but no Read on
                // reports.
                Assert.Equal(Crud.Create | Crud.Read | Crud.Update, permissions.GetPermission(PermissionObject.Patient));
                Assert.True(permissions.HasCreate(PermissionObject.Session));
                Assert.False(permissions.HasRead(PermissionObject.Report));

                // A second group of the user adds Delete within the same code.
                atlas.AddRow("Group", ("Name", "Admins"));
                // The new group is Admins with Id 2, because AddRow takes the next Id after the
                // seeded group 1; linking user 1 to it gives that user a second group.
                atlas.AddRow("UserGroup", ("UserId", 1), ("GroupId", 2));
                atlas.AddRow("PermissionGroup", ("GroupId", 2), ("PermissionId", 1), ("Crud", 8));
                // A second code, about patients and sessions, that gives Read only.
                atlas.AddRow("Permission", ("Name", "Records"), ("Code", 4 | 128));
                // Trace for patients once the rights reload: the code of permission 1 gives
                // Create|Read|Update from group 1, ORed with the 8 (Delete) from group 2; the code
                // of permission 3 gives 2 (Read); ANDing the two codes leaves Read alone.
                atlas.AddRow("PermissionGroup", ("GroupId", 1), ("PermissionId", 3), ("Crud", 2));

                // The rights are cached until the server reports a change of permissions.
                Assert.Equal(Crud.Create | Crud.Read | Crud.Update, permissions.GetPermission(PermissionObject.Patient));
                // AddRow raises no change event, so the stale rights above stay until these two
                // reports reach the adapter through its polling.
                atlas.ReportChange((int)PermissionObject.Patient, 1);
                atlas.ReportChange((int)PermissionObject.Permission, 3);
                AtlasTestServer.WaitFor(() => permissions.GetPermission(PermissionObject.Patient) == Crud.Read);
                Assert.Equal(Crud.Read, permissions.GetPermission(PermissionObject.Session));
            }
        }

        [Fact]
        public void WithoutAUserOrAConnectionThereAreNoRights()
        {
            using (var atlas = new AtlasTestServer())
            {
                // A first load of the rights that fails gives none, until they load again.
                atlas.Set("Permission").Rows.Add(null);
                var failed = new Permissions(atlas.Adapter);
                // Removing the null row again shows that the failed object keeps no rights even
                // though the server could now answer.
                atlas.Set("Permission").Rows.Remove(null);
                Assert.Equal(Crud.None, failed.GetPermission(PermissionObject.Patient));

                var permissions = new Permissions(atlas.Adapter);
                // These store edits raise no event; the asserts below read the current user again
                // and expect none for the Ids 0 and 99.
                atlas.Server.Store.State["CurrentUserId"] = 0;
                Assert.Null(atlas.Adapter.CurrentUser);
                // A key that the server does not hold gives no user either.
                atlas.Server.Store.State["CurrentUserId"] = 99;
                Assert.Null(atlas.Adapter.CurrentUser);
                Assert.Null(atlas.Adapter.CurrentExaminer);
                Assert.Equal(Crud.None, permissions.GetPermission(PermissionObject.Patient));
            }

            // Port 9 on loopback, where normally nothing answers, so the adapter cannot reach the
            // service; the one-hour TimeSpan replaces the 50 ms that AtlasTestServer passes.
            using (var disconnected = new AtlasAdapter(new System.Uri("http://127.0.0.1:9/"), System.TimeSpan.FromHours(1)))
            {
                Assert.False(disconnected.ConnectedRemotely);
                Assert.Equal(ConnectionError.Service, disconnected.ConnectionError);
            }
        }
    }
}
