using System;
using System.Collections.Generic;
using RT2_5.Models;

namespace EntityServices.Utilities
{
    // A parent/child link between two entity types: a parent row is saved before its children.
    public class EntityRelation
    {
        public EntityRelation(Type parentType, Type childType)
        {
            ParentType = parentType;
            ChildType = childType;
        }

        public Type ParentType { get; }

        public Type ChildType { get; }

        // The links the RT tables imply (a child's column holds the parent's key).
        public static List<EntityRelation> GetEntityRelations()
        {
            return new List<EntityRelation>
            {
                new EntityRelation(typeof(CompanyInfo), typeof(Customer)),
                new EntityRelation(typeof(InvGroup), typeof(Workstation)),
                new EntityRelation(typeof(Customer), typeof(ArAudit)),
                new EntityRelation(typeof(InvGroup), typeof(ArAudit)),
                new EntityRelation(typeof(Workstation), typeof(ArAudit)),
                new EntityRelation(typeof(Employee), typeof(ArAudit)),
                new EntityRelation(typeof(Customer), typeof(QB_CustomerMaster))
            };
        }
    }
}
