/*
 * Holds one process-wide list of account map items, shared by reference between setters and
 * readers.
 */
using System.Collections.Generic;
using EntityServices.Filtering;
using System.Windows.Forms;

namespace RT_QBOnlineLink.Config
{
    public static class MapAccountService
    {
        private static List<MapAccountItem> _typeList;

        public static void SetTypeList(List<MapAccountItem> typeList)
        {
            // No copy is made, so edits to the passed list show in GetTypeList.
            _typeList = typeList;
        }

        public static List<MapAccountItem> GetTypeList()
        {
            if (_typeList == null)
            {
                _typeList = new List<MapAccountItem>();
            }

            return _typeList;
        }
    }
}
