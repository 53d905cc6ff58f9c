/*
 * Orders entity types so that each relation's parent comes before its child. The candidate types
 * are gathered and name-sorted, and the incoming links of each are counted. Types with no pending
 * parents are then released one at a time, and a cycle leaves some types unreleased and throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IdeaBlade.Persistence;
using RT2_5.Models;

namespace EntityServices.Utilities
{
    public static class EntityRelationsTopoSort
    {
        // Every entity type of RT2_5.Models, parents before their children (Kahn's algorithm;
        // types without a constraint between them keep name order).
        public static IEnumerable<Type> Sort(IEnumerable<EntityRelation> relations)
        {
            // A null relation list still returns every model entity type, in name order.
            var links = relations?.ToList() ?? new List<EntityRelation>();
            var types = typeof(Customer).Assembly.GetTypes()
                .Where(t => t.Namespace == "RT2_5.Models" && t.IsClass && !t.IsAbstract &&
                            typeof(Entity).IsAssignableFrom(t))
                .Concat(links.Select(l => l.ParentType))
                .Concat(links.Select(l => l.ChildType))
                .Distinct()
                .OrderBy(t => t.Name, StringComparer.Ordinal)
                .ToList();

            var parentCount = types.ToDictionary(t => t, t => 0);
            foreach (var link in links)
            {
                // Duplicate links count twice and are also released twice below, so the counts
                // stay balanced.
                parentCount[link.ChildType]++;
            }

            var ready = new Queue<Type>(types.Where(t => parentCount[t] == 0));
            var sorted = new List<Type>();
            while (ready.Count > 0)
            {
                var type = ready.Dequeue();
                sorted.Add(type);
                foreach (var link in links.Where(l => l.ParentType == type))
                {
                    if (--parentCount[link.ChildType] == 0)
                    {
                        ready.Enqueue(link.ChildType);
                    }
                }
            }

            // Types on or behind a cycle never reach zero parents; for example, A→B→A leaves both
            // out of sorted.
            if (sorted.Count < types.Count)
            {
                throw new InvalidOperationException("The entity relations form a cycle.");
            }

            return sorted;
        }
    }
}
