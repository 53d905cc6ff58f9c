/*
 * Maps a stored QuickBooks customer row and supplies a factory for new rows. The abstract base
 * exposes a column handle on QuickBookId for query clauses. Create fills the company code, the
 * QuickBooks id and both timestamps, then hands the entity to pm.AddEntity before returning it, so
 * callers set the remaining fields afterwards.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;
using RT2_5.Models.Interfaces;

namespace RT2_5.Models
{
    public abstract class QB_CustomerMasterDataRow : Entity
    {
        /// <summary>
        /// The column name must match the QuickBookId property below, and the type given is the
        /// derived class, not this base.
        /// </summary>
        public static readonly EntityColumn QuickBookIdEntityColumn =
            new EntityColumn(typeof(QB_CustomerMaster), "QuickBookId");
    }

    // A QuickBooks customer as last read, linked to the RT customer it stands for (RtCustomerCode).
    public class QB_CustomerMaster : QB_CustomerMasterDataRow
    {
        /// <summary>
        /// Assigned by the database on insert, so a new entity holds the default value until then.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long CustomerId { get; set; }

        public long CompanyCode { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        public int? QuickBookId { get; set; }
        public string Title { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string Suffix { get; set; }
        public string CompanyName { get; set; }
        public string DisplayName { get; set; }
        public string Mobile { get; set; }
        public string PrimaryPhone { get; set; }
        public string PrimaryEmailAddr { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }
        public string Other { get; set; }
        public decimal? Balance { get; set; }
        public bool? Active { get; set; }
        public long? RtCustomerCode { get; set; }

        public static QB_CustomerMaster Create(PersistenceManager pm, long companyCode, int quickBookId,
            ILoggingService logger, string loggingLevel)
        {
            // Both timestamps are local time taken from DateTime.Now.
            var entity = new QB_CustomerMaster
            {
                CompanyCode = companyCode,
                QuickBookId = quickBookId,
                CreateDate = DateTime.Now,
                ModifyDate = DateTime.Now
            };
            pm.AddEntity(entity);
            return entity;
        }
    }
}
