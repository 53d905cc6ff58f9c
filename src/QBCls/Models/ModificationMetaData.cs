/*
 * Creation and last-update times of a QuickBooks record; either one is null when absent.
 */
using System;

namespace QBCls.Models
{
    public class ModificationMetaData
    {
        public DateTime? CreateTime { get; set; }
        public DateTime? LastUpdatedTime { get; set; }
    }
}
