/*
 * Maps each UserPermission value to the key and number under which that setting is looked up. The
 * key is either a setting name or a page name ending in .cfm. Permissions sharing a page name are
 * told apart only by the number. A value without a case here throws CpException, so any new
 * permission needs an entry before it can be looked up.
 */
using System.Collections.Generic;

namespace ValsaVex.Security
{
    public static class UserPermissionExtensionMethods
    {
        /// <summary>
        /// The pair is chosen purely by the switch. No lookup happens here, and the numbers are
        /// returned exactly as written.
        /// </summary>
        public static KeyValuePair<string, int> ToKeyValuePair(this UserPermission instance)
        {
            switch (instance)
            {
                case UserPermission.DefaultProductSearchToSearchInStock:
                    // Setting-name keys pair with 0 or 1 in this mapping, while page-name keys
                    // carry an index that distinguishes settings on the same page.
                    return new KeyValuePair<string, int>("DefaultProductSearch", 1);

                case UserPermission.DefaultInvoiceFinancialExtractionStatusToHold:
                    return new KeyValuePair<string, int>("FIDefaultHold", 1);

                case UserPermission.DenyModificationOfExtractedSale:
                    return new KeyValuePair<string, int>("DenyEditExtracted", 0);

                case UserPermission.HideDefaultOutrightSale:
                    return new KeyValuePair<string, int>("SaleOutright", 1);

                case UserPermission.DenyDeletingRefundedItems:
                    return new KeyValuePair<string, int>("DenyDeletRefundedItem", 0);

                case UserPermission.AllowPhoneToBeSoldIfNotInStock:
                    // Six permissions share this page name with indexes 2, 18, 20, 21, 24 and 25.
                    // Reusing an index would make two permissions read the same setting.
                    return new KeyValuePair<string, int>("PSSale_Product_Entry.cfm", 2);

                case UserPermission.AllowUserToCreateBackorders:
                    return new KeyValuePair<string, int>("PSSale_Product_Entry.cfm", 18);

                case UserPermission.DenyDiscountBelowMinimumRrp:
                    return new KeyValuePair<string, int>("PSSale_Product_Entry.cfm", 20);
                case UserPermission.ShowMinimumRrpWhenApplicable:
                    return new KeyValuePair<string, int>("PSSale_Product_Entry.cfm", 21);

                case UserPermission.EnforceImeiOnPhoneSale:
                    return new KeyValuePair<string, int>("PSSale_Product_Entry.cfm", 24);
                case UserPermission.LockScreenAfterAMinuteIdle:
                    return new KeyValuePair<string, int>("PSSale_Product_Entry.cfm", 25);

                case UserPermission.PhoneSaleMobileNumberIsMandatory:
                    // The PSSale.cfm entries use indexes 7, 12, 13, 14, 15, 17 and 18 here, and
                    // 101 and 105 further down. Each must stay distinct within that page.
                    return new KeyValuePair<string, int>("PSSale.cfm", 7);
                case UserPermission.ValidateMobilePhoneNumber:
                    return new KeyValuePair<string, int>("PSSale.cfm", 12);
                case UserPermission.EnforceContractEndDateOnPhoneSale:
                    return new KeyValuePair<string, int>("PSSale.cfm", 13);
                case UserPermission.CommDueReadOnlyOnContractEndDateOnPhoneSale:
                    return new KeyValuePair<string, int>("PSSale.cfm", 14);
                case UserPermission.RefundNeedApprovalOnSale:
                    return new KeyValuePair<string, int>("PSSale.cfm", 15);

                case UserPermission.FormatDocketReceiptByTransaction:
                    return new KeyValuePair<string, int>("PSSale.cfm", 17);
                case UserPermission.AllowBatchPlanSale:
                    return new KeyValuePair<string, int>("PSSale.cfm", 18);

                case UserPermission.SearchOrEditParkedSalesOnly:
                    return new KeyValuePair<string, int>("PSSale1.cfm", 2);

                // AccessOnlyCurrentDaySales below maps to this same pair, so the two permissions
                // always resolve to one setting.
                case UserPermission.AllowToAccessOnlyCurrentDaySales:
                    return new KeyValuePair<string, int>("PSInvoiceGet.cfm", 2);

                case UserPermission.AbilityToViewPhonePurchasePrice:
                    return new KeyValuePair<string, int>("AbilityToViewPhonePurchasePrice", 0);

                case UserPermission.AbilityToViewProductPurchasePrice:
                    return new KeyValuePair<string, int>("AbilityToViewProductPurchasePrice", 0);

                case UserPermission.AllowToLogoutUsers:
                    return new KeyValuePair<string, int>("PSMaintainUsersLogout.cfm", 0);

                case UserPermission.AbilityToViewCompanyDetails:
                    return new KeyValuePair<string, int>("PSMaintainOptionsDetails.cfm", 0);


                case UserPermission.MaintainEmployee:
                    return new KeyValuePair<string, int>("PSMaintainBranch.cfm", 0);


                // Shares the PSInvoiceGet.cfm page with the current-day sales entries and is
                // separated from them only by index 1.
                case UserPermission.EditOldSaleFromDifferentBranch:
                    return new KeyValuePair<string, int>("PSInvoiceGet.cfm", 1);

                case UserPermission.AccessOnlyCurrentDaySales:
                    return new KeyValuePair<string, int>("PSInvoiceGet.cfm", 2);

                case UserPermission.HideMenu:
                    return new KeyValuePair<string, int>("PSSale.cfm", 101);

                case UserPermission.BumpScreenSearchAll:
                    return new KeyValuePair<string, int>("PSSale.cfm", 105);


                // Reached for any UserPermission value without a case above, including values cast
                // from unlisted integers.
                default:
                    throw new CpException("unknown type");

            }

        }
    }
}
