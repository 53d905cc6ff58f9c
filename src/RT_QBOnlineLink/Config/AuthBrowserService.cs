/*
 * Keeps one process-wide list of filter types in a static field, stored and handed back by
 * reference.
 */
using System.Collections.Generic;
using EntityServices.Filtering;

namespace RT_QBOnlineLink.Config
{
    public static class AuthBrowserService
    {
        private static List<FilterTypeBase> _typeList;

        public static void SetTypeList(List<FilterTypeBase> typeList)
        {
            _typeList = typeList;
        }

        public static List<FilterTypeBase> GetTypeList()
        {
            // An unset field, or one set to null, becomes a new empty list, so callers never
            // receive null.
            if (_typeList == null)
            {
                _typeList = new List<FilterTypeBase>();
            }

            return _typeList;
        }
    }
}
