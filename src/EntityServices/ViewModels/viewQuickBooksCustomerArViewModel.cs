/*
 * Flattens a row from any of the AR views into settable properties at construction. This works as
 * long as the views keep their column names and types. IsSynced is the only property that raises
 * PropertyChanged, so a bound list can mark a record as synced.
 */
using System;
using RT2_5.Models;

namespace EntityServices.ViewModels
{
    // An AR record of any of the three AR views (sales, sales orders, payment voids).
    public class viewQuickBooksCustomerArViewModel : BaseViewModel
    {
        public viewQuickBooksCustomerArViewModel(viewQuickBooksCustomerArBase entity)
        {
            CopyFrom(entity);
        }

        public long Id { get; set; }
        public long CompanyCode { get; set; }
        public string TransactionNumber { get; set; }
        public string TransactionType { get; set; }
        public string StoreName { get; set; }
        public long CustomerCode { get; set; }
        public string CustomerId { get; set; }
        public string CustomerFullName { get; set; }
        public string CustomerFirstName { get; set; }
        public string CustomerLastName { get; set; }
        public string CustomerCompany { get; set; }
        public string CustomerEmail { get; set; }
        public string CustomerPhone { get; set; }
        public string CustomerAddress1 { get; set; }
        public string CustomerAddress2 { get; set; }
        public string CustomerCity { get; set; }
        public string CustomerState { get; set; }
        public string CustomerZip { get; set; }
        public DateTime? EndDate { get; set; }
        public decimal? ArCharges { get; set; }
        public decimal? ArPayments { get; set; }
        public decimal? TransactionTotal { get; set; }
        public string ArInvoiceBlob { get; set; }

        private bool _isSynced;

        /// <summary>
        /// CopyFrom also walks this property, so a view with a bool IsSynced column sets it and
        /// raises the event during construction, before any handler can be attached.
        /// </summary>
        public bool IsSynced
        {
            get => _isSynced;
            set
            {
                _isSynced = value;
                NotifyPropertyChanged(nameof(IsSynced));
            }
        }

        // The three views have the same columns: copy each one to the property of the same name.
        private void CopyFrom(viewQuickBooksCustomerArBase entity)
        {
            // The runtime type is used, so the columns of whichever derived view was passed are
            // found, not only those of the base type.
            var entityType = entity.GetType();
            foreach (var property in typeof(viewQuickBooksCustomerArViewModel).GetProperties())
            {
                var column = entityType.GetProperty(property.Name);
                // A property is skipped when no column has its name or the types differ, even only
                // in nullability, such as a long? column against a long property; it then keeps
                // its default.
                if (column != null && property.CanWrite && column.PropertyType == property.PropertyType)
                {
                    property.SetValue(this, column.GetValue(entity));
                }
            }
        }
    }
}
