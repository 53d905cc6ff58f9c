/*
 * Pairs an IdeaBlade SaveResult with a flag marking a connection lost mid-save.
 */
using System;
using IdeaBlade.Persistence;

namespace RT_QBOnlineLink
{
    public class SaveResultWrapper
    {
        public SaveResult SaveResult { get; set; }
        public Boolean ConnectionLostDurringSave { get; set; }
    }
}
