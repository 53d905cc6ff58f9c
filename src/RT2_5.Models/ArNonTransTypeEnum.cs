namespace RT2_5.Models
{
    // ArAudit.NonTransTypeId: why a customer's AR balance changed outside a sale.
    public enum ArNonTransTypeEnum
    {
        Payment = 1,
        FinanceCharge = 2
    }
}
