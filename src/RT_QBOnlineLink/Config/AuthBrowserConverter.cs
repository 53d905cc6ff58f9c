/*
 * Lists the filter types from AuthBrowserService.GetTypeList in a property drop-down, showing each
 * one and looking it up by its Name.
 */
using System.Collections.Generic;
using EntityServices.Filtering;

namespace RT_QBOnlineLink.Config
{
    public class AuthBrowserConverter : NamedListConverter<FilterTypeBase>
    {
        protected override IList<FilterTypeBase> GetItems()
        {
            return AuthBrowserService.GetTypeList();
        }

        protected override string GetName(FilterTypeBase item)
        {
            return item.Name;
        }
    }
}
