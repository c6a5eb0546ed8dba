/*
 * Sits between callers and PaymentMaintenanceDataManager and converts between the PayTypes data
 * row and the PayType entity. A read fetches a row by name and maps it to an entity, which costs
 * one more database call to count rates. A save maps the entity back and inserts it. The group
 * listing passes through as data rows with no mapping.
 */
using System;
using ValsaVex.Maintenance.Data;
using ValsaVex.PaymentMaintenance.Entity;
using System.Collections.Generic;
using ValsaVex.PaymentMaintenance.Data;


namespace ValsaVex.PaymentMaintenance
{
    public class PaymentMaintenanceManager
    {
        #region Fields

        /// <summary>
        /// Created once per manager and used both for the lookups and, inside DataToEntity, for
        /// CountOfRates.
        /// </summary>
        private PaymentMaintenanceDataManager dataManager;

        #endregion

        #region Constructor
        /// <summary>
        /// PaymentMaintenanceManager 
        /// </summary>
        public PaymentMaintenanceManager()
        {
            this.dataManager = new PaymentMaintenanceDataManager();
        }
        #endregion

        #region Get methods

        /// <summary>
        /// Gets the pay type by name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public PayType GetPayTypeByName(string name)
        {
            PayTypes dataPayType = this.dataManager.GetPayTypeByName(name);
            // When no row has the name, DataToEntity receives the empty PayTypes returned by the
            // data manager.
            return DataToEntity(dataPayType);
        }

        #endregion

        #region Save methods

        /// <summary>
        /// Saves the pay type to storage
        /// </summary>
        /// <param name="entityPayType">Type of the entity pay.</param>
        public void SavePayType(PayType entityPayType)
        {

            this.dataManager.SavePayType(EntityToData(entityPayType));
        }

        #endregion

        #region Methods
        /// <summary>
        /// Gets all pay types by group name.
        /// </summary>
        /// <param name="groupname">The groupname.</param>
        /// <returns></returns>
        public IList<PayTypes> getAllPayTypesByGroupName(string groupname)
        {
            return dataManager.GetAllPayTypeByGroupName(groupname);
        }

        #region Mapping methods

        /// <summary>
        /// Maps the entity to a PayTypes data object
        /// </summary>
        /// <param name="entityPayType">Type of the entity pay.</param>
        /// <returns></returns>
        private PayTypes EntityToData(PayType entityPayType)
        { 
            // The reverse of DataToEntity; the group's OnAccount and ZeroValue flags are stored as such.
            PayTypes dataPayType = new PayTypes();
            dataPayType.Code = entityPayType.Id;
            dataPayType.PayType = entityPayType.Name;
            dataPayType.CreditCardGroup = entityPayType.CreditCardGroup;
            // In an unchecked context the cast keeps only the low eight bits, so an OrderId of 300
            // is stored as 44; only values from 0 to 255 round-trip.
            dataPayType.SeqNo = (byte)entityPayType.OrderId;
            dataPayType.BigSize = entityPayType.BigSize;
            dataPayType.BgColor = entityPayType.BgColor;
            dataPayType.IsRefMandatory = entityPayType.IsRefMandatory;
            dataPayType.PaymentGroup = entityPayType.PaymentGroup;

            dataPayType.SurchargeActive = entityPayType.SurchargeActive;
            dataPayType.SurchargeBarcode = entityPayType.SurchargeBarcode;
            // Enum names are written as text so that the case-sensitive Enum.Parse calls in
            // DataToEntity can read them back.
            dataPayType.SurchargeType = entityPayType.SurchargeType.ToString();
            // Converting a NaN or infinite double to decimal throws OverflowException.
            dataPayType.SurchargeRate = (decimal)entityPayType.SurchargeRate;
            dataPayType.Eftpos = entityPayType.EFTPOSType.ToString();
            // Only these two groups set a flag. CountOfRates, EFTPOS and Cash leave both false and
            // Dps is not set, so reading the row back depends on the rate rows and the Eftpos
            // text.
            dataPayType.OnAccount = entityPayType.PayTypeGroup == PayTypeGroup.OnAccount;
            dataPayType.ZeroValue = entityPayType.PayTypeGroup == PayTypeGroup.ZeroValue;

            dataPayType.PayProviderUri = string.Empty;
            // CreatedDate and Lastupdate share one local timestamp, while ModifiedDateUTC is taken
            // separately in UTC.
            dataPayType.CreatedDate = dataPayType.Lastupdate = DateTime.Now;
            dataPayType.ModifiedDateUTC = DateTime.UtcNow;
            return dataPayType;
        }

        /// <summary>
        /// Maps a PayTypes data object to an pay type entity object
        /// </summary>
        /// <param name="dataPayType">Type of the data pay.</param>
        /// <returns></returns>
        private PayType DataToEntity(PayTypes dataPayType)
        {
            PayType entityPayType = new PayType();           
            entityPayType.Id = dataPayType.Code;
            entityPayType.Name = dataPayType.PayType;
            entityPayType.CreditCardGroup = dataPayType.CreditCardGroup;
            entityPayType.OrderId = (int)dataPayType.SeqNo;
            entityPayType.BigSize = dataPayType.BigSize;
            entityPayType.BgColor = dataPayType.BgColor;
            entityPayType.IsRefMandatory = dataPayType.IsRefMandatory;
            entityPayType.PaymentGroup = dataPayType.PaymentGroup;

            entityPayType.SurchargeActive = (bool)dataPayType.SurchargeActive;
            entityPayType.SurchargeBarcode = dataPayType.SurchargeBarcode;
            // Enum.Parse throws if SurchargeType is null or not an exact member name. Eftpos below
            // is different: a null value is skipped and EFTPOSType keeps its default.
            entityPayType.SurchargeType = (SurchargeType)Enum.Parse(typeof(SurchargeType), dataPayType.SurchargeType);
            entityPayType.SurchargeRate = (double)dataPayType.SurchargeRate;
            if (dataPayType.Eftpos != null)
            {
                entityPayType.EFTPOSType = (EFTPOSType)Enum.Parse(typeof(EFTPOSType), dataPayType.Eftpos);
            }

            // The checks run in priority order and the first hit wins. A pay type with three rate
            // rows and OnAccount set becomes CountOfRates, and one with no rates, no flags and
            // Eftpos "None" becomes Cash.
            if (dataManager.CountOfRates(dataPayType.Code) > 0)
            {
                entityPayType.PayTypeGroup = PayTypeGroup.CountOfRates;
            }
            else if (dataPayType.OnAccount)
            {
                entityPayType.PayTypeGroup = PayTypeGroup.OnAccount;
            }
            else if(dataPayType.ZeroValue)
            {
                entityPayType.PayTypeGroup = PayTypeGroup.ZeroValue;
            }
            else if (dataPayType.Dps)
            {
                entityPayType.PayTypeGroup = PayTypeGroup.EFTPOS;
            }
            else if (dataPayType.Eftpos != null && !dataPayType.Eftpos.Equals("None"))
            { 
                entityPayType.PayTypeGroup = PayTypeGroup.EFTPOS;
            }
            else
            {
                entityPayType.PayTypeGroup = PayTypeGroup.Cash;
            }
         

            return entityPayType;
        }

        #endregion

        #endregion

    }
}
