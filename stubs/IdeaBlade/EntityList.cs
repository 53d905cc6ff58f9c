// Stand-in for IdeaBlade DevForce persistence (not the vendor's code): hands on to PostgreSQL through Npgsql.
using System.Collections.Generic;

namespace IdeaBlade.Persistence
{
    public class EntityList<T> : List<T> where T : Entity
    {
        public EntityList()
        {
        }

        public EntityList(IEnumerable<T> items)
            : base(items)
        {
        }
    }
}
