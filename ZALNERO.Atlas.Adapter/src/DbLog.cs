/*
 * Writes one audit entry per call to the server's log through the adapter's Entities. Each entry
 * is stamped with the service's current user id and the local time, and is saved at once.
 */
using System;
using System.Globalization;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Adapter
{
    /// <summary>
    /// Stores audit entries on the server, as the current user.
    /// </summary>
    public class DbLog : IDbLog
    {
        private readonly IAtlasAdapter adapter;

        public DbLog(IAtlasAdapter adapter)
        {
            this.adapter = adapter;
        }

        public void Info(Crud crud, PermissionObject permissionObject, int objectId, string format, params object[] args)
        {
            // The message is formatted in the invariant culture. CreateDate is a 14-digit local
            // timestamp, ordered from year down to seconds.
            adapter.Entities.AddToLog(new Log
            {
                UserId = adapter.Service.CurrentUserId,
                Crud = (int)crud,
                PermissionObjectId = (int)permissionObject,
                ObjectId = objectId,
                Message = string.Format(CultureInfo.InvariantCulture, format, args),
                CreateDate = DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)
            });
            // Each Info call saves on its own, and an exception from SaveChanges reaches the
            // caller.
            adapter.Entities.SaveChanges();
        }
    }
}
