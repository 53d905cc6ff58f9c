using System.Xml.Serialization;

namespace RT2_5.Models.Unmapped.QbXml
{
    // The invoice lines of an AR sale as the view hands them over (viewQuickBooksCustomerAr.ArInvoiceBlob):
    // <QbArInvoice><ArInvoiceInfo><Id>42</Id><Amount>125.00</Amount></ArInvoiceInfo>...</QbArInvoice>
    [XmlRoot("QbArInvoice")]
    public class QbArInvoice
    {
        [XmlElement("ArInvoiceInfo")]
        public ArInvoiceInfo[] ArInvoiceInfo { get; set; }
    }

    // One line: the QuickBooks item id and the amount.
    public class ArInvoiceInfo
    {
        public string Id { get; set; }

        public decimal Amount { get; set; }
    }
}
