/*
 * Maps RT workstations to their inventory group. An abstract base holds a column descriptor for
 * Workstation.InvGroupId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    public abstract class WorkstationDataRow : Entity
    {
        /// <summary>
        /// Created once per process; it names the column that selects the workstations of one
        /// inventory group.
        /// </summary>
        public static readonly EntityColumn InvGroupIdEntityColumn =
            new EntityColumn(typeof(Workstation), "InvGroupId");
    }

    // An RT workstation of an inventory group.
    public class Workstation : WorkstationDataRow
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long WorkstationId { get; set; }

        public string WorkstationName { get; set; }
        /// <summary>
        /// Refers to InvGroup.InvGroupId.
        /// </summary>
        public long InvGroupId { get; set; }
    }
}
