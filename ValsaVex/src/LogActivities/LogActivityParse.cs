/*
 * Maps LogFile records one to one onto LogFileDataView objects for display, copying id, user,
 * date, branch, details, action, reason and screen under their view names. Order and count are
 * preserved, and a null input list makes the LINQ Select throw.
 */
using System.Linq;
using System.Collections.Generic;
using ValsaVex.Security.Data;
using ValsaVex.Publicmodels.PublicModelInformation;

namespace ValsaVex.LogActivities
{
    public static class LogActivityParse
    {
        public static List<LogFileDataView> UserAcitivityParse(this List<LogFile> logfiledatalist)
        {
            var lists = logfiledatalist.Select(llist => new LogFileDataView
            {
                RecordId = llist.Id,
                UserName = llist.User,
                EntryDateTime = llist.EntryDate,
                BranchNumber = llist.Branch,
                Details = llist.Details,
                PerformedAction = llist.Action,
                Reason = llist.Reason,
                Screen = llist.Screen
            }).ToList();

            if (lists == null)
            {
                return null;
            }
            else
            {
                return lists;
            }
        }
    }
}
