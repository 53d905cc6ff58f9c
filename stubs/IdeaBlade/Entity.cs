// Stand-in for IdeaBlade DevForce persistence (not the vendor's code): hands on to PostgreSQL through Npgsql.
using System.Data;

namespace IdeaBlade.Persistence
{
    public abstract class Entity
    {
        internal PersistenceManager Pm;
        internal object[] Snapshot;
        internal bool IsAdded;
        internal bool IsDeleted;
        internal bool IsNull;

        public bool IsNullEntity => IsNull;

        public PersistenceManager PersistenceManager => Pm;

        public PrimaryKey PrimaryKey => new PrimaryKey(GetType(), EntityMap.Of(GetType()).KeyValue(this));

        public DataRowState RowState
        {
            get
            {
                if (Pm == null)
                {
                    return DataRowState.Detached;
                }
                if (IsDeleted)
                {
                    return DataRowState.Deleted;
                }
                if (IsAdded)
                {
                    return DataRowState.Added;
                }
                return EntityMap.Of(GetType()).Differs(this) ? DataRowState.Modified : DataRowState.Unchanged;
            }
        }

        public void Delete()
        {
            if (Pm == null || IsNull)
            {
                return;
            }
            if (IsAdded)
            {
                Pm.Forget(this);
            }
            else
            {
                IsDeleted = true;
            }
        }
    }

    public class DynamicEntity : Entity
    {
        public object[] ItemArray { get; internal set; }
    }
}
