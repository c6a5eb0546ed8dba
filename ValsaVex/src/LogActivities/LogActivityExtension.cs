/*
 * Builds readable audit text from domain records such as products, sales, payments, users and
 * resources, and keeps no state of its own. Per-record formatters write each record as a run of
 * labelled fields, each followed by GlobalEnumerationSettings.PaddingRightSpace3. The list
 * builders call one formatter per record and wrap each result in a UserLogActivity whose Action,
 * Reason and ScreenName come from enum names passed through SeparateCamelCase.
 * LogFileListByUserActivityList turns such activities into LogFile rows, while the LogEntryAction
 * overloads build one LogFile straight from a detail string. The delete-summary overloads record
 * only a key and a table name per deleted row, reading the clock as each row is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValsaVex.Security;
using ValsaVex.Sales.Data;
using ValsaVex.Security.Data;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance.Data;
using ValsaVex.Booking.Data;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Data;
using ValsaVex.Booking;
using ValsaVex.PaymentMaintenance.Entity;
using ValsaVex.CardFile.Data;
using ValsaVex.Tool.Helper;

namespace ValsaVex.LogActivities
{
    /// <summary>
    /// Static extension helpers that turn domain records into audit text. They produce three kinds
    /// of output: UserLogActivity lists with one entry per record, single LogFile entries, and
    /// DeleteLogEntryDataSummary rows that carry the table name and record number of deleted rows.
    /// Most list builders return null instead of an empty list when there is nothing to log; the
    /// methods that differ say so.
    /// </summary>
    public static class LogActivityExtension
    {
        /// <summary>
        /// LOG FILE OF USER ACTIVITIES
        /// </summary>
        /// <param name="listofuseractivities"></param>
        /// <returns></returns>
        internal static List<LogFile> LogFileListByUserActivityList(this List<UserLogActivity> listofuseractivities)
        {
            // Each UserLogActivity maps field for field onto a LogFile. EntryDate is the time of
            // this conversion, not the time the activity was built, and the clock is read once per
            // entry. A null list throws from Select, and an empty list gives an empty list.
            List<LogFile> loglist = new List<LogFile>();
            // Branch and Screen on LogFile take BranchCode and ScreenName from the activity, and
            // User takes UserName. The two types name these fields differently, so a field added
            // to either type has to be mapped here by hand. ToList runs the projection once, and
            // the output keeps the input order with one LogFile per activity, duplicates included.
            // A null element in the list throws a NullReferenceException when its fields are read.
            loglist.AddRange(listofuseractivities.Select(u => new LogFile
            {
                Action = u.Action,
                Branch = u.BranchCode,
                Details = u.Details,
                EntryDate = DateTime.Now,
                Reason = u.Reason,
                Screen = u.ScreenName,
                User = u.UserName
            }).ToList());
            // The returned list is newly built; the input list is only read.
            return loglist;

        }
        /// <summary>
        /// Product group log 
        /// </summary>
        /// <param name="refproductgrouplist"></param>
        /// <param name="logaction"></param>
        /// <param name="username"></param>
        /// <param name="reasonText"></param>
        /// <returns>Information log activity is return as list  </returns>
        public static List<UserLogActivity> ProductRefGroupDetailLog(this List<RefProductGroup> refproductgrouplist, LogAction logaction, string username, string reasonText = "",string superuserid="",string branchcode="")
        {
            // An empty input gives an empty list, not null, unlike most builders in this class. A
            // null input throws at the foreach. The screen is always UserMaintenance, whatever the
            // caller's screen was.
            var loglist = new List<UserLogActivity>();
            // One entry per group in list order, so a group listed twice is logged twice. A null
            // element throws inside ProductRefGroupLogDetails when its GroupId is read, and then
            // no list is returned at all. The outer string.Format("{0}", …) returns the inner text
            // unchanged, so the prefix is exactly "Superuser: " plus the id and one space.
            foreach (RefProductGroup prgroup in refproductgrouplist)
            {
                // When superuserid is non-blank, Details becomes "Superuser: <id> " followed by
                // the record details. For example, id "S1" gives "Superuser: S1 Record id: 7 ...".
                loglist.Add(new UserLogActivity
                {
                    UserName = username,
                    Action = Enum.GetName(typeof(LogAction), logaction).SeparateCamelCase(" "),
                    BranchCode = branchcode,
                    Reason = reasonText,
                    ScreenName = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), GlobalEnumerationSettings.ScreenType.UserMaintenance).SeparateCamelCase(" "),
                    Details =!string.IsNullOrWhiteSpace(superuserid)? string.Format("{0}",string.Format("Superuser: {0} {1}",superuserid, prgroup.ProductRefGroupLogDetails())): prgroup.ProductRefGroupLogDetails()
                });
            }
            // The list may be empty. A caller that adds it to a log then adds no entries, and does
            // not need a null check.
            return loglist;
        }

        /// <summary>
        /// Same shape as the product group log: an empty input gives an empty list, a null input
        /// throws at the foreach, and the screen is fixed to UserMaintenance. Here username comes
        /// before reasonText, while the list builders below take reasonText first, so positional
        /// callers must match each order.
        /// </summary>
        public static List<UserLogActivity> UserRepresentativeDetailLog(this List<SalesRepList> repInformation, LogAction logaction, string username, string reasonText = "", string superuserid = "", string branchcode = "")
        {
            // All entries share the caller's username, branch, reason and action; only Details
            // changes from one representative to the next.
            var loglist = new List<UserLogActivity>();
            // A representative listed twice is logged twice. A null element throws when
            // SalesRepresentativeDetailLog reads its Code, and no list is returned.
            foreach (SalesRepList rep in repInformation)
            {
                // SalesRepresentativeDetailLog is called as a plain static method, not as an
                // extension, and writes the code, name, PCode and employee id field. With
                // superuserid "S1", Details reads "Superuser: S1 Record id: …", which is the same
                // labelled prefix ProductRefGroupDetailLog uses. The docket and sale-line builders
                // further down put the bare id in front instead.
                loglist.Add(new UserLogActivity
                {
                    UserName = username,
                    Action = Enum.GetName(typeof(LogAction), logaction).SeparateCamelCase(" "),
                    BranchCode = branchcode,
                    Reason = reasonText,
                    ScreenName = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), GlobalEnumerationSettings.ScreenType.UserMaintenance).SeparateCamelCase(" "),
                    Details = !string.IsNullOrWhiteSpace(superuserid) ? string.Format("{0}", string.Format("Superuser: {0} {1}", superuserid,SalesRepresentativeDetailLog(rep))) : SalesRepresentativeDetailLog(rep)
                });
            }
            // Returns an empty list for an empty input, never null.
            return loglist;
        }

        /// <summary>
        /// reasonText comes before username in this signature. The screen name may be a ScreenType
        /// member name, which is turned into display text, or any other text, which is used as
        /// given.
        /// </summary>
        public static List<UserLogActivity> SaleComboItemLogDetails(this List<SaleComboItem> comboitemlist, LogAction logaction,string reasonText, string username, string branchcode="", string screenname="")
        {
            // Created before the reason and screen are resolved. It stays empty when the input is
            // null or empty.
            var loglist = new List<UserLogActivity>();

            // Reason starts empty and is filled only when reasonText parses as a GlobalReasonType
            // name. Any other text, free wording included, leaves Reason empty in every entry. The
            // sibling builders instead keep the caller's text when it does not parse.
            string reasonvalue = string.Empty;
            // Holds the caller's screen text, which is replaced below only when it names a
            // ScreenType member.
            var screeennameText = screenname;

            // Numeric text also parses: "3" gives the member whose value is 3, and the stored
            // Reason is then built from that member's name rather than from the digit. If no
            // member has that value, Enum.GetName returns null for it.
            GlobalEnumerationSettings.GlobalReasonType reason;
            // The two-argument Enum.TryParse is case-sensitive and fails on null or empty text. A
            // numeric string parses even when no member has that value.
            if (Enum.TryParse(reasonText, out reason))
            {
                // The stored text comes from the parsed member's name, so a member name and its
                // numeric value give the same Reason. Enum.TryParse also accepts a comma-separated
                // list of names and combines their values, which may match no single member.
                reasonvalue = Enum.GetName(typeof(GlobalEnumerationSettings.GlobalReasonType), reason).SeparateCamelCase(" ");
            }


            // Kept apart from the reason variable, so a screen that parses and a reason that fails
            // are handled independently.
            GlobalEnumerationSettings.ScreenType screentype;
            // A screen name that is not a ScreenType member name keeps the caller's text, so
            // callers may pass either form.
            if (Enum.TryParse(screenname, out screentype))
            {
                // The display text is read back from the enum, not from the caller's string.
                // Parsing is case-sensitive, so a lower-case member name does not parse and is
                // stored exactly as typed.
                screeennameText = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screentype).SeparateCamelCase(" ");
            }
            // A null or empty list skips the mapping, which leads to the null return below.
            if (comboitemlist != null && comboitemlist.Count > 0)
            {
                // Every entry gets the same UserName, Action, BranchCode, Reason and ScreenName.
                // Only Details differs, built by the static ComboItemLogDetails from the item's
                // code, category, header code, short name, invoice and segment code. A null
                // element throws a NullReferenceException there, and no list is returned.
                loglist.AddRange(comboitemlist.Select(citem => new UserLogActivity
                {
                    UserName = username,
                    Action = Enum.GetName(typeof(LogAction), logaction).SeparateCamelCase(" "),
                    BranchCode = branchcode,
                    Details = ComboItemLogDetails(citem),
                    Reason = reasonvalue,
                    ScreenName = screeennameText
                }).ToList());

            }
            // Returns null rather than an empty list when the input is null or empty, so callers
            // must test for null before adding these entries to a log.
            return loglist != null && loglist.Count > 0 ?loglist:null;

        }

        /// <summary>
        /// Product LogDetails
        /// </summary>
        /// <param name="accTypeProfilerList"></param>
        /// <param name="logaction"></param>
        /// <param name="reasonText"></param>
        /// <param name="username"></param>
        /// <param name="branchcode"></param>
        /// <param name="screenname"></param>
        /// <returns></returns>
        public static List<UserLogActivity> ProductProfileLogDetail(this List<AccTypeProfile> accTypeProfilerList, LogAction logaction,string reasonText, string username, string branchcode, string screenname)
        {
            // These hold the caller's text and are replaced only when the text parses as the
            // matching enum, so unknown reasons and screens pass through as given.
            var _screenname = screenname;
            // Copying the reason first means a failed parse below leaves the caller's text in
            // place rather than an empty string. This is where this builder differs from
            // SaleComboItemLogDetails.
            var _reasontext = reasonText;

            GlobalEnumerationSettings.GlobalReasonType reason;
            // A null reasonText fails the parse and stays null, so Reason on every entry is then
            // null rather than "".
            if (Enum.TryParse(reasonText, out reason))
            {
                _reasontext = Enum.GetName(typeof(GlobalEnumerationSettings.GlobalReasonType), reason).SeparateCamelCase(" ");
            }

            GlobalEnumerationSettings.ScreenType screentype;
            // A null screenname also fails the parse and stays null, and becomes the ScreenName of
            // every entry.
            if (Enum.TryParse(screenname, out screentype))
            {
                _screenname = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screentype).SeparateCamelCase(" ");
            }

            // Filled only when the input has at least one profile; otherwise the method returns
            // null and this list is dropped.
            List<UserLogActivity> useractivitiesloglist = new List<UserLogActivity>();
            if (accTypeProfilerList != null && accTypeProfilerList.Count > 0)
            {
                // ProductProfileLogDetail(pprofile) binds to the single-profile static overload
                // near the end of the class, because that overload's only parameter takes one
                // AccTypeProfile. It writes the id, product type, branch profile id, discontinued
                // value and the stock limits. A null element throws there when its Id is read.
                useractivitiesloglist.AddRange(accTypeProfilerList.Select(pprofile => new UserLogActivity
                {
                    UserName = username,
                    Action = Enum.GetName(typeof(LogAction), logaction).SeparateCamelCase(" "),
                    BranchCode = !string.IsNullOrWhiteSpace(branchcode)?branchcode:"",
                    Details =ProductProfileLogDetail(pprofile),
                    Reason = _reasontext,
                    ScreenName = _screenname
                }).ToList());
                // The result holds exactly one entry per profile, in list order.
                return useractivitiesloglist;
            }

            // Null for a null or empty list. A non-empty list always returns from inside the block
            // above.
            return null;
        }

        /// <summary>
        /// Log event on Resource  Item
        /// </summary>
        /// <param name="listofresourceitems"></param>
        /// <param name="logaction"></param>
        /// <param name="reasonText"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static List<UserLogActivity> ResourceItemLogDetails(this List<ValsaVex.Booking.TblResource> listofresourceitems, LogAction logaction, string reasonText, string username)
        {
            // Used only when the input has items; a null or empty list returns null at the end.
            var listofuseractivititylog = new List<UserLogActivity>();

            // The Reason text is stored as passed, without the GlobalReasonType conversion the
            // other builders apply. The screen is fixed to Sales and BranchCode is always empty.
            if (listofresourceitems != null && listofresourceitems.Count > 0)
            {
                // ResourceItemLogDetails(ritems) binds to the single-resource static overload,
                // which writes the resource id, name, description and category id. The list
                // overload needs four arguments and is not a candidate. A null element throws when
                // its ResourceID is read.
                listofuseractivititylog.AddRange(listofresourceitems.Select(ritems => new UserLogActivity
                {
                    UserName = username,
                    Action = Enum.GetName(typeof(LogAction), logaction).SeparateCamelCase(" "),
                    BranchCode = string.Empty,
                    Details = ResourceItemLogDetails(ritems),
                    Reason = reasonText,
                    ScreenName = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), GlobalEnumerationSettings.ScreenType.Sales).SeparateCamelCase(" ")
                }).ToList());
                // One entry per resource in list order, each tagged with the Sales screen whatever
                // screen the caller is on.
                return listofuseractivititylog;
            }
            // Null means there was nothing to log, so callers that merge results have to check for
            // it.
            return null;
        }

        /// <summary>
        /// Reason and screen are converted from enum names when they parse and kept as given
        /// otherwise. The result is null for a null or empty list.
        /// </summary>
        public static List<UserLogActivity> ProductPropertySubAllocation(this List<ProductPropertySubAllocation> listofsuballocation, LogAction logaction, string reasonText, string username, string branchcode = "", string screenname = "")
        {
            // Stays empty unless the input list has items.
            var listofuseractivitylog = new List<UserLogActivity>();
            var _screenname = screenname;
            var _reasontext = reasonText;

            GlobalEnumerationSettings.GlobalReasonType reason;
            // A reason that is not a GlobalReasonType name, null included, is stored as passed. A
            // member name is stored as display text.
            if (Enum.TryParse(reasonText, out reason))
            {
                _reasontext = Enum.GetName(typeof(GlobalEnumerationSettings.GlobalReasonType), reason).SeparateCamelCase(" ");
            }


            GlobalEnumerationSettings.ScreenType screentype;
            // Same parse-or-keep rule for the screen. With the default "", the parse fails and
            // ScreenName is "".
            if (Enum.TryParse(screenname, out screentype))
            {
                _screenname = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screentype).SeparateCamelCase(" ");
            }
            // A null or empty list adds nothing, so the count check below returns null.
            if (listofsuballocation != null && listofsuballocation.Count > 0)
            {
                // Details comes from ProductPropertySubLogDetails, which writes the sub-allocation
                // code, property allocation id, allocated sub value, parent barcode, category and
                // segment code. BranchCode is always empty because this method takes no branch
                // parameter.
                listofuseractivitylog.AddRange(listofsuballocation.Select(csubitem => new UserLogActivity
                {
                    UserName = username,
                    Action = Enum.GetName(typeof(LogAction), logaction).SeparateCamelCase(" "),
                    BranchCode = string.Empty,
                    Details = csubitem.ProductPropertySubLogDetails(),
                    Reason = _reasontext,
                    ScreenName = _screenname
                }).ToList());
            }
            // For a non-empty input the count equals the input count, so this test fails only when
            // the list was null or empty.
            if (listofuseractivitylog != null && listofuseractivitylog.Count > 0)
            {
                return listofuseractivitylog;
            }
            return null;

        }

        /// <summary>
        /// Whatever LogAction value is passed becomes Action. The Reason text is stored as passed
        /// without enum conversion, and the screen is fixed to ProductMaintenance.
        /// </summary>
        public static List<UserLogActivity> ProductPropertyComboLogDetails(this List<ProductPropertyCombo> productPropertyCombolist, LogAction deleteProperyComboAllocation, string reasonText, string username, string branchcode = "", string screenname = "")
        {
            // No reason or screen text is parsed in this builder. An enum member name passed as
            // reasonText is stored exactly as passed rather than turned into display text.
            var listofuseractivitylog = new List<UserLogActivity>();

            if (productPropertyCombolist != null && productPropertyCombolist.Count > 0)
            {
                // Details comes from ProductComboLogDetails on each ProductPropertyCombo, which
                // writes ids, barcodes, the category list and the two prices in "#.00" form. A
                // null element throws there when its ComboId is read.
                listofuseractivitylog.AddRange(productPropertyCombolist.Select(bitem => new UserLogActivity
                {
                    UserName = username,
                    Action = Enum.GetName(typeof(LogAction), deleteProperyComboAllocation).SeparateCamelCase(" "),
                    BranchCode = string.Empty,
                    Details = bitem.ProductComboLogDetails(),
                    Reason = reasonText,
                    ScreenName = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), GlobalEnumerationSettings.ScreenType.ProductMaintenance).SeparateCamelCase(" ")
                }).ToList());
                // After the projection the count equals the input count, so this test always
                // passes once the block is entered.
                if (listofuseractivitylog != null && listofuseractivitylog.Count > 0)
                {
                    return listofuseractivitylog;
                }
            }
            // Null for a null or empty list. Any non-empty list has already returned from inside
            // the block above.
            return null;
        }
        /// <summary>
        /// Every parameter after logaction is optional, so a bare call logs an empty user, reason
        /// and screen.
        /// </summary>
        public static List<UserLogActivity> ProductPropertyCategoryLogDetails(this List<ProductPropertyCategoryList> productproductpropertycategory, LogAction logaction, string reasonText = "", string username = "", string branchcode = "", string screenname = "")
        {
            // Filled only when categories are given; a null or empty list ends as null.
            var listofuseractivitylog = new List<UserLogActivity>();

            var _screenname = screenname;
            var _reasontext = reasonText;

            GlobalEnumerationSettings.GlobalReasonType reason;
            // With the default reasonText "", the parse fails and Reason is stored as "". This
            // gives the same result as a call that leaves the reason out.
            if (Enum.TryParse(reasonText, out reason))
            {
                _reasontext = Enum.GetName(typeof(GlobalEnumerationSettings.GlobalReasonType), reason).SeparateCamelCase(" ");
            }

            GlobalEnumerationSettings.ScreenType screentype;
            if (Enum.TryParse(screenname, out screentype))
            {
                _screenname = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screentype).SeparateCamelCase(" ");
            }
            if (productproductpropertycategory != null && productproductpropertycategory.Count > 0)
            {
                // Details comes from ProductVariantLogDetails, which writes the code, category
                // name, property name and parent code of each category. BranchCode is empty in
                // every entry, whatever the caller's branch.
                listofuseractivitylog.AddRange(productproductpropertycategory.Select(citem => new UserLogActivity
                {
                    UserName = username,
                    Action = Enum.GetName(typeof(LogAction), logaction).SeparateCamelCase(" "),
                    BranchCode = string.Empty,
                    Details = citem.ProductVariantLogDetails(),
                    Reason = _reasontext,
                    ScreenName = _screenname
                }).ToList());
            }
            if (listofuseractivitylog != null && listofuseractivitylog.Count > 0)
            {
                return listofuseractivitylog;
            }
            return null;
        }
        /// <summary>
        /// Product barcode Log Details
        /// </summary>
        /// <param name="productbarcodeallocationlist"></param>
        /// <param name="logaction"></param>
        /// <param name="reasonText"></param>
        /// <param name="username"></param>
        /// <param name="branchcode"></param>
        /// <param name="screenname"></param>
        /// <returns></returns>
        public static List<UserLogActivity> ProductBarcodeLogDetails(this List<ProductBarcodeAllocation> productbarcodeallocationlist, LogAction logaction, string reasonText, string username, string branchcode = "", string screenname = "")
        {
            // Branch code is copied as passed and may be null if a caller passes null.
            var listofuseractivitylog = new List<UserLogActivity>();

            var _screenname = screenname;
            var _reasontext = reasonText;

            GlobalEnumerationSettings.GlobalReasonType reason;
            // Reason and screen follow the same parse-or-keep rule as ProductProfileLogDetail. A
            // member name becomes display text, and anything else, null included, is stored as
            // given.
            if (Enum.TryParse(reasonText, out reason))
            {
                _reasontext = Enum.GetName(typeof(GlobalEnumerationSettings.GlobalReasonType), reason).SeparateCamelCase(" ");
            }

            GlobalEnumerationSettings.ScreenType screentype;
            if (Enum.TryParse(screenname, out screentype))
            {
                _screenname = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screentype).SeparateCamelCase(" ");
            }
            if (productbarcodeallocationlist != null && productbarcodeallocationlist.Count > 0)
            {
                // Details comes from ProductBarcodeCategoryAllocationLogDetails, which writes the
                // record code, category name and barcode. A null element throws there when its
                // Code is read.
                listofuseractivitylog.AddRange(productbarcodeallocationlist.Select(bitem => new UserLogActivity
                {
                    UserName = username,
                    Action = Enum.GetName(typeof(LogAction), logaction).SeparateCamelCase(" "),
                    BranchCode = branchcode,
                    Details =bitem.ProductBarcodeCategoryAllocationLogDetails(),
                    Reason = _reasontext,
                    ScreenName = _screenname
                }).ToList());

                // The count equals the input count here, so this test passes whenever the block
                // was entered.
                if (listofuseractivitylog != null && listofuseractivitylog.Count > 0)
                {
                    return listofuseractivitylog;
                }
            }
            // Null for a null or empty list. Any non-empty list has already returned inside the
            // block.
            return null;
        }

        /// <summary>
        /// branchcode has no default here, so every caller supplies it. The result is null for a
        /// null or empty list.
        /// </summary>
        public static List<UserLogActivity> SalePayLogDetails(this List<SalePay> salepaymentlist, LogAction logaction,  string reasontext,  string username,  string branchcode, string screenname="")
        {
            // Stays empty for a null or empty list, which then returns null.
            List<UserLogActivity> listofuseractivitylog = new List<UserLogActivity>();

            var _reasontext = reasontext;
            var _screenname =screenname;

            GlobalEnumerationSettings.GlobalReasonType reason;
            // Parses _reasontext, which still equals reasontext at this point, so the result is
            // the same as parsing the parameter.
            if (Enum.TryParse(_reasontext, out reason))
            {
                _reasontext = Enum.GetName(typeof(GlobalEnumerationSettings.GlobalReasonType), reason).SeparateCamelCase(" ");
            }

            GlobalEnumerationSettings.ScreenType screentype;
            if (Enum.TryParse(screenname, out screentype))
            {
                _screenname = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screentype).SeparateCamelCase(" ");
            }
            if (salepaymentlist != null && salepaymentlist.Count > 0)
            {
                // citem.SalePayLogDetails() binds to the single-SalePay formatter below, not to
                // this list method, because the receiver is one SalePay and the list method needs
                // more arguments. A payment whose provider id did not parse gets no TxnRef line,
                // and one without card digits gets no card line.
                listofuseractivitylog.AddRange(salepaymentlist.Select(citem => new UserLogActivity
                {
                    UserName = username,
                    Action = Enum.GetName(typeof(LogAction), logaction).SeparateCamelCase(" "),
                    BranchCode = branchcode,
                    Details = citem.SalePayLogDetails(),
                    Reason = _reasontext,
                    ScreenName =_screenname
                }).ToList());
            }

            // True for every non-empty input, since one entry is added per payment.
            if (listofuseractivitylog != null && listofuseractivitylog.Count > 0)
            {
                return listofuseractivitylog;
            }
            return null;

        }

        /// <summary>
        /// Sales Details receipt printing
        /// </summary>
        /// <param name="salesdetailsitems"></param>
        /// <param name="logaction"></param>
        /// <param name="reasontext"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static List<UserLogActivity> SalesDetailsDocketPrintLogDetails(this List<SaleDetails> salesdetailsitems, LogAction logaction, string reasontext, string username, string branchcode = "", string screenname = "",string superuserid="")
        {
            var listofuseractivitylog = new List<UserLogActivity>();

            var _reasontext = reasontext;
            var _screenname = screenname;
            // A plain copy of the id. White space counts as absent in the test below, so "  " adds
            // no prefix.
            var _superuserid = superuserid;


            GlobalEnumerationSettings.GlobalReasonType reason;
            // Gives the same result as parsing reasontext, since nothing changes _reasontext
            // before this line.
            if (Enum.TryParse(_reasontext, out reason))
            {
                _reasontext = Enum.GetName(typeof(GlobalEnumerationSettings.GlobalReasonType), reason).SeparateCamelCase(" ");
            }

            GlobalEnumerationSettings.ScreenType screentype;
            if (Enum.TryParse(screenname, out screentype))
            {
                _screenname = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screentype).SeparateCamelCase(" ");
            }
            if (salesdetailsitems != null && salesdetailsitems.Count > 0)
            {
                // Unlike ProductRefGroupDetailLog, the superuser id goes in front with one space
                // and no label: id "S1" gives "S1 Record id: …". Details comes from
                // SaleDetailLogDetails, which ends with the docket-printed flag as "Yes" or "No".
                listofuseractivitylog.AddRange(salesdetailsitems.Select(sditem => new UserLogActivity
                {
                    UserName = username,
                    Action = Enum.GetName(typeof(LogAction), logaction).SeparateCamelCase(" "),
                    BranchCode = branchcode,
                    Details =! string.IsNullOrWhiteSpace(_superuserid)? string.Format("{0} {1}",_superuserid,sditem.SaleDetailLogDetails() ):sditem.SaleDetailLogDetails(),
                    Reason = _reasontext,
                    ScreenName = _screenname
                }).ToList());
            }

            // True for any non-empty input, one entry per sale line.
            if (listofuseractivitylog != null && listofuseractivitylog.Count > 0)
            {
                return listofuseractivitylog;
            }
            return null;
        }


        /// <summary>
        /// Docket print Subcaetgory
        /// </summary>
        /// <param name="docketsubcategorylist"></param>
        /// <param name="logaction"></param>
        /// <param name="reasonText"></param>
        /// <param name="branchcode"></param>
        /// <param name="screenname"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static List<UserLogActivity> DocketSubCategorylogDetails(this List<DocketPrinterSubCategoryConfiguration> docketsubcategorylist, LogAction logaction, string reasonText, string username, string branchcode = "", string screenname = "",string superuserid = "")
        {
            // Empty until the input is mapped. Null or empty input leads to a null result.
            var listofuseractivitylog = new List<UserLogActivity>();

            var _reasontext = reasonText;
            var _screenname = screenname;

            GlobalEnumerationSettings.GlobalReasonType reason;
            // A reason that does not parse, free text or null, is stored unchanged.
            if (Enum.TryParse(_reasontext, out reason))
            {
                _reasontext = Enum.GetName(typeof(GlobalEnumerationSettings.GlobalReasonType), reason).SeparateCamelCase(" ");
            }

            GlobalEnumerationSettings.ScreenType screentype;
            if (Enum.TryParse(screenname, out screentype))
            {
                _screenname = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screentype).SeparateCamelCase(" ");
            }
            if (docketsubcategorylist != null && docketsubcategorylist.Count > 0)
            {
                // Details comes from DocketPrintSubCategorySettings, which writes the id and
                // sub-category name. A non-blank superuserid is put in front with one space and no
                // label, as in the sale-detail builder, and a white-space id counts as absent.
                listofuseractivitylog.AddRange(docketsubcategorylist.Select(citem => new UserLogActivity
                {
                    UserName = username,
                    Action = Enum.GetName(typeof(LogAction), logaction).SeparateCamelCase(" "),
                    BranchCode = branchcode,
                    Details =! string.IsNullOrWhiteSpace(superuserid)?string.Format("{0} {1}",superuserid,citem.DocketPrintSubCategorySettings()): citem.DocketPrintSubCategorySettings(),
                    Reason = _reasontext,
                    ScreenName = _screenname
                }).ToList());
            }
            // One entry per sub-category, so this test fails only for null or empty input.
            if (listofuseractivitylog != null && listofuseractivitylog.Count > 0)
            {
                return listofuseractivitylog;
            }
            return null;
        }

        /// <summary>
        /// Follows the same pattern as the sub-category builder: reason and screen use the
        /// parse-or-keep rule, and a superuser id goes in front with no label. Details comes from
        /// DocketPrintCategoryConfiguration, which writes the id, category name and configuration
        /// id. Null or empty input gives null.
        /// </summary>
        public static List<UserLogActivity> DocketCategorylogDetails(this List<DocketPrinterCategoryConfiguration> docketcategorylist, LogAction logaction, string reasonText, string username, string branchcode = "", string screenname = "", string superuserid="")
        {
            var listofuseractivitylog = new List<UserLogActivity>();

            var _reasontext = reasonText;
            var _screenname = screenname;

            GlobalEnumerationSettings.GlobalReasonType reason;
            if (Enum.TryParse(_reasontext, out reason))
            {
                _reasontext = Enum.GetName(typeof(GlobalEnumerationSettings.GlobalReasonType), reason).SeparateCamelCase(" ");
            }

            GlobalEnumerationSettings.ScreenType screentype;
            if (Enum.TryParse(screenname, out screentype))
            {
                _screenname = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screentype).SeparateCamelCase(" ");
            }
            if (docketcategorylist != null && docketcategorylist.Count > 0)
            {
                // A null element throws a NullReferenceException in
                // DocketPrintCategoryConfiguration when its ID is read, and no list is returned.
                listofuseractivitylog.AddRange(docketcategorylist.Select(citem => new UserLogActivity
                {
                    UserName = username,
                    Action = Enum.GetName(typeof(LogAction), logaction).SeparateCamelCase(" "),
                    BranchCode = branchcode,
                    Details =!string.IsNullOrWhiteSpace(superuserid)?string.Format("{0} {1}",superuserid ,citem.DocketPrintCategoryConfiguration()): citem.DocketPrintCategoryConfiguration(),
                    Reason = _reasontext,
                    ScreenName = _screenname
                }).ToList());
            }
            if (listofuseractivitylog != null && listofuseractivitylog.Count > 0)
            {
                return listofuseractivitylog;
            }

            return null;
        }

        /// <summary>
        /// Builds one entry per sub-line of a sale. Reason and screen use the parse-or-keep rule,
        /// the superuser id goes in front with no label, and null or empty input returns null.
        /// </summary>
        public static List<UserLogActivity> SalesSubLineLogDetails(this List<SalesSubDetails> salessublinedetailslist, LogAction logaction, string reasonText, string username, string branchcode = "", string screenname = "",string superuserid="")
        {
            var listofuseractivitylog = new List<UserLogActivity>();

            var _reasontext = reasonText;
            var _screenname = screenname;

            GlobalEnumerationSettings.GlobalReasonType reason;
            if (Enum.TryParse(_reasontext, out reason))
            {
                _reasontext = Enum.GetName(typeof(GlobalEnumerationSettings.GlobalReasonType), reason).SeparateCamelCase(" ");
            }

            GlobalEnumerationSettings.ScreenType screentype;
            if (Enum.TryParse(screenname, out screentype))
            {
                _screenname = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screentype).SeparateCamelCase(" ");
            }

            if (salessublinedetailslist != null && salessublinedetailslist.Count > 0)
            {
                // Details comes from the SalesSubLineLogDetails formatter for one SalesSubDetails,
                // which writes the code, invoice, sale detail code, product item name and barcode.
                // The list method of the same name is not a candidate, because the receiver is one
                // item. With id "S1" and code 5, Details starts "S1 Record id:5".
                listofuseractivitylog.AddRange(salessublinedetailslist.Select(citem => new UserLogActivity
                {
                    UserName = username,
                    Action = Enum.GetName(typeof(LogAction), logaction).SeparateCamelCase(" "),
                    BranchCode = branchcode,
                    Details =!string.IsNullOrWhiteSpace(superuserid)? string.Format("{0} {1}",superuserid,citem.SalesSubLineLogDetails()): citem.SalesSubLineLogDetails(),
                    Reason = _reasontext,
                    ScreenName = _screenname
                }).ToList());
            }
            if (listofuseractivitylog != null && listofuseractivitylog.Count > 0)
            {
                return listofuseractivitylog;
            }
            return null;
        }

        /// <summary>
        /// Log: Product Combo Allocation
        /// </summary>
        /// <param name="productcomboallocation"></param>
        /// <param name="logaction"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static List<UserLogActivity> ProductComboLogDetails(this List<ProductComboAllocation> productcomboallocation, LogAction logaction, string reasonText, string username, string branchcode = "", string screenname = "")
        {
            // Stays empty for null or empty input.
            List<UserLogActivity> listofuseractivitylog = new List<UserLogActivity>();

            var _reasontext = reasonText;
            var _screenname = screenname;

            GlobalEnumerationSettings.GlobalReasonType reason;
            if (Enum.TryParse(_reasontext, out reason))
            {
                _reasontext = Enum.GetName(typeof(GlobalEnumerationSettings.GlobalReasonType), reason).SeparateCamelCase(" ");
            }

            GlobalEnumerationSettings.ScreenType screentype;
            if (Enum.TryParse(screenname, out screentype))
            {
                _screenname = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screentype).SeparateCamelCase(" ");
            }

            if (productcomboallocation != null && productcomboallocation.Count > 0)
            {
                // Details comes from ProductComboAllocationLogDetails, which writes the combo
                // code, parent code, combo barcode, short name, parent barcode and parent segment
                // code. A null element throws there when its ComboCode is read.
                listofuseractivitylog.AddRange(productcomboallocation.Select(citem => new UserLogActivity
                {
                    UserName = username,
                    Action = Enum.GetName(typeof(LogAction), logaction).SeparateCamelCase(" "),
                    BranchCode = branchcode,
                    Details = citem.ProductComboAllocationLogDetails(),
                    Reason = _reasontext,
                    ScreenName = _screenname
                }).ToList());
                if (listofuseractivitylog != null && listofuseractivitylog.Count > 0)
                {
                    return listofuseractivitylog;
                }
            }
            // Null for a null or empty list. The result count always equals the input count, so a
            // non-empty list returns from inside the block.
            return null;

        }


        internal static string ProductRefGroupLogDetails(this ValsaVex.Inventory.Data.RefProductGroup productrefgroup)
        {
            // Each value is followed by PaddingRightSpace3 to set it apart from the next field,
            // and all fields share one string. A null value prints as nothing after its label,
            // because AppendFormat writes null arguments as empty text.
            StringBuilder sbdetails = new StringBuilder();
            // With GroupId 7, ProdGroup "Hats" and Cat0 "Top", the text is "Record id: 7 " then
            // the padding, then "Product Group: Hats " then the padding, then "Product Category:
            // Top " then the padding. A null productrefgroup throws a NullReferenceException on
            // this line.
            sbdetails.AppendFormat("Record id: {0} {1}", productrefgroup.GroupId, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Group: {0} {1}", productrefgroup.ProdGroup, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Category: {0} {1}", productrefgroup.Cat0, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// Writes Code as the record id, then GroupID, GroupName and ProductItemBarCode, each
        /// followed by the padding. A null argument throws when Code is read.
        /// </summary>
        internal static string ProductItemGroupallocationLogdetails(this ValsaVex.Maintenance.Data.ProductItemGroupInclude productitemgroupinclude)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", productitemgroupinclude.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Group Code: {0} {1}", productitemgroupinclude.GroupID, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Group Name: {0} {1}", productitemgroupinclude.GroupName, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Item Barcode: {0} {1}", productitemgroupinclude.ProductItemBarCode, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// Writes the group code and description, then seven permission flags, each as "Yes" or
        /// "No".
        /// </summary>
        internal static string UserGroupLogDetails(this UserGrp usergroup)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", usergroup.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Group Description: {0} {1}", usergroup.GroupDescription, GlobalEnumerationSettings.PaddingRightSpace3);
            // The boolean permission flags are written as "Yes" or "No" rather than True or False.
            sbdetails.AppendFormat("Group Visible: {0} {1}", usergroup.IsGroupVisible ? "Yes" : "No", GlobalEnumerationSettings.PaddingRightSpace3);
            // The "Returns:" label has no space before its value, so true gives "Returns:Yes "
            // followed by the padding.
            sbdetails.AppendFormat("Returns:{0} {1}", usergroup.Returns ? "Yes" : "No", GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Sales: {0} {1}", usergroup.Sales ? "Yes" : "No", GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Date Change: {0} {1}",usergroup.SalesDateChange? "Yes" : "No", GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Stock: {0} {1}",usergroup.Stock ? "Yes" : "No", GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Stock Edit: {0} {1}", usergroup.StockEdit ? "Yes" : "No", GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Stock Price: {0} {1}", usergroup.StockPrice ? "Yes" : "No", GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// Writes the code, name, description and CreatedBy of one product item group, each
        /// followed by the padding.
        /// </summary>
        internal static string ProductItemGroupLogDetails(this ValsaVex.Maintenance.Data.ProductItemGroup productitemgroup)
        {

            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", productitemgroup.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Group Name: {0} {1}", productitemgroup.GroupName, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Group Description: {0} {1}", productitemgroup.GroupDescription, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Created By: {0} {1}", productitemgroup.CreatedBy, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// Writes the include's code and its two barcodes.
        /// </summary>
        internal static string ProductStandardItemLogDetails(this ValsaVex.Maintenance.Data.ProductItemsIncludes productstandarditem)
        {
            StringBuilder sbstandard = new StringBuilder();
            sbstandard.AppendFormat("Record id: {0} {1}", productstandarditem.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            // These two labels end without a colon, so a barcode B1 appears as "Standard Catalogue
            // Barcode B1 " followed by the padding.
            sbstandard.AppendFormat("Standard Catalogue Barcode {0} {1}", productstandarditem.CatalogueBarcode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbstandard.AppendFormat("Standard Item Barcode {0} {1}", productstandarditem.ProductItemBarCode, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbstandard.ToString();

        }

        /// <summary>
        /// Public like the docket category formatters. Writes the id, the cash drawer flag, the
        /// printer identification and the printer name.
        /// </summary>
        public static string DocketPrintConfigurationSettings(this DocketPrinterConfiguration printconfiguration)
        {
            StringBuilder sbconfigSettings = new StringBuilder();

            sbconfigSettings.AppendFormat("Record id: {0} {1}", printconfiguration.ID, GlobalEnumerationSettings.PaddingRightSpace3);
            // The boolean flag is written as "Yes" or "No".
            sbconfigSettings.AppendFormat("Cash Drawer Open: {0} {1}", printconfiguration.IsCashDrawerOpen ? "Yes" : "No", GlobalEnumerationSettings.PaddingRightSpace3);
            sbconfigSettings.AppendFormat("Printer identification: {0} {1}", printconfiguration.PrinterIdentification, GlobalEnumerationSettings.PaddingRightSpace3);
            sbconfigSettings.AppendFormat("Printer Name: {0} {1}", printconfiguration.PrinterName, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbconfigSettings.ToString();
        }

        /// <summary>
        /// DocketCategorylogDetails calls this for each category's Details.
        /// </summary>
        public static string DocketPrintCategoryConfiguration(this DocketPrinterCategoryConfiguration printcategoryconfiguration)
        {
            StringBuilder sbconfigCagSettings = new StringBuilder();
            sbconfigCagSettings.AppendFormat("Record id: {0} {1}", printcategoryconfiguration.ID, GlobalEnumerationSettings.PaddingRightSpace3);
            sbconfigCagSettings.AppendFormat("Category Name: {0} {1}", printcategoryconfiguration.CategoryName, GlobalEnumerationSettings.PaddingRightSpace3);
            // No space follows "Configiuration id:", so configuration id 4 reads "Configiuration
            // id:4 " followed by the padding.
            sbconfigCagSettings.AppendFormat("Configiuration id:{0} {1}", printcategoryconfiguration.ConfigurationID, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbconfigCagSettings.ToString();
        }

        /// <summary>
        /// DocketSubCategorylogDetails calls this for each sub-category's Details.
        /// </summary>
        public static string DocketPrintSubCategorySettings(this DocketPrinterSubCategoryConfiguration printsubconfiguration)
        {
            StringBuilder sbconfigsub = new StringBuilder();
            // This label has two spaces after the colon, so id 9 reads "Record id:  9 ", one space
            // wider than in the other formatters.
            sbconfigsub.AppendFormat("Record id:  {0} {1}", printsubconfiguration.ID, GlobalEnumerationSettings.PaddingRightSpace3);
            sbconfigsub.AppendFormat("Sub Category Name: {0} {1}", printsubconfiguration.SubCategoryName, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbconfigsub.ToString();
        }

        /// <summary>
        /// Writes the code, barcode, description, sale price, GST and image flag of one product
        /// item.
        /// </summary>
        internal static string ProductItemLogDetails(this ValsaVex.Maintenance.Data.ProductItem productItemdataobject)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", productItemdataobject.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Item Barcode : {0} {1}", productItemdataobject.ItemBarcode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Item Description : {0} {1}", productItemdataobject.ItemDescription, GlobalEnumerationSettings.PaddingRightSpace3);
            // ItemSalePrice and ItemGST use the default formatting of their type under the current
            // culture, not the "#.00" form of the product and combo formatters.
            sbdetails.AppendFormat("Item Saleprice id: {0} {1}", productItemdataobject.ItemSalePrice, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Item GST: {0} {1}", productItemdataobject.ItemGST, GlobalEnumerationSettings.PaddingRightSpace3);
            // The image flag is written as "Yes" or "No".
            sbdetails.AppendFormat("Item Image Available: {0} {1}", productItemdataobject.ItemImageAvailable ? "Yes" : "No", GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// ProductPropertyCategoryLogDetails calls this per category. It writes the code, category
        /// name, property name and parent code.
        /// </summary>
        public static string ProductVariantLogDetails(this ProductPropertyCategoryList dbpropertysubcategoryobject)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", dbpropertysubcategoryobject.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Category Name: {0} {1}", dbpropertysubcategoryobject.CategoryName, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Property Name: {0} {1}", dbpropertysubcategoryobject.PropertyName, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Property Parent Code: {0} {1}", dbpropertysubcategoryobject.PropertyParentCode, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();

        }

        /// <summary>
        /// The ProductPropertySubAllocation list builder calls this per item. The record id is
        /// SubAllocationCode, the same key the delete summary for this type records.
        /// </summary>
        public static string ProductPropertySubLogDetails(this ProductPropertySubAllocation productpropertysuballocation)
        {

            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", productpropertysuballocation.SubAllocationCode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Property Allocation id: {0} {1}", productpropertysuballocation.PropertyAllocationId, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Sub Value Allocation: {0} {1}", productpropertysuballocation.SubvalueAllocated, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Parent Barcode: {0} {1}", productpropertysuballocation.ParentBarCode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Category Name: {0} {1}", productpropertysuballocation.CategoryName, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Segment Code: {0} {1}", productpropertysuballocation.SegmentationCode, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// Writes only the code and short name of a PropertyCategory.
        /// </summary>
        public static string ProductPropertyValueLogDetails(this PropertyCategory currentPropertyValueObject)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", currentPropertyValueObject.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Short Name: {0} {1}", currentPropertyValueObject.ShortName, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// Writes the catalogue entry's id, barcode, type, supplier product code, description,
        /// supplier name, master category and sale price.
        /// </summary>
        public static string ProductCatalogueLogDetails(this ValsaVex.Inventory.Data.AccTypeList productcatalogueentry)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", productcatalogueentry.Id, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Barcode: {0} {1}", productcatalogueentry.AccBarcode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Type id: {0} {1}", productcatalogueentry.Type, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Supplier Product Code: {0} {1}", productcatalogueentry.SupProdCode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Description: {0} {1}", productcatalogueentry.Description, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Supplier Name: {0} {1}", productcatalogueentry.SupName, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Master Category: {0} {1}", productcatalogueentry.Cat0, GlobalEnumerationSettings.PaddingRightSpace3);
            // AccSalePrice uses default formatting here, whereas ProductLogDetails writes the same
            // field with "#.00", so one price can read differently in the two texts.
            sbdetails.AppendFormat("Sale price: {0} {1}", productcatalogueentry.AccSalePrice, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }
        /// <summary>
        /// ProductComboLogDetails calls this for allocation entries. ComboCode is the record id and
        /// is also the key the matching delete summary records.
        /// </summary>
        public static string ProductComboAllocationLogDetails(this ProductComboAllocation productcomboallocation)
        {

            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", productcomboallocation.ComboCode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Parent Code: {0} {1}", productcomboallocation.ComboParentCode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Combo Product Bar Code: {0} {1}", productcomboallocation.ComboProductBarCode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Short Name: {0} {1}", productcomboallocation.ComboShortName, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Parent Barcode: {0} {1}", productcomboallocation.ParentBarCode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Parent Segment Code: {0} {1}", productcomboallocation.ParentSegmentCode, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();

        }

        /// <summary>
        /// ProductBarcodeLogDetails calls this per allocation. It writes the code, category name
        /// and barcode.
        /// </summary>
        public static string ProductBarcodeCategoryAllocationLogDetails(this ProductBarcodeAllocation productbarcodeallocationentry)
        {

            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", productbarcodeallocationentry.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Cateory Name : {0} {1}", productbarcodeallocationentry.CategoryName, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Barcode : {0} {1}", productbarcodeallocationentry.BarCode, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();

        }
        /// <summary>
        /// Formats one ProductPropertyCombo. ProductPropertyComboLogDetails calls it per item, and
        /// ComboId is the key the matching delete summary records.
        /// </summary>
        public static string ProductComboLogDetails(this ProductPropertyCombo productpropertycombo)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", productpropertycombo.ComboId, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Combo Barcode: {0} {1}", productpropertycombo.ComboProductBarcode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Parent segmentcode: {0} {1}", productpropertycombo.ParentSegmentCode, GlobalEnumerationSettings.PaddingRightSpace3);
            // ProductComboCategoryList goes to AppendFormat as it is, so its text is whatever its
            // ToString returns.
            sbdetails.AppendFormat("Combo Category list: {0} {1}", productpropertycombo.ProductComboCategoryList, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Parent Barcode: {0} {1}", productpropertycombo.ProductParentBarcode, GlobalEnumerationSettings.PaddingRightSpace3);
            // The "#.00" format always shows two decimals but drops a zero integer part. 12.5
            // gives "12.50", 0.75 gives ".75", 0 gives ".00", and 3.456 rounds to "3.46". The
            // decimal separator follows the current culture.
            sbdetails.AppendFormat("Retail Price: {0} {1}", productpropertycombo.RetailPrice.ToString("#.00"), GlobalEnumerationSettings.PaddingRightSpace3);
            // TaxAmount follows the same "#.00" rule as RetailPrice, so a zero tax reads ".00".
            sbdetails.AppendFormat("Tax Amount: {0} {1}", productpropertycombo.TaxAmount.ToString("#.00"), GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// A plain static method rather than an extension. The ProductProfileLogDetail list builder
        /// calls it for each profile.
        /// </summary>
        public static string ProductProfileLogDetail(AccTypeProfile pprofile)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Profile id: {0} {1}", pprofile.Id, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Profile Product Type: {0} {1}", pprofile.AccType, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Profile Profile Id: {0} {1}", pprofile.BranchProfileID, GlobalEnumerationSettings.PaddingRightSpace3);
            // Discontinued is written with its default formatting, not with the "Yes"/"No" wording
            // the other formatters use for flags.
            sbdetails.AppendFormat("Profile Discontinued: {0} {1}", pprofile.Discontinued, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Profile Maximum Stock: {0} {1}", pprofile.MaxStock, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Profile Minimum Stock: {0} {1}", pprofile.MinStock, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// A plain static method that UserRepresentativeDetailLog calls for each representative.
        /// </summary>
        public static string SalesRepresentativeDetailLog(SalesRepList repsingle)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", repsingle.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Name : {0} {1}", repsingle.Name, GlobalEnumerationSettings.PaddingRightSpace3);
            // The PCode field is written under the "Branch Code" label.
            sbdetails.AppendFormat("Branch Code: {0} {1}",repsingle.PCode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Xero Employee id: {0} {1}", repsingle.XeroEmployeeID, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// Writes the master category's id and description.
        /// </summary>
        internal static string MasterCategoryLogDetails(this ValsaVex.Maintenance.Data.AccCat0 productmasterentry)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", productmasterentry.ID, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Master Category name: {0} {1}", productmasterentry.Description, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// Writes the user's record id, user id, full name and user type.
        /// </summary>
        public static string UserLogDetails(this Usr userdetails)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", userdetails.Id, GlobalEnumerationSettings.PaddingRightSpace3);
            // Id and UId are written as they are; only the name and type fields are checked for
            // blanks.
            sbdetails.AppendFormat("User id: {0} {1}", userdetails.UId, GlobalEnumerationSettings.PaddingRightSpace3);
            // The first name and surname are joined with one space, and a blank part becomes "".
            // FNa blank with Sur "Lee" gives " Lee", and both blank gives a single space.
            sbdetails.AppendFormat("User Full Name: {0} {1}", (string.IsNullOrWhiteSpace(userdetails.FNa) ? "" : userdetails.FNa) + " " + (string.IsNullOrWhiteSpace(userdetails.Sur) ? "" : userdetails.Sur), GlobalEnumerationSettings.PaddingRightSpace3);
            // A null or white-space UTy is written as "", so the label is followed only by a space
            // and the padding.
            sbdetails.AppendFormat("User Type: {0} {1}", string.IsNullOrWhiteSpace(userdetails.UTy) ? "" : userdetails.UTy, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();

        }
        /// <summary>
        /// A plain static method that SaleComboItemLogDetails calls for each combo item.
        /// </summary>
        public static string ComboItemLogDetails(SaleComboItem comboItem)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", comboItem.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Category Name: {0} {1}", comboItem.CategoryName, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Header Code: {0} {1}", comboItem.ComboHeaderCode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Combo Short Name: {0} {1}", comboItem.ComboShortName, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Invoice Number: {0} {1}", comboItem.InvoiceNumber, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Segment Code: {0} {1}", comboItem.SegmentCode, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// Writes one pay type's settings, including its gateway, surcharge and pinpad fields.
        /// </summary>
        public static string PayTypeLogDetails(this PayTypes paytypeentry)
        {
            StringBuilder sbpaydetails = new StringBuilder();
            sbpaydetails.AppendFormat("Record id: {0} {1}", paytypeentry.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sbpaydetails.AppendFormat("Pay Type Name: {0} {1}", paytypeentry.PayType, GlobalEnumerationSettings.PaddingRightSpace3);
            // The credit card group flag is written as "Yes" or "No".
            sbpaydetails.AppendFormat("Pay Type Credit Card Group:{0} {1}", paytypeentry.CreditCardGroup ? "Yes" : "No", GlobalEnumerationSettings.PaddingRightSpace3);
            // The Eftpos field is written raw under the "Gateway Type" label, while the provider
            // id below is turned into a gateway name.
            sbpaydetails.AppendFormat("Pay Type Gateway Type:{0} {1}",paytypeentry.Eftpos, GlobalEnumerationSettings.PaddingRightSpace3);
            EFTPOSType eftpostype;
            // EnumHelper.TryConvert decides whether the provider id maps to EFTPOSType. When it
            // does not, the gateway name is written as "0", whereas SalePayLogDetails writes the
            // raw id in that case.
            bool result =EnumHelper.TryConvert(paytypeentry.PaymentProviderId, out eftpostype);
            sbpaydetails.AppendFormat("Pay Type gateway Name:{0} {1}",result? eftpostype.ToString():"0", GlobalEnumerationSettings.PaddingRightSpace3);
            // Surcharge type and rate use the default formatting of their types.
            sbpaydetails.AppendFormat("Pay Type Surcharge Type:{0} {1}", paytypeentry.SurchargeType, GlobalEnumerationSettings.PaddingRightSpace3);
            sbpaydetails.AppendFormat("Pay Type Surcharge Rate:{0} {1}", paytypeentry.SurchargeRate, GlobalEnumerationSettings.PaddingRightSpace3);
            // The pinpad flag is written as "Yes" or "No".
            sbpaydetails.AppendFormat("Pay Type Internal Pinpad Enabled :{0} {1}", paytypeentry.PinpadInternalPrinterEnable?"Yes":"No", GlobalEnumerationSettings.PaddingRightSpace3);
            return sbpaydetails.ToString();
        }

        /// <summary>
        /// A plain static method taking one resource header. It writes the header's id,
        /// description, name, type and colour.
        /// </summary>
        public static string ResourceHeaderLogDetails(ValsaVex.Booking.Data.TblResourceHeader resourceheader)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", resourceheader.ResoruceHeaderID, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Resource Description: {0} {1}", resourceheader.ResourceHeaderDescription, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Resource Header Name:{0} {1}", resourceheader.ResourceHeaderName, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Resource Type:{0} {1}", resourceheader.ResourceType, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Resource Colour:{0} {1}", resourceheader.ResourceColour, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// A plain static method that ResourceItemLogDetails on a list calls for each resource.
        /// </summary>
        public static string ResourceItemLogDetails(ValsaVex.Booking.TblResource resourceitem)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", resourceitem.ResourceID, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Resource Name: {0} {1}", resourceitem.ResourceName, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Resource Description:{0} {1}", resourceitem.ResourceDescription, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Resource Category id:{0} {1}", resourceitem.ResourceCatID, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// Writes one combo header of a sale, including its invoice, barcodes, prices, sale detail
        /// code and segment code.
        /// </summary>
        public static string SalesComboHeaderLogDetails(this SalesComboHeader salescomboheaderitem)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", salescomboheaderitem.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Invoice Number: {0} {1}", salescomboheaderitem.InvoiceNumber, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Item Barcode: {0} {1}", salescomboheaderitem.ItemBarcode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Parent Barcode: {0} {1}", salescomboheaderitem.ItemParentBarCode, GlobalEnumerationSettings.PaddingRightSpace3);
            // RetailPrice and TaxAmount use default formatting here, unlike the "#.00" used for
            // ProductPropertyCombo prices.
            sbdetails.AppendFormat("Retail Price: {0} {1}", salescomboheaderitem.RetailPrice, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Salesdetails Code id: {0} {1}", salescomboheaderitem.SaleDetailCode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Tax  Amount: {0} {1}", salescomboheaderitem.TaxAmount, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Segment Code: {0} {1}", salescomboheaderitem.SegmentCode, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }
        /// <summary>
        /// Writes eight labelled supplier fields, from the code through to the supplier type, each
        /// followed by the padding.
        /// </summary>
        internal static string SupplierLogDetails(this ValsaVex.CardFile.Data.Suppliers supplier)
        {
            StringBuilder sbsupplier = new StringBuilder();
            sbsupplier.AppendFormat("Record id: {0} {1}", supplier.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sbsupplier.AppendFormat("Name: {0} {1}", supplier.Name, GlobalEnumerationSettings.PaddingRightSpace3);
            sbsupplier.AppendFormat("Phone: {0} {1}", supplier.Phone, GlobalEnumerationSettings.PaddingRightSpace3);
            sbsupplier.AppendFormat("PostCode: {0} {1}", supplier.Post, GlobalEnumerationSettings.PaddingRightSpace3);
            sbsupplier.AppendFormat("Address: {0} {1}", supplier.Address, GlobalEnumerationSettings.PaddingRightSpace3);
            sbsupplier.AppendFormat("Email: {0} {1}", supplier.Email, GlobalEnumerationSettings.PaddingRightSpace3);
            sbsupplier.AppendFormat("Master Billing : {0} {1}", supplier.Name, GlobalEnumerationSettings.PaddingRightSpace3);
            sbsupplier.AppendFormat("Supplier Type: {0} {1}", supplier.SupplierType, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbsupplier.ToString();
        }

        /// <summary>
        /// SalesSubLineLogDetails on a list calls this for each sub-line.
        /// </summary>
        public static string SalesSubLineLogDetails(this SalesSubDetails salessublineitem)
        {
            StringBuilder sbdetails = new StringBuilder();
            // These labels put no space between the colon and the value, so code 5 reads "Record
            // id:5 " followed by the padding.
            sbdetails.AppendFormat("Record id:{0} {1}", salessublineitem.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Invoice number :{0} {1}", salessublineitem.InvoiceNumber, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Sale Detail Code :{0} {1}", salessublineitem.SaleDetailCode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Item Name:{0} {1}", salessublineitem.ProductItemName, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Barcode :{0} {1}", salessublineitem.ProductBarcode, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// SalesDetailsDocketPrintLogDetails calls this per line. It writes one sale line with its
        /// invoice, branch, product, supplier, till, reconcile, price, discount and refund fields.
        /// </summary>
        public static string SaleDetailLogDetails(this SaleDetails saledetailsentry)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", saledetailsentry.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Invoice Number : {0} {1}", saledetailsentry.Invoice, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Branch Code : {0} {1}", saledetailsentry.BranchCode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Description: {0} {1}", saledetailsentry.AccDesc, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Barcode: {0} {1}", saledetailsentry.AccBarcode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Supplier: {0} {1}", saledetailsentry.Supplier, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Till Number: {0} {1}", saledetailsentry.Tillid, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Reconcile Master Code: {0} {1}", saledetailsentry.RecMasterCode, GlobalEnumerationSettings.PaddingRightSpace3);
            // SalePrice and Discount use their default formatting, so their decimals and separator
            // depend on the stored value and the current culture.
            sbdetails.AppendFormat("Sale Price : {0} {1}", saledetailsentry.SalePrice, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Discount Amount: {0} {1}", saledetailsentry.Discount, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Refund Record Number: {0} {1}", saledetailsentry.RfndCode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Refund Invoice: {0} {1}", saledetailsentry.RfndInvoice, GlobalEnumerationSettings.PaddingRightSpace3);
            // A null IsDocketPrinted counts as not printed, so only an explicit true gives "Yes".
            string isprinted= (saledetailsentry.IsDocketPrinted ?? false)==true? "Yes" : "No";
            // isprinted is always "Yes" or "No", so this line is never empty.
            sbdetails.AppendFormat("Docket Print: {0} {1}", isprinted, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }
        /// <summary>
        /// Writes one product's identity, category, supplier, price and extra-group fields.
        /// </summary>
        public static string ProductLogDetails(this ValsaVex.Inventory.Data.AccTypeList productInformation)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", productInformation.Id, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Description: {0} {1}", productInformation.Description, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Type: {0} {1}", productInformation.Type, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Master Category: {0} {1}", productInformation.Cat0, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Barcode: {0} {1}", productInformation.AccBarcode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Supplier: {0} {1}", productInformation.SupName, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Supplier Code: {0} {1}", productInformation.SupProdCode, GlobalEnumerationSettings.PaddingRightSpace3);
            // Same "#.00" rule as the combo prices: a zero purchase price or zero minimum RRP
            // reads ".00", and a value under one loses its leading zero.
            sbdetails.AppendFormat("Product Sales Price: {0} {1}", productInformation.AccSalePrice.ToString("#.00"), GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Purchase Price: {0} {1}", productInformation.AccPurchPrice.ToString("#.00"), GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Priduct Minimum RRP: {0} {1}", productInformation.MinRrp.ToString("#.00"), GlobalEnumerationSettings.PaddingRightSpace3);
            // The standard-items flag is written as "Yes" or "No".
            sbdetails.AppendFormat("Product Standeard Item Available: {0} {1}", productInformation.IsStandeardItemsAvailable ? "Yes" : "No", GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Extra Item Group Name: {0} {1}", productInformation.ExtraGroupName, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// Writes one sale header: code, invoice, branch, date, sales rep, location, totals, till
        /// and reconcile code.
        /// </summary>
        public static string SaleControlHeaderLogDetails(this SaleControl currentSaleheader)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Record id: {0} {1}", currentSaleheader.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Invoice Number : {0} {1}", currentSaleheader.Invoice, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Branch Code: {0} {1}", currentSaleheader.BranchCode.ToString(), GlobalEnumerationSettings.PaddingRightSpace3);
            // DateTime.ToString() with no format uses the current culture, so the same sale date
            // reads differently on machines with other regional settings.
            sbdetails.AppendFormat("Sale Date: {0} {1}", currentSaleheader.SaleDate.ToString(), GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Sale Representative : {0} {1}", currentSaleheader.SalesRep, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Sale Location: {0} {1}", currentSaleheader.SaleLocation, GlobalEnumerationSettings.PaddingRightSpace3);
            // The two totals use ToString with no format, so their decimals and separator follow
            // the current culture, unlike the "#.00" product prices.
            sbdetails.AppendFormat("Sale Total: {0} {1}", currentSaleheader.TotalSalePrice.ToString(), GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Sale Total Payment: {0} {1}", currentSaleheader.TotalPaymentAmount.ToString(), GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Till Number: {0} {1}", currentSaleheader.Tillid, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Reconcile Master Code: {0} {1}", currentSaleheader.RecMasterCode, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }

        /// <summary>
        /// Writes one payment. The TxnRef and card-digits lines appear only in some cases, so two
        /// payments can produce texts with different line sets.
        /// </summary>
        public static string SalePayLogDetails(this SalePay salePayEntry)
        {
            StringBuilder sbdetails = new StringBuilder();

            sbdetails.AppendFormat("Record id: {0} {1}", salePayEntry.Id, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Invoice Number: {0} {1}", salePayEntry.Invoice, GlobalEnumerationSettings.PaddingRightSpace3);
            // The SaleLocation field is written under the "Branch Name" label.
            sbdetails.AppendFormat("Branch Name: {0} {1}", salePayEntry.SaleLocation, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Payment Type: {0} {1}", salePayEntry.PayType, GlobalEnumerationSettings.PaddingRightSpace3);
            EFTPOSType result;
            // Enum.TryParse also accepts a numeric string, so a numeric provider id parses even
            // when no EFTPOSType member has that value; it then prints as the bare number and
            // still counts as valid. Only text that is neither a member name nor a number falls
            // back to the raw id.
            bool isvalid = Enum.TryParse(salePayEntry.PaymentProviderId.ToString(), out result);
            sbdetails.AppendFormat("Payment Gateway Name:{0} {1}", isvalid?result.ToString(): salePayEntry.PaymentProviderId.ToString(), GlobalEnumerationSettings.PaddingRightSpace3);
            // The transaction reference is written only when the provider id parsed. When it did
            // not, the TxnRef label is left out entirely rather than printed empty.
            if (isvalid)
            {
                // This format and the next one put the padding straight after the value and then a
                // trailing space, unlike the "{0} {1}" used for the other fields.
                sbdetails.AppendFormat("TxnRef: {0}{1} ", salePayEntry.DPSTextReferenace, GlobalEnumerationSettings.PaddingRightSpace3);
            }
            sbdetails.AppendFormat("Reference: {0}{1} ", salePayEntry.Referenace, GlobalEnumerationSettings.PaddingRightSpace3);
            // Payment and tender amounts use the default formatting of their types.
            sbdetails.AppendFormat("Payment Amount: {0} {1}", salePayEntry.PayAmt, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Tender Amount: {0} {1}", salePayEntry.Tender, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Reconciliation Master Code: {0} {1}", salePayEntry.ReconcileMasterRecord, GlobalEnumerationSettings.PaddingRightSpace3);
            // The card digits line appears only when digits are present, so entries without them
            // omit the label entirely.
            if(!string.IsNullOrWhiteSpace(salePayEntry.CreditCardLastDigits))
            {
                sbdetails.AppendFormat("Credit Card Last Digits: {0} {1}", salePayEntry.CreditCardLastDigits, GlobalEnumerationSettings.PaddingRightSpace3);
            }
            
            return sbdetails.ToString();
        }

        /// <summary>
        /// Writes the fields a payment device returned for one transaction, from authorisation code
        /// to product version. Only CustomerData is checked for blanks.
        /// </summary>
        public static string PaymentDeviceInformationLog(this ValsaVex.Publicmodels.PublicModelInformation.PaymentDeviceDetails devicedetails)
        {
            StringBuilder sbdetails = new StringBuilder();
            sbdetails.AppendFormat("Authorisation Code : {0} {1}", devicedetails.AuthorisationCode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Action : {0} {1}", devicedetails.Action, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Card Type : {0} {1}", devicedetails.CardType, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Issuer Action Code : {0} {1}", devicedetails.IssuerActionCode, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Received Registration Number : {0} {1}", devicedetails.ReceivedRegistrationNumber, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Transaction Reference : {0} {1}", devicedetails.TransactionReference, GlobalEnumerationSettings.PaddingRightSpace3);
            // A null or white-space CustomerData prints as "", while the other device fields print
            // as they are.
            sbdetails.AppendFormat("ETC : {0} {1}", !string.IsNullOrWhiteSpace(devicedetails.CustomerData) ? devicedetails.CustomerData : "", GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Name : {0} {1}", devicedetails.ProductName, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Vendor: {0} {1}", devicedetails.ProductVendor, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Product Version : {0} {1}", devicedetails.ProductVersion, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();
        }
        /// <summary>
        /// Writes one customer's code, name, email, mobile, address, country and notes.
        /// </summary>
        public static string CustomerLogDetails(this Customers customerentry)
        {
            StringBuilder sbdetails = new StringBuilder();
            // Name and Surname are joined with nothing between them, so "Ann" and "Lee" give
            // "AnnLee". A null or white-space part becomes "", so a missing surname leaves just
            // the first name.
            string customername = (string.IsNullOrWhiteSpace(customerentry.Name) ? "" : customerentry.Name) + (string.IsNullOrWhiteSpace(customerentry.Surname) ? "" : customerentry.Surname);
            sbdetails.AppendFormat("Record id: {0} {1}", customerentry.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Customer Full Name: {0} {1}", customername, GlobalEnumerationSettings.PaddingRightSpace3);
            // Email and mobile, like country and notes below, print as "" when null or white
            // space.
            sbdetails.AppendFormat("Email: {0} {1}", string.IsNullOrWhiteSpace(customerentry.CoEmail) ? "" : customerentry.CoEmail, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Mobile: {0} {1}", string.IsNullOrWhiteSpace(customerentry.CustMob) ? "" : customerentry.CustMob, GlobalEnumerationSettings.PaddingRightSpace3);
            // The address parts are joined in the order Add, Sub, State, PCode with no separator,
            // and each blank part is dropped as "".
            string customeraddress = (string.IsNullOrWhiteSpace(customerentry.Add) ? "" : customerentry.Add) + (string.IsNullOrWhiteSpace(customerentry.Sub) ? "" : customerentry.Sub) + (string.IsNullOrWhiteSpace(customerentry.State) ? "" : customerentry.State) + (string.IsNullOrWhiteSpace(customerentry.PCode) ? "" : customerentry.PCode);
            // Because the parts join with no separator, Add "A" and Sub "B" with State and PCode
            // blank give "AB".
            sbdetails.AppendFormat("Address: {0} {1}", customeraddress, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Country: {0} {1}", string.IsNullOrWhiteSpace(customerentry.Country) ? "" : customerentry.Country, GlobalEnumerationSettings.PaddingRightSpace3);
            sbdetails.AppendFormat("Notes: {0} {1}", string.IsNullOrWhiteSpace(customerentry.Notes) ? "" : customerentry.Notes, GlobalEnumerationSettings.PaddingRightSpace3);
            return sbdetails.ToString();

        }
        /// <summary>
        /// Log enetry file
        /// </summary>
        /// <param name="action"></param>
        /// <param name="screenname"></param>
        /// <param name="details"></param>
        /// <param name="reason"></param>
        /// <param name="username"></param>
        /// <param name="branchcode"></param>
        public static LogFile LogEntryAction(this LogAction action, string screenname, string details, GlobalEnumerationSettings.GlobalReasonType reason, string username, string branchcode = "", string superuserid= "")
        {
            // The reason arrives here already as the enum, so it is always converted. The list
            // builders above take it as text and convert it only when it parses.
            string actiontofilelog = Enum.GetName(typeof(LogAction), action).SeparateCamelCase(" ");
            // Enum.GetName returns null when reason holds a value with no named member, such as a
            // cast integer.
            string reasontofilelog = Enum.GetName(typeof(GlobalEnumerationSettings.GlobalReasonType), reason).SeparateCamelCase(" ");
            string screennametext = screenname;

            GlobalEnumerationSettings.ScreenType screentype;
            // screenname may be a ScreenType member name, which becomes display text, or free
            // text, which is used unchanged.
            if (Enum.TryParse(screenname, out screentype))
            {
                screennametext = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screentype).SeparateCamelCase(" ");
            }


            // A null or white-space user or branch is stored as "", so User and Branch are never
            // null in the entry.
            bool isusername = !string.IsNullOrWhiteSpace(username);
            bool isbranch = !string.IsNullOrWhiteSpace(branchcode);
            // A null or white-space superuserid becomes "", so only a real id adds the prefix.
            var superusername = !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty;
            // Details always has the form "{prefix} {details}". With superuser "S1" and details
            // "Record id: 7" it is "Superuser: S1 Record id: 7"; without a superuser it is "
            // Record id: 7" with a leading space, unlike the ScreenType overload. details must not
            // be null, because Trim is called on it, and Trim also strips leading and trailing
            // white space from the detail text.
            var log = new LogFile()
            {
                Action = actiontofilelog,
                Screen = screennametext,
                Details =string.Format("{0} {1}", !string.IsNullOrWhiteSpace(superusername) ? string.Format("{0}",string.Format("Superuser: {0}",superusername)): "",details.Trim()),
                Reason = reasontofilelog,
                EntryDate = DateTime.Now,
                User = isusername ? username : "",
                Branch = isbranch ? branchcode : ""
            };
            // EntryDate is the time this entry is built, not the time the logged action happened.
            return log;
        }
        /// <summary>
        /// Builds one LogFile from an action, a ScreenType and a detail string. User and Branch
        /// become "" when blank, as in the string overload.
        /// </summary>
        public static LogFile LogEntryAction(this LogAction action, GlobalEnumerationSettings.ScreenType screenname, string details, GlobalEnumerationSettings.GlobalReasonType reason, string username, string branchcode = "", string superuserid="")
        {
            string actiontofilelog = Enum.GetName(typeof(LogAction), action).SeparateCamelCase(" ");
            // The screen arrives as the enum here, so it is always converted, unlike the string
            // overload above.
            string screennametext = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screenname).SeparateCamelCase(" ");
            string reasontofilelog = Enum.GetName(typeof(GlobalEnumerationSettings.GlobalReasonType), reason).SeparateCamelCase(" ");
            bool isusername = !string.IsNullOrWhiteSpace(username);
            bool isbranch = !string.IsNullOrWhiteSpace(branchcode);
            // White space in superuserid counts as absent, as in the string overload.
            var superusername =!string.IsNullOrWhiteSpace(superuserid)?superuserid: string.Empty;
            // Without a superuser, Details is just the trimmed text with no leading space; with
            // "S1" it is "Superuser: S1 " followed by the text. A null details throws from Trim in
            // either branch.
            var log = new LogFile()
            {
                Action = actiontofilelog,
                Screen = screennametext,
                Details = !string.IsNullOrWhiteSpace(superusername) ? string.Format("Superuser: {0} {1}",superusername,details.Trim()) : details.Trim(),
                Reason = reasontofilelog,
                EntryDate = DateTime.Now,
                User = isusername ? username : "",
                Branch = isbranch ? branchcode : ""
            };
            return log;
        }


        /// <summary>
        /// The log entry of an action on the given row; the row's own details are passed in details.
        /// </summary>
        public static LogFile LogEntryAction<TEntity>(this TEntity entry, LogAction action, string screenname, string details, GlobalEnumerationSettings.GlobalReasonType reason, string username, string branchcode = "", string superuserid = "") where TEntity : class
        {
            // Forwards every argument to the string-screen overload on action, so Details, User
            // and Branch follow that overload's rules, including the leading space when there is
            // no superuser.
            return action.LogEntryAction(screenname, details, reason, username, branchcode, superuserid);
        }

        /// <summary>
        /// The ScreenType twin of the generic overload above.
        /// </summary>
        public static LogFile LogEntryAction<TEntity>(this TEntity entry, LogAction action, GlobalEnumerationSettings.ScreenType screenname, string details, GlobalEnumerationSettings.GlobalReasonType reason, string username, string branchcode = "", string superuserid = "") where TEntity : class
        {
            // Forwards to the ScreenType overload, so the screen name is always converted from the
            // enum.
            return action.LogEntryAction(screenname, details, reason, username, branchcode, superuserid);
        }

        #region TABLE DELETE LOGENTRY

        /// <summary>
        /// Log delete table  :The table entry and name of the deleted table
        /// </summary>
        /// <param name="recordnumber"></param>
        /// <returns></returns>
        public static DeleteLogEntryDataSummary LogDeleteSummary(this int recordnumber, GlobalEnumerationSettings.DeleteTableLogAction tableNameType)
        {
            // Code is always 0 in every summary built here. RecordNumber carries the key the
            // caller passes, and the table name comes from the enum through LogEntryTableName.
            // Local and UTC times come from two separate clock reads, so they can differ by a few
            // ticks.
            DeleteLogEntryDataSummary deletedentrysummary = new DeleteLogEntryDataSummary()
            {
                Code = 0,
                RecordNumber = recordnumber,
                DeletedObjectName = tableNameType.LogEntryTableName(),
                ActionDate = System.DateTime.Now,
                ActionDateUTC = DateTime.UtcNow
            };
            // A new summary on each call. It is only built and returned here, not stored.
            return deletedentrysummary;
        }

        /// <summary>
        /// Each summary reads the clock separately, so summaries in one list can carry slightly
        /// different times.
        /// </summary>
        public static IList<DeleteLogEntryDataSummary> LogDeleteSummary(this List<ProductItemsIncludes> productitemincludeslist, GlobalEnumerationSettings.DeleteTableLogAction deleteaction)
        {
            var deletesummarylist = new List<DeleteLogEntryDataSummary>();
            // Any exception is swallowed and turns into null; a null list, which makes Select
            // throw, is one such case. An empty list also returns null through the count check.
            try
            {
                // One summary per item, with RecordNumber taken from the item's Code.
                deletesummarylist.AddRange(productitemincludeslist.Select(includeitem => new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    ActionDate = DateTime.Now,
                    ActionDateUTC = DateTime.UtcNow,
                    DeletedObjectName = deleteaction.LogEntryTableName(),
                    RecordNumber = includeitem.Code
                }).ToList());

                // Fails only for an empty input, since one summary is added per item.
                if (deletesummarylist != null && deletesummarylist.Count > 0)
                {
                    return deletesummarylist;
                }
            }
            catch (Exception)
            {
            }
            // Reached for an empty list and after any exception, including one from
            // LogEntryTableName or from a null element in the list. A null result therefore does
            // not tell the caller which case happened.
            return null;

        }

        /// <summary>
        /// Log ProductItemToInclude list
        /// </summary>
        /// <param name="productitemincludeslist"></param>
        /// <param name="deleteaction"></param>
        /// <returns></returns>
        public static IList<DeleteLogEntryDataSummary> LogDeleteSummary(this List<ProductItemGroupInclude> productitemincludeslist, GlobalEnumerationSettings.DeleteTableLogAction deleteaction)
        {
            var deletesummarylist = new List<DeleteLogEntryDataSummary>();
            // A null list throws inside the try and ends as null, and an empty list fails the
            // count check and also returns null.
            try
            {
                // LogEntryTableName is called once per item inside the lambda, so an exception
                // from it is caught like any other and the method returns null.
                deletesummarylist.AddRange(productitemincludeslist.Select(includeitem => new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    ActionDate = DateTime.Now,
                    ActionDateUTC = DateTime.UtcNow,
                    DeletedObjectName = deleteaction.LogEntryTableName(),
                    RecordNumber = includeitem.Code
                }).ToList());

                // Fails only when the input was empty.
                if (deletesummarylist != null && deletesummarylist.Count > 0)
                {
                    return deletesummarylist;
                }
            }
            catch (Exception)
            {
            }
            return null;

        }

        /// <summary>
        /// This overload is named LogDeletedSummary, while similar ones are LogDeleteSummary; the
        /// element type decides which name exists. An empty list returns an empty list here, not
        /// null, and a null list returns null through the catch.
        /// </summary>
        public static IList<DeleteLogEntryDataSummary> LogDeletedSummary(this List<RefProductGroup> refgrouplist, GlobalEnumerationSettings.DeleteTableLogAction objectdeletetype)
        {
            // Exceptions during mapping, such as a null element whose GroupId is read, are caught
            // and give null instead of a partial list.
            var deletedentryrecord = new List<DeleteLogEntryDataSummary>();
            try
            {
                // RecordNumber is the group's GroupId, the same value ProductRefGroupLogDetails
                // writes as the record id.
                deletedentryrecord.AddRange(refgrouplist.Select(ditem => new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    ActionDate = DateTime.Now,
                    ActionDateUTC = DateTime.UtcNow,
                    RecordNumber = ditem.GroupId,
                    DeletedObjectName = objectdeletetype.LogEntryTableName()
                }).ToList());
                // Returned even when empty, unlike the ProductItemsIncludes overload.
                return deletedentryrecord;
            }
            catch (Exception)
            {

                return null;
            }
        }
        /// <summary>
        /// An empty list gives an empty list, and a null list gives null through the catch.
        /// RecordNumber is the representative's Code.
        /// </summary>
        public static IList<DeleteLogEntryDataSummary> LogDeletedSummary(this List<SalesRepList> salesreplist, GlobalEnumerationSettings.DeleteTableLogAction objecttype)
        {
            var deletedrepentry = new List<DeleteLogEntryDataSummary>();

            try
            {
                // RecordNumber is the representative's Code, the value
                // SalesRepresentativeDetailLog prints as the record id.
                deletedrepentry.AddRange(salesreplist.Select(ditem => new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    RecordNumber = ditem.Code,
                    DeletedObjectName = objecttype.LogEntryTableName(),
                    ActionDate = DateTime.Now,
                    ActionDateUTC = DateTime.UtcNow
                }).ToList());
                return deletedrepentry;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Both an empty list and a null list give null, the first through the count check and the
        /// second through the swallowed exception.
        /// </summary>
        public static IList<DeleteLogEntryDataSummary> LogDeletedSummary(this List<SalePay> salepaymententrylist, GlobalEnumerationSettings.DeleteTableLogAction deletedtableentry)
        {
            var deletedentrylist = new List<DeleteLogEntryDataSummary>();

            try
            {
                // RecordNumber is the payment's Id, the field SalePayLogDetails prints as the
                // record id.
                deletedentrylist.AddRange(salepaymententrylist.Select(ditem => new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    RecordNumber = ditem.Id,
                    DeletedObjectName = deletedtableentry.LogEntryTableName(),
                    ActionDate = DateTime.Now,
                    ActionDateUTC = DateTime.UtcNow
                }).ToList());

                if (deletedentrylist != null && deletedentrylist.Count > 0)
                {
                    return deletedentrylist;
                }
                
            }
            catch (Exception)
            {
               
            }
            return null;

        }

        /// <summary>
        /// Builds delete summaries for sale sub-lines, keyed by Code, with the clock read once per
        /// summary.
        /// </summary>
        public static IList<DeleteLogEntryDataSummary> LogDeletedSummary(this List<SalesSubDetails> salessubdetailslist, GlobalEnumerationSettings.DeleteTableLogAction deletedaction)
        {
            var deletedentrysubdetails = new List<DeleteLogEntryDataSummary>();
            try
            {
                // A null element throws when its Code is read, and the catch then turns that into
                // null.
                deletedentrysubdetails.AddRange(salessubdetailslist.Select(sitem => new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    RecordNumber = sitem.Code,
                    DeletedObjectName = deletedaction.LogEntryTableName(),
                    ActionDate = DateTime.Now,
                    ActionDateUTC = DateTime.UtcNow
                }).ToList());

                if (deletedentrysubdetails != null && deletedentrysubdetails.Count > 0)
                {
                    return deletedentrysubdetails;
                }
                // An empty list returns null from here. A null list reaches the catch and also
                // returns null.
                return null;
            }
            catch (Exception)
            {
                
            }
            return null;
        }
        /// <summary>
        /// Both a null and an empty list give null. RecordNumber is the category's Code.
        /// </summary>
        public static IList<DeleteLogEntryDataSummary> LogDeleteSummary(this List<ProductPropertyCategoryList> productpropertycategorylist, GlobalEnumerationSettings.DeleteTableLogAction deleteaction)
        {
            // The bare catch below swallows every exception, so any failure in the mapping ends as
            // null.
            var productcatlist = new List<DeleteLogEntryDataSummary>();
            try
            {
                // A null element throws here when its Code is read and ends as null through the
                // catch.
                productcatlist.AddRange(productpropertycategorylist.Select(procatitem => new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    ActionDate = DateTime.Now,
                    ActionDateUTC = DateTime.UtcNow,
                    DeletedObjectName = deleteaction.LogEntryTableName(),
                    RecordNumber = procatitem.Code
                }).ToList());
                if (productcatlist != null && productcatlist.Count > 0)
                {
                    return productcatlist;
                }

            }
            catch
            {}
            return null;
            
        }

        /// <summary>
        /// An empty list returns an empty list, not null. Only an exception, such as a null list,
        /// gives null.
        /// </summary>
        public static IList<DeleteLogEntryDataSummary> LogDeleteSummary(this List<ProductPropertyCombo> propertycombolist, GlobalEnumerationSettings.DeleteTableLogAction deleteaction)
        {
            // Unlike the ProductPropertyCategoryList overload, there is no count check, so a
            // caller must handle an empty list as well as null.
            var propertycombodelete = new List<DeleteLogEntryDataSummary>();
            try
            {
                // RecordNumber is ComboId, the value ProductComboLogDetails prints as the record
                // id.
                propertycombodelete.AddRange(propertycombolist.Select(propertycombo => new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    RecordNumber = propertycombo.ComboId,
                    DeletedObjectName = deleteaction.LogEntryTableName(),
                    ActionDate = DateTime.Now,
                    ActionDateUTC = DateTime.UtcNow
                }).ToList());
                return propertycombodelete;
            }
            catch
            {
                
            }
            return null;
        }

        /// <summary>
        /// An empty list gives an empty list, and a null list gives null through the catch.
        /// </summary>
        public static IList<DeleteLogEntryDataSummary> LogDeleteSummary(this List<DocketPrinterCategoryConfiguration> docketprintcategory, GlobalEnumerationSettings.DeleteTableLogAction deletedaction)
        {
            var deletedcateogry = new List<DeleteLogEntryDataSummary>();
            try
            {
                // RecordNumber is the category's ID, the value DocketPrintCategoryConfiguration
                // prints as the record id.
                deletedcateogry.AddRange(docketprintcategory.Select(delitem => new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    RecordNumber = delitem.ID,
                    DeletedObjectName = deletedaction.LogEntryTableName(),
                    ActionDate = DateTime.Now,
                    ActionDateUTC = DateTime.UtcNow
                }).ToList());

                return deletedcateogry;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// An empty list gives an empty list, and a null list gives null through the catch.
        /// </summary>
        public static IList<DeleteLogEntryDataSummary> LogDeleteSummary(this List<DocketPrinterSubCategoryConfiguration> docketprintsubcategory, GlobalEnumerationSettings.DeleteTableLogAction deletedaction)
        {
            var deletedsubcategory = new List<DeleteLogEntryDataSummary>();
            try
            {
                // RecordNumber is the sub-category's ID, the value DocketPrintSubCategorySettings
                // prints as the record id.
                deletedsubcategory.AddRange(docketprintsubcategory.Select(dsubitem => new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    RecordNumber = dsubitem.ID,
                    DeletedObjectName = deletedaction.LogEntryTableName(),
                    ActionDate = DateTime.Now,
                    ActionDateUTC = DateTime.UtcNow
                }).ToList());
                return deletedsubcategory;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// An empty list gives an empty list, and a null list gives null through the catch.
        /// RecordNumber is ComboCode.
        /// </summary>
        public static IList<DeleteLogEntryDataSummary> LogDeleteSummary(this List<ProductComboAllocation> productcomboallocation, GlobalEnumerationSettings.DeleteTableLogAction deletedaction)
        {
            var productcomboentry = new List<DeleteLogEntryDataSummary>();
            try
            {
                // RecordNumber is ComboCode, the value ProductComboAllocationLogDetails prints as
                // the record id.
                productcomboentry.AddRange(productcomboallocation.Select(procombo => new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    RecordNumber = procombo.ComboCode,
                    DeletedObjectName = deletedaction.LogEntryTableName(),
                    ActionDate = DateTime.Now,
                    ActionDateUTC = DateTime.UtcNow
                }).ToList());
                return productcomboentry;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Named LogDeletedSummary like the reference group overload. An empty list gives an empty
        /// list, and a null list gives null. RecordNumber is SubAllocationCode.
        /// </summary>
        public static IList<DeleteLogEntryDataSummary> LogDeletedSummary(this List<ProductPropertySubAllocation> productsubproallocation, GlobalEnumerationSettings.DeleteTableLogAction productsubaction)
        {
            var deletedentrylist = new List<DeleteLogEntryDataSummary>();

            try
            {
                // RecordNumber is SubAllocationCode, the value ProductPropertySubLogDetails prints
                // as the record id.
                deletedentrylist.AddRange(productsubproallocation.Select(procombo => new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    RecordNumber = procombo.SubAllocationCode,
                    DeletedObjectName = productsubaction.LogEntryTableName(),
                    ActionDate = DateTime.Now,
                    ActionDateUTC = DateTime.UtcNow
                }).ToList());

                return deletedentrylist;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds summaries for barcode allocations keyed by Code. Any exception, such as one from
        /// a null element, reaches the caller.
        /// </summary>
        public static IList<DeleteLogEntryDataSummary> LogDeleteSummary(this List<ProductBarcodeAllocation> productbarcodeallocation, GlobalEnumerationSettings.DeleteTableLogAction productBarcodeAllocation)
        {
            var productbarcodeallolist = new List<DeleteLogEntryDataSummary>();
            // There is no try block here, so a null list throws from the foreach instead of
            // returning null. An empty list returns null through the count check below.
            foreach (var productbarallo in productbarcodeallocation)
            {
                // LogEntryTableName is called for each allocation, and any exception from it
                // reaches the caller, because nothing here catches it.
                productbarcodeallolist.Add(new DeleteLogEntryDataSummary
                                {
                                    Code = 0,
                                    RecordNumber = productbarallo.Code,
                                    DeletedObjectName = productBarcodeAllocation.LogEntryTableName(),
                                    ActionDate = DateTime.Now,
                                    ActionDateUTC = DateTime.UtcNow
                                });
            }

            // Fails only for an empty input, since one summary is added per allocation.
            if (productbarcodeallolist != null && productbarcodeallolist.Count > 0)
            {
                return productbarcodeallolist;
            }
            return null;
        }

        #endregion


    }
}
