/*
 * Copies one receiving view row field by field at construction. The copy is made once, and none of
 * the setters raises PropertyChanged, so later changes to the row or to these properties do not
 * reach bound views.
 */
using System;
using RT2_5.Models;

namespace EntityServices.ViewModels
{
    public class viewQuickBooksReceivingViewModel : BaseViewModel
    {
        public viewQuickBooksReceivingViewModel(viewQuickBooksReceiving entity)
        {
            Id = entity.Id;
            StoreName = entity.StoreName;
            Vendor = entity.Vendor;
            ReceivingNum = entity.ReceivingNum;
            InvoiceNum = entity.InvoiceNum;
            ReceiveDateTime = entity.ReceiveDateTime;
            TotalCost = entity.TotalCost;
            TotalFreight = entity.TotalFreight;
            TotalDiscountAmount = entity.TotalDiscountAmount;
            ReceivedQty = entity.ReceivedQty;
        }

        public long Id { get; set; }
        public string StoreName { get; set; }
        public string Vendor { get; set; }
        public string ReceivingNum { get; set; }
        public string InvoiceNum { get; set; }
        public DateTime? ReceiveDateTime { get; set; }
        public decimal? TotalCost { get; set; }
        public decimal? TotalFreight { get; set; }
        public decimal TotalDiscountAmount { get; set; }
        public decimal? ReceivedQty { get; set; }
    }
}
