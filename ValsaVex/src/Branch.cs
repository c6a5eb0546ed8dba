/*
 * Holds the settings of one branch as a serializable object with settable properties; IsEpaySetup
 * is the only computed member, and Load copies another Branch's values into this instance so an
 * existing object can be filled in place, as BranchList.LoadBranch does.
 */
using System;

namespace ValsaVex
{
    [Serializable]
    public class Branch
    {
        public string Address { get; set; }

        public string Code { get; set; }

        public string DealerCode { get; set; }

        public External.Epay.Entity.EpayConfig EpayConfig { get; set; }

        public int Id { get; set; }

        public bool IsDpsEnabled { get; set; }

        /// <summary>
        /// True only when EpayConfig exists and its TerminalId is neither null nor empty, so a
        /// config object with no terminal id counts as not set up.
        /// </summary>
        public bool IsEpaySetup
        {
            get
            {
                return EpayConfig != null && !string.IsNullOrEmpty(EpayConfig.TerminalId) ? true : false;
            }
        }
        public string Name { get; set; }
        public string DateFormat { get; set; }
        public bool SaleScreenFlag { get; set; }
        public string Suburb { get; set; }

        public int TimeDifference { get; set; }
        public bool IsTouchScreenMode { get; set; }
        public bool IsSaleWithExtendedOption { get; set; }
        public bool IsSpeedButtonImageEnabled { get; set; }

        public string Email { get; set; }

        public string Fax { get; set; }

        public string Phone { get; set; }
        public int TillCount { get; set; }
        public string Mobile { get; set; }

        public string TillPrefix { get; set; }

        /// <summary>
        /// Overwrites this instance field by field from branch, including Id, Code and Name, so the
        /// values a caller used to match it are replaced too; Mobile is not copied and keeps its
        /// current value. A null branch throws NullReferenceException on the first read.
        /// </summary>
        public void Load(Branch branch)
        {
            Id = branch.Id;
            Code = branch.Code;
            DealerCode = branch.DealerCode;
            Name = branch.Name;
            Address = branch.Address;
            Suburb = branch.Suburb;
            SaleScreenFlag = branch.SaleScreenFlag;
            EpayConfig = branch.EpayConfig;
            IsDpsEnabled = branch.IsDpsEnabled;
            DateFormat = branch.DateFormat;
            TimeDifference = branch.TimeDifference;
            IsTouchScreenMode = branch.IsTouchScreenMode;
            IsSaleWithExtendedOption = branch.IsSaleWithExtendedOption;
            Email = branch.Email;
            Fax = branch.Fax;
            Phone = branch.Phone;
            DateFormat = branch.DateFormat;
            IsSpeedButtonImageEnabled = branch.IsSpeedButtonImageEnabled;
            TillCount = branch.TillCount;
            TillPrefix = branch.TillPrefix;
        }
    }
}
