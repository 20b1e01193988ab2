/*
 * Answers which create, read, update and delete rights the current user has for a permission
 * object, from three cached lists: the user's groups, all permissions and the links between them,
 * which carry the rights. The lists are loaded from the adapter's entity context when the object
 * is built, again whenever the user changes, and again on data changes that touch permissions.
 * Each rights query re-reads the user's groups first, joins groups to links to permissions, and
 * combines the rights of the matching links.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Adapter
{
    public class Permissions : IPermissions
    {
        private IAtlasAdapter adapter;
        private readonly IAdapterModel adapterModel;
        /// <summary>
        /// Resolves the adapter lazily, so an instance built from an adapter model takes the
        /// model's adapter on first use and keeps it.
        /// </summary>
        private IAtlasAdapter Adapter
        {
            get
            {
                return adapter ?? (adapter = adapterModel.Adapter);
            }
        }

        /// <summary>
        /// Left null until the first load; the two lists below start empty, so no rights are
        /// granted before a successful load.
        /// </summary>
        private IEnumerable<DataService.Group> groups;
        private IEnumerable<DataService.Permission> permissions = new List<DataService.Permission>();
        private IEnumerable<DataService.PermissionGroup> permissionsGroups = new List<DataService.PermissionGroup>();

        /// <summary>
        /// The first load runs before the handlers are attached, so the user must already be
        /// available through this adapter.
        /// </summary>
        public Permissions(IAtlasAdapter adapter)
        {
            this.adapter = adapter;
            LoadEntites();
            Adapter.DataChanged += AdapterOnDataChanged;
            Adapter.UserChanged += delegate { LoadEntites(); };
        }

        public Permissions(IAdapterModel adapterModel)
        {
            this.adapterModel = adapterModel;
            LoadEntites();
            Adapter.DataChanged += AdapterOnDataChanged;
            Adapter.UserChanged += delegate { LoadEntites(); };
        }

        private void AdapterOnDataChanged(object sender, IHaveChanged data)
        {
            // Reloads only for changes of permissions, security or examiners; other data changes
            // keep the cached rights.
            if ((data != null) && (data.PermissionObjectId & (int)(PermissionObject.Permission | PermissionObject.Security | PermissionObject.Examiner)) != 0)
                LoadEntites();
        }

        private void LoadEntites()
        {
            Adapter.Entities.TryLoadProperty(Adapter.CurrentUser, "Groups");
            groups = Adapter.CurrentUser != null ? Adapter.CurrentUser.Groups.ToList() : new List<DataService.Group>();
            if (Adapter.Entities != null)
            {
                try
                {
                    var mergeOption = Adapter.Entities.MergeOption;
                    // Overwriting makes the queries replace already tracked entities with server
                    // values; the finally block restores the caller's option even when a query
                    // fails.
                    Adapter.Entities.MergeOption = MergeOption.OverwriteChanges;
                    try
                    {
                        permissions = Adapter.Entities.Permission.ToList();
                        permissionsGroups = Adapter.Entities.PermissionGroup.ToList();
                    }
                    finally
                    {
                        Adapter.Entities.MergeOption = mergeOption;
                    }
                }
                catch (Exception ex)
                {
                    // Query and transport failures keep the previously loaded lists, which stay
                    // empty (no rights) if no load has ever succeeded; any other exception
                    // propagates.
                    if (ex is DataServiceQueryException || ex is DataServiceTransportException)
                    {
                        return;
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns Crud.None when not connected remotely, when there is no current user, or when no
        /// permission code shares a bit with obj.
        /// </summary>
        public Crud GetPermission(PermissionObject obj)
        {
            var mergeOption = Adapter.Entities.MergeOption;
            Adapter.Entities.MergeOption = MergeOption.OverwriteChanges;
            try
            {
                Adapter.Entities.TryLoadProperty(Adapter.CurrentUser, "Groups");
                groups = Adapter.CurrentUser != null
                             ? Adapter.CurrentUser.Groups.ToList()
                             : new List<DataService.Group>();
            }
            finally
            {
                Adapter.Entities.MergeOption = mergeOption;
            }
            if (!Adapter.ConnectedRemotely || Adapter.CurrentUser == null)
            {
                return Crud.None;
            }
            // A permission matches when its code shares any bit with obj; the matching links are
            // grouped by code.
            var list = groups
                .Join(permissionsGroups, g => g.Id, pg => pg.GroupId,
                      (g, pg) => new { g, pg })
                .Join(permissions, a => a.pg.PermissionId, p => p.Id,
                      (a, p) => new { a, p })
                .Where(a => (a.p.Code & (int)obj) != 0)
                .GroupBy(a => a.p.Code, a => a.a.pg)
                .Select(w => new { Permissions = w.Select(pg => new { pg.Crud }), w.Key })
                .ToList();
            if (list.Count == 0)
            {
                return Crud.None;
            }
            // Within a code the group rights are OR-ed, and across codes they are AND-ed, starting
            // from all four rights. Example: code A linked with Read and with Update gives
            // Read|Update, code B with Read gives Read, and the result is Read.
            return (Crud)list.Select(g => g.Permissions).Aggregate((int)(Crud.Create | Crud.Read | Crud.Update | Crud.Delete), (rights, codeRights) => rights & codeRights.Aggregate(0, (anyRight, groupRight) => anyRight | groupRight.Crud));
        }

        public bool HasCreate(PermissionObject obj)
        {
            return (GetPermission(obj) & Crud.Create) != 0;
        }

        public bool HasRead(PermissionObject obj)
        {
            return (GetPermission(obj) & Crud.Read) != 0;
        }

        public bool HasUpdate(PermissionObject obj)
        {
            return (GetPermission(obj) & Crud.Update) != 0;
        }

        public bool HasDelete(PermissionObject obj)
        {
            return (GetPermission(obj) & Crud.Delete) != 0;
        }

        /// <summary>
        /// Lists each value of input's enum type whose bits are all set in input, including any
        /// zero-valued member, since HasFlag is true for zero.
        /// </summary>
        public static IEnumerable<Enum> GetFlags(Enum input)
        {
            return Enum.GetValues(input.GetType()).Cast<Enum>().Where(input.HasFlag);
        }

        /// <summary>
        /// Reloads all lists before checking, so it also refreshes the cached rights.
        /// </summary>
        public bool HasCurrentUserPermissionGroup()
        {
            if (!Adapter.ConnectedRemotely || Adapter.CurrentUser == null)
            {
                return false;
            }
            LoadEntites();

            return  Adapter.CurrentUser.Groups.Count > 0;
        }
    }
}
