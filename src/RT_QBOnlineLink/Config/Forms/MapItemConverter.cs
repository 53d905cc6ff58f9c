/*
 * Lists MapItemService's filter types in a property drop-down, showing each one and matching it
 * back by its Name.
 */
using System.Collections.Generic;

namespace RT_QBOnlineLink.Config.Forms
{
    public class MapItemConverter : NamedListConverter<QbFilterType>
    {
        protected override IList<QbFilterType> GetItems()
        {
            return MapItemService.GetTypeList();
        }

        protected override string GetName(QbFilterType item)
        {
            return item.Name;
        }
    }
}
