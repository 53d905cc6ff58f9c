/*
 * Keeps one process-wide QbFilterType list in a static field. SetTypeList stores the caller's list
 * reference, and GetTypeList returns it, creating an empty list if none is set.
 */
using System.Collections.Generic;
using EntityServices.Filtering;
using QBCls.Models;

namespace RT_QBOnlineLink.Config
{
    public static class MapItemService
    {
        private static List<QbFilterType> _typeList;

        public static void SetTypeList(List<QbFilterType> typeList)
        {
            _typeList = typeList;
        }

        public static List<QbFilterType> GetTypeList()
        {
            if (_typeList == null)
            {
                _typeList = new List<QbFilterType>();
            }

            return _typeList;
        }
    }
}
