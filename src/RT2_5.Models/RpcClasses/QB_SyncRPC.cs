using IdeaBlade.Persistence;

namespace RT2_5.Models.RpcClasses
{
    public static class QB_SyncRPC
    {
        // Writes the error to QB_ErrorLog at once, saving that row only.
        public static SaveResult AddErrorLog_RPC(PersistenceManager pm, QBErrorInfo errorInfo)
        {
            var row = QB_ErrorLog.Create(pm, errorInfo.CompanyCode, null, null);
            row.PkId = errorInfo.PkId;
            row.Operation = errorInfo.Operation;
            row.SetError(errorInfo.Error);
            row.Date = errorInfo.Date;
            row.StoreName = errorInfo.StoreName;
            row.CustomerName = errorInfo.CustomerName;
            row.VendorName = errorInfo.VendorName;
            row.DocNumber = errorInfo.DocNumber;

            try
            {
                return pm.SaveChanges(new EntityList<Entity> { row });
            }
            catch (PersistenceManagerSaveException ex)
            {
                // A row that could not be stored must not stay pending in the cache.
                pm.RemoveEntities(new Entity[] { row });
                return ex.SaveResult;
            }
        }
    }
}
