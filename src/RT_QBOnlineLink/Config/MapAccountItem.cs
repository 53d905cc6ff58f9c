/*
 * Extends QbFilterType with account type and subtype strings. The constructor sets the inherited
 * Id and Name, and both new fields, to empty strings rather than null.
 */
using EntityServices.Filtering;
using QBCls.Models;
using RT2_5.Models;

namespace RT_QBOnlineLink.Config
{
    public class MapAccountItem : QbFilterType
    {
        public MapAccountItem()
        {
            Id = string.Empty;
            Name = string.Empty;
            AccountType = string.Empty;
            AccountSubType = string.Empty;

        }

        public string AccountType { get; set; }
        public string AccountSubType { get; set; }

    }
}
