/*
 * Maps RT inventory groups with a database-generated id and a display name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    // An RT inventory group (a store).
    public class InvGroup : Entity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long InvGroupId { get; set; }

        /// <summary>
        /// The name shown for the store.
        /// </summary>
        public string DisplayName { get; set; }
    }
}
