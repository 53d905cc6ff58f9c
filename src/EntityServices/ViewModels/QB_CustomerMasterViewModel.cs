/*
 * Flat, settable copy of a QuickBooks customer master entity for display or editing. The entity
 * constructor fills it through UpdateFields, which can be called again later to refresh the same
 * instance from a newer entity.
 */
using System;
using RT2_5.Models;

namespace EntityServices.ViewModels
{
    public class QB_CustomerMasterViewModel : BaseViewModel
    {
        public QB_CustomerMasterViewModel()
        {
        }

        /// <summary>
        /// entity must not be null: UpdateFields reads its members directly, so a null entity
        /// throws NullReferenceException.
        /// </summary>
        public QB_CustomerMasterViewModel(QB_CustomerMaster entity)
        {
            UpdateFields(entity);
        }

        /// <summary>
        /// Filled from the entity's CustomerId, so Id is the customer key rather than a separate
        /// view-model key.
        /// </summary>
        public long Id { get; set; }
        public long CompanyCode { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        /// <summary>
        /// Null when the entity has no QuickBooks id yet, since the value is copied as it stands.
        /// </summary>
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
        /// <summary>
        /// Copied as is from the entity, so a null balance stays null rather than becoming 0.
        /// </summary>
        public decimal? Balance { get; set; }
        public bool? Active { get; set; }
        public string CustomerDId { get; set; }
        public long? RtCustomerCode { get; set; }
        public string QbTerms { get; set; }

        /// <summary>
        /// Overwrites each mapped property with the entity's current value, so a second call on the
        /// same instance refreshes it in place rather than merging the two entities.
        /// </summary>
        public void UpdateFields(QB_CustomerMaster entity)
        {
            Id = entity.CustomerId;
            CompanyCode = entity.CompanyCode;
            CreateDate = entity.CreateDate;
            ModifyDate = entity.ModifyDate;
            QuickBookId = entity.QuickBookId;
            Title = entity.Title;
            GivenName = entity.GivenName;
            FamilyName = entity.FamilyName;
            Suffix = entity.Suffix;
            CompanyName = entity.CompanyName;
            DisplayName = entity.DisplayName;
            Mobile = entity.Mobile;
            PrimaryPhone = entity.PrimaryPhone;
            PrimaryEmailAddr = entity.PrimaryEmailAddr;
            Line1 = entity.Line1;
            Line2 = entity.Line2;
            City = entity.City;
            Country = entity.Country;
            PostalCode = entity.PostalCode;
            Other = entity.Other;
            Balance = entity.Balance;
            Active = entity.Active;
            RtCustomerCode = entity.RtCustomerCode;
        }
    }
}
