/*
 * Gives the same Name-keyed drop-down for the filter types that MapTaxCodeService.GetTypeList
 * returns.
 */
using System.Collections.Generic;

namespace RT_QBOnlineLink.Config.Forms
{
    public class MapTaxCodeConverter : NamedListConverter<QbFilterType>
    {
        protected override IList<QbFilterType> GetItems()
        {
            return MapTaxCodeService.GetTypeList();
        }

        protected override string GetName(QbFilterType item)
        {
            return item.Name;
        }
    }
}
