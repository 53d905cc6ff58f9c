/*
 * Holds one RT customer's code, id, names, company, phone, email and zip for matching against
 * QuickBooks customers. It is filled from a viewCustomerPrimaryDetail row or a Customer entity.
 * Each setter stores the value and calls NotifyPropertyChanged from BaseViewModel with the
 * property's name. CustomerQbDisplayName builds, on each read, a label that pairs the full name
 * with the customer id.
 */
using System;
using EntityServices.ViewModels;
using RT2_5.Models;

namespace RT_QBOnlineLink.ViewModels
{
    public class RtCustomerMappingViewModel : BaseViewModel

    {
        /// <summary>
        /// These fields start null, and CustomerCode starts at 0, until a constructor or setter
        /// assigns them.
        /// </summary>
        private long _customerCode;
        private string _customerId;
        private string _firstname;
        private string _lastName;
        private string _suffix;
        private string _fullName;
        private string _customerCompany;
        private string _phone;
        private string _email;
        private string _primaryZip;

        public RtCustomerMappingViewModel() { }

           public RtCustomerMappingViewModel(viewCustomerLite customer)
        {

        }

        public RtCustomerMappingViewModel(viewCustomerByStore customer)
        {

        }


        /// <summary>
        /// Builds FullName by joining first name, last name and suffix with single spaces and
        /// trimming only the ends. For example, "Ann", "Lee", null gives "Ann Lee", while "Ann",
        /// null, "Jr" keeps the inner gap as "Ann  Jr". CompanyName maps to CustomerCompany and Zip
        /// maps to PrimaryZip.
        /// </summary>
        public RtCustomerMappingViewModel(viewCustomerPrimaryDetail customer)
        {
            CustomerCode = customer.CustomerCode;
            CustomerId = customer.CustomerId;
            FirstName = customer.FirstName;
            LastName = customer.LastName;
            Suffix = customer.Suffix;
            FullName = (customer.FirstName + " " + customer.LastName+ " "+customer.Suffix).Trim();
            CustomerCompany = customer.CompanyName;
            Phone = customer.Phone;
            Email = customer.Email;
            PrimaryZip = customer.Zip;
        }

        /// <summary>
        /// Takes FullName from the entity as stored rather than rebuilding it. Suffix and
        /// PrimaryZip are not set and stay null.
        /// </summary>
        public RtCustomerMappingViewModel(Customer customer,bool loadChildren = false)
        {
            CustomerCode = customer.CustomerCode;
            CustomerId = customer.CustomerId;
            FirstName = customer.FirstName;
            LastName = customer.LastName;
            FullName = customer.FullName;
            CustomerCompany = customer.CustomerCompany;
            Phone = customer.Phone;
            Email = customer.Email;
        }


        public long CustomerCode
        {
            get => _customerCode;
            set
            {
                _customerCode = value;
                NotifyPropertyChanged("CustomerCode");
            }
        }
        public string CustomerId
        {
            get => _customerId;
            set
            {
                _customerId = value;
                NotifyPropertyChanged("CustomerId");
            }
        }
        public string FirstName
        {
            get => _firstname;
            set
            {
                _firstname = value;
                NotifyPropertyChanged("FirstName");
            }
        }
        public string LastName
        {
            get => _lastName;
            set
            {
                _lastName = value;
                NotifyPropertyChanged("LastName");
            }
        }

        public string Suffix
        {
            get => _suffix;
            set
            {
                _suffix = value;
                NotifyPropertyChanged("Suffix");
            }
        }

        public string FullName
        {
            get => _fullName;

            set
            {
                _fullName = value;
                NotifyPropertyChanged("FullName");
            }
        }
        public string CustomerCompany
        {
            get => _customerCompany;
            set
            {
                _customerCompany = value;
                NotifyPropertyChanged("CustomerCompany");
            }
        }
        public string Phone
        {
            get => _phone;

            set
            {
                _phone = value;
                NotifyPropertyChanged("Phone");
            }
        }
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                NotifyPropertyChanged("Email");
            }
        }

        public string PrimaryZip
        {
            get => _primaryZip;
            set
            {
                _primaryZip = value;
                NotifyPropertyChanged("PrimaryZip");
            }
        }

        /// <summary>
        /// Trims FullName, treating null as empty, then appends " - " and CustomerId. For example,
        /// " Ann Lee " with "C100" gives "Ann Lee - C100", and a null CustomerId leaves "Ann Lee -
        /// ". Changing FullName or CustomerId raises no notification for this property.
        /// </summary>
        public string CustomerQbDisplayName
        {
            get => (this.FullName?.Trim()??string.Empty)+" - "+ CustomerId;
        }

    }




}
