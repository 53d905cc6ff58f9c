/*
 * Holds one QuickBooks customer record, inherited from QB_CustomerMasterViewModel, together with
 * the matching RT customer's first and last name, company, phone and email for a mapping screen.
 * Either constructor fills the QuickBooks side, and SetRtFields is then called with an RT customer
 * to fill the other side. Each setter declared here stores its value and then calls the inherited
 * NotifyPropertyChanged with the property's name. RtCustomerFullName and ObjectId are computed
 * again on every read.
 */
using System;
using System.ComponentModel;
using EntityServices.ViewModels;
using RT2_5.Models;

namespace RT_QBOnlineLink.ViewModels
{
    public class QBCustomerMappingViewModel : QB_CustomerMasterViewModel
    {
        /// <summary>
        /// The base constructor takes the entity, and only CustomerId is copied here. The RT fields
        /// keep their empty-string initializers, so the mapping side reads as blank until
        /// SetRtFields runs.
        /// </summary>
        public QBCustomerMappingViewModel(QB_CustomerMaster item):base(item)
        {

            CustomerId = item.CustomerId;

        }

        /// <summary>
        /// Copies field by field from another view model, turning null strings into empty ones.
        /// Dates, Balance, Active, CustomerDId, RtCustomerCode and QbTerms pass through unchanged.
        /// CustomerId is taken from item.Id here, whereas the entity constructor takes it from
        /// item.CustomerId.
        /// </summary>
        public QBCustomerMappingViewModel(QB_CustomerMasterViewModel item) 
        {

            // These repeat the field initializers, but going through the setters also raises a
            // change notification for each one.
            RtCustomerFirstName = string.Empty;
            RtCustomerLastName = string.Empty;
            RtCustomerCompany = string.Empty;
            RtCustomerPhone = string.Empty;
            RtCustomerEmail = string.Empty;
            MarkForDelete = false;

            this.Id = item.Id;

            CompanyCode = item.CompanyCode;
            
            CreateDate = item.CreateDate;
            ModifyDate = item.ModifyDate;
            QuickBookId = item.QuickBookId;
            Title = item.Title??string.Empty;
            GivenName = item.GivenName??string.Empty;
            FamilyName = item.FamilyName ?? string.Empty;
            Suffix = item.Suffix ?? string.Empty;
            CompanyName = item.CompanyName ?? string.Empty;
            DisplayName = item.DisplayName ?? string.Empty;
            Mobile = item.Mobile ?? string.Empty;

            PrimaryPhone = item.PrimaryPhone ?? string.Empty;
            PrimaryEmailAddr = item.PrimaryEmailAddr ?? string.Empty;
            Line1 = item.Line1 ?? string.Empty;
            Line2 = item.Line2 ?? string.Empty;
            City = item.City ?? string.Empty;
            Country = item.Country ?? string.Empty;
            PostalCode = item.PostalCode ?? string.Empty;
            Balance = item.Balance;
            Active = item.Active;
            Other = item.Other ?? string.Empty;
            CustomerDId = item.CustomerDId;
            RtCustomerCode = item.RtCustomerCode;
            QbTerms = item.QbTerms;
            CustomerId = item.Id;

        }

        private long _customerId;
        private string _rtCustomerFirstName = string.Empty;
        private string _rtCustomerLastName = string.Empty;
        private string _rtCustomerCompany = string.Empty;
        private string _rtCustomerPhone = string.Empty;
        private string _rtCustomerEmail = string.Empty;
        private Boolean _markForDelete = false;



        public long CustomerId
        {
            get => _customerId;
            set
            {
                _customerId = value;
                NotifyPropertyChanged("CustomerId");
            }
        }

        public string RtCustomerFirstName
        {
            get => _rtCustomerFirstName;
            set
            {
                _rtCustomerFirstName = value;
                NotifyPropertyChanged("RtCustomerFirstName");
            }
        }

        public string RtCustomerLastName
        {
            get => _rtCustomerLastName;
            set
            {
                _rtCustomerLastName = value;
                NotifyPropertyChanged("RtCustomerLastName");
            }
        }

        public string RtCustomerCompany
        {
            get => _rtCustomerCompany;
            set
            {
                _rtCustomerCompany = value;
                NotifyPropertyChanged("RtCustomerCompany");
            }
        }

        public string RtCustomerPhone
        {
            get => _rtCustomerPhone;
            set
            {
                _rtCustomerPhone = value;
                NotifyPropertyChanged("RtCustomerPhone");
            }
        }

        public string RtCustomerEmail
        {
            get => _rtCustomerEmail;
            set
            {
                _rtCustomerEmail = value;
                NotifyPropertyChanged("RtCustomerEmail");
            }
        }

        public Boolean MarkForDelete
        {
            get => _markForDelete;
            set
            {
                _markForDelete = value;
                NotifyPropertyChanged("MarkForDelete");
            }
        }

        /// <summary>
        /// Joins the two names with one space, and a null name counts as empty, so two empty names
        /// give a single space. No setter raises a notification for this name, so changing either
        /// part does not announce it.
        /// </summary>
        public string RtCustomerFullName
        {
            get => this.RtCustomerFirstName + " " + this.RtCustomerLastName;
        }

        /// <summary>
        /// Prefers CustomerDId unless it is null, empty or whitespace. In that case it falls back
        /// to QuickBookId as text, or to an empty string when that is null. For example,
        /// CustomerDId " " with QuickBookId 42 gives "42".
        /// </summary>
        public string ObjectId
        {
            get => string.IsNullOrWhiteSpace(CustomerDId)? QuickBookId?.ToString()?? string.Empty: CustomerDId;
        }

        /// <summary>
        /// Copies the five values as given, so nulls from item stay null here instead of becoming
        /// empty strings. A null item throws NullReferenceException.
        /// </summary>
        public void SetRtFields(CustomerBaseViewModel item)
        {
            this.RtCustomerFirstName = item.FirstName;
            this.RtCustomerLastName = item.LastName;
            this.RtCustomerCompany = item.CustomerCompany;
            this.RtCustomerPhone = item.Phone;
            this.RtCustomerEmail = item.Email;

        }

    }
}
