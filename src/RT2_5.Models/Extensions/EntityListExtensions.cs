using IdeaBlade.Persistence;

namespace RT2_5.Models.Extensions
{
    public static class EntityListExtensions
    {
        // Adds the entity unless the list already holds it.
        public static void AddSafe(this EntityList<Entity> list, Entity entity)
        {
            if (!list.Contains(entity))
            {
                list.Add(entity);
            }
        }
    }
}
