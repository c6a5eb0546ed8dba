/*
 * Adds query and delete helpers on top of DataManager for the client database through
 * ClientContext and, for WebUsers, through Context. Each lookup builds a LINQ query and runs it at
 * once through Count, Sum, SingleOrDefault, FirstOrDefault or ToList, so no deferred query leaves
 * the class. Lookups using SingleOrDefault return null or a default value when nothing matches and
 * throw InvalidOperationException when more than one row matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Data;
using ValsaVex.Security.Data;

namespace ValsaVex
{
    class ValsaVexDataManager : DataManager
    {
        /// <summary>
        /// Count runs as a single server-side count of the rows matched by BranchCodeIs.
        /// </summary>
        public int CountDiscontinuedSalesRepListByPCode(string pcode)
        {
            return ClientContext.SalesRepLists
                                .Where(SalesRepListsPredicate.BranchCodeIs(pcode))
                                .Count();
        }

        /// <summary>
        /// A null data throws ArgumentNullException first; SubmitChanges then commits every pending
        /// change on ClientContext, not just this delete.
        /// </summary>
        public void Delete(ValsaVex.Data.Setup data)
        {
            data.ThrowIfNull<ArgumentNullException>("data");

            var context = ClientContext;
            context.Setups.DeleteOnSubmit(data);
            context.SubmitChanges();
        }

        /// <summary>
        /// FirstOrDefault tolerates several rows for one language and returns null when there is
        /// none.
        /// </summary>
        public ValsavexWebSiteAdd GetValsavexWebSiteAdd(string language)
        {
            return ClientContext.ValsavexWebSiteAdds.Where(d => d.Language == language)
                                                    .FirstOrDefault();
        }

        /// <summary>
        /// Two steps: codes of rows with this Name that are not discontinued, then the discontinued
        /// rows sharing any of those codes. Example: active rows named X with PCode P1 and P2
        /// return every discontinued row whose PCode is P1 or P2; with no active row the code list
        /// is empty and nothing is returned. ToList fetches the codes first so the second query
        /// receives them as a list.
        /// </summary>
        public List<SalesRepList> GetAllBranchesByFullname(string fullname)
        {
            ValsaVex.Db.CpContext context = ClientContext;
            
            var branchSubqueryCodes = context.SalesRepLists.Where(s => s.Name == fullname
                                                                    && s.Discontinued == false)
                                                            .Select(s => s.PCode);
        
            List<string> branchCodes = branchSubqueryCodes.ToList();
            return context.SalesRepLists.Where(b => branchCodes.Contains(b.PCode)
                                                    && b.Discontinued == true).ToList<SalesRepList>();
        }

        public Branch GetBranch(string code)
        {
            return ClientContext.SalesRepLists.Where(SalesRepListsPredicate.BranchCodeIs(code))
                                              .Select(SalesRepListsSelector.GetBranch())
                                              .SingleOrDefault();
        }
        /// <summary>
        /// Unlike GetBranch, this matches by name and only among discontinued rows.
        /// </summary>
        public SalesRepList GetBranchByName(string name)
        {
            ValsaVex.Db.CpContext context = ClientContext;
            return context.SalesRepLists.Where(s => s.Name == name
                                                                && s.Discontinued == true)
                                                        .SingleOrDefault();
        }


        /// <summary>
        /// Reads from Context rather than ClientContext.
        /// </summary>
        public WebUsers GetCompany(string code)
        {
            return Context.WebUsers.Where(u => u.LoginCode == code)
                                   .SingleOrDefault();
        }

        public ValsaVex.Data.Setup GetSetupCompany()
        {
            // Setups is expected to hold at most one row; a second row makes SingleOrDefault
            // throw.
            return ClientContext.Setups.Select(t => t).SingleOrDefault();
        }

        /// <summary>
        /// Yields 0 when no WebUsers row has this login code.
        /// </summary>
        public long GetCompanyDiskQuota(string code)
        {
            return Context.WebUsers.Where(u => u.LoginCode == code)
                                   .Select(u => u.UploadQuota)
                                   .SingleOrDefault();
        }

        /// <summary>
        /// Sums FileSize over all UploadLists rows in ClientContext; the code argument is not part
        /// of the query. The cast to decimal? lets an empty table sum to null instead of failing,
        /// and that null is returned as zero.
        /// </summary>
        public decimal GetCompanyUsedQuota(string code)
        {
            decimal? usedSpace = ClientContext.UploadLists.Select(u => u)
                                                          .Sum(d => (decimal?)d.FileSize);
            if (usedSpace.HasValue)
            {
                return usedSpace.Value;
            }
            return decimal.Zero;
           
        }

        public TEntity GetFromSalesRepListByCode<TEntity>(System.Linq.Expressions.Expression<Func<ValsaVex.Data.SalesRepList, TEntity>> selector, string code) where TEntity : class
        {
            return ClientContext.SalesRepLists.Where(SalesRepListsPredicate.BranchCodeIs(code))
                                              .Select(selector)
                                              .SingleOrDefault();
        }

        /// <summary>
        /// Rows whose BranchLogoUploadListId is null never equal id in the SQL comparison.
        /// </summary>
        public ValsaVex.Data.SalesRepList GetSalesRepListByBranchLogoUploadListId(int id)
        {
            return ClientContext.SalesRepLists.Where(u => u.BranchLogoUploadListId.Value == id).SingleOrDefault();
        }

        /// <summary>
        /// Returns 0 when no row has this logo id.
        /// </summary>
        public int GetSalesRepListCodeByBranchLogoUploadListId(int id)
        {
            return ClientContext.SalesRepLists.Where(u => u.BranchLogoUploadListId.Value == id)
                                                    .Select(u => u.Code)
                                                    .SingleOrDefault();
        }

        public string GetSetupCoNameByCoLogoUploadListId(int id)
        {
            return ClientContext.Setups.Where(u => u.CoLogoUploadListId.Value == id)
                                                .Select(u => u.CoName)
                                                .SingleOrDefault();
        }

        public ValsaVex.Data.Setup GetSetupByCoLogoUploadListId(int id)
        {
            return ClientContext.Setups.Where(u => u.CoLogoUploadListId.Value == id).SingleOrDefault();
        }

        /// <summary>
        /// Same filter as GetUploadListsByFilePath, but throws when the path matches more than one
        /// row.
        /// </summary>
        public UploadList GetUploadListByFilePath(string path)
        {
            return ClientContext.UploadLists.Where(UploadListPredicate.PathIs(path))
                                            .SingleOrDefault();
        }

        public List<UploadList> GetUploadListsByFilePath(string path)
        {
            return ClientContext.UploadLists.Where(UploadListPredicate.PathIs(path))
                                            .ToList<UploadList>();
        }

        /// <summary>
        /// Filters by menu id and industry code, then sorts by ascending SubOrderIndex.
        /// </summary>
        public List<SubMenuItems> GetSubMenuItemsFor(int mainMenuId, string industryCode)
        {
            return ClientContext.SubMenuItems.Where(SubMenuItems.MainMenuIdIs(mainMenuId)).Where(SubMenuItems.ForIndustryCode(industryCode))
                                             .OrderBy(d => d.SubOrderIndex)
                                             .ToList<SubMenuItems>();
        }

        /// <summary>
        /// Adds the IsTimesheetOnlyActive filter to the overload above.
        /// </summary>
        public List<SubMenuItems> GetSubMenuItemsFor(int mainMenuId, string industryCode, bool timesheetactive)
        {
            return ClientContext.SubMenuItems.Where(SubMenuItems.MainMenuIdIs(mainMenuId)).Where(SubMenuItems.ForIndustryCode(industryCode))
                                             .Where(SubMenuItems.IsTimesheetOnlyActive(timesheetactive))
                                             .OrderBy(d => d.SubOrderIndex)
                                             .ToList<SubMenuItems>();
        }

    }
}
