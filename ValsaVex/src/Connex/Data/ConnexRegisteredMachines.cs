/*
 * Maps one registered machine row for LINQ to SQL and as a DataContract. It records the login and
 * client key the machine belongs to, the user and system login, IP and host name, which of print
 * and EFTPOS are activated, the registration key and time, deactivation details, version and last
 * ping. Like ConnexLicenseCount, it derives from DataManager and saves itself through the
 * inherited Context.
 */
using System;
using System.Data.Linq.Mapping;
using System.Runtime.Serialization;

namespace ValsaVex.Connex.Data
{
    /// <summary>
    /// With no Name given, the Table attribute maps the class to a table of the same name,
    /// ConnexRegisteredMachines.
    /// </summary>
    [Table]
    [DataContract]
    public class ConnexRegisteredMachines : DataManager
    {
        /// <summary>
        /// Id is database generated, so it stays zero until the first SubmitChanges and Save uses
        /// that zero to detect a new row.
        /// </summary>
        [DataMember]
        [Column(Name = "ID", IsPrimaryKey = true, IsDbGenerated = true, DbType = "int", UpdateCheck = UpdateCheck.Never)]
        public int Id { get; set; }

        [DataMember]
        [Column(Name = "LoginCode", DbType = "nvarchar(100)", UpdateCheck = UpdateCheck.Never)]
        public string LoginCode { get; set; }

        [DataMember]
        [Column(Name = "ClientKey", DbType = "varchar(50)", UpdateCheck = UpdateCheck.Never)]
        public string ClientKey { get; set; }

        [DataMember]
        [Column(Name = "UserId", DbType = "varchar(500)", UpdateCheck = UpdateCheck.Never)]
        public string UserId { get; set; }

        [DataMember]
        [Column(Name = "SystemLoginId", DbType = "varchar(500)", UpdateCheck = UpdateCheck.Never)]
        public string SystemLoginId { get; set; }

        [DataMember]
        [Column(Name = "MachineIP", DbType = "varchar(100)", UpdateCheck = UpdateCheck.Never)]
        public string MachineIP { get; set; }

        [DataMember]
        [Column(Name = "PrintActivated", DbType = "bit", UpdateCheck = UpdateCheck.Never)]
        public bool PrintActivated { get; set; }

        [DataMember]
        [Column(Name = "EftposActivated", DbType = "bit", UpdateCheck = UpdateCheck.Never)]
        public bool EftposActivated { get; set; }

        [DataMember]
        [Column(Name = "AssignedHostName", DbType = "varchar(500)", UpdateCheck = UpdateCheck.Never)]
        public string AssignedHostName { get; set; }

        /// <summary>
        /// The property name differs from its RegKey column; as a non-nullable Guid it reads
        /// Guid.Empty until assigned.
        /// </summary>
        [DataMember]
        [Column(Name = "RegKey", DbType = "uniqueidentifier", UpdateCheck = UpdateCheck.Never)]
        public Guid RegistrationKey { get; set; }

        /// <summary>
        /// smalldatetime keeps minutes only, so the seconds of RegisteredOn are rounded away when
        /// stored.
        /// </summary>
        [DataMember]
        [Column(Name = "RegisteredOn", DbType = "smalldatetime", UpdateCheck = UpdateCheck.Never)]
        public DateTime RegisteredOn { get; set; }

        [DataMember]
        [Column(Name = "IsDeactivated", DbType = "bit", UpdateCheck = UpdateCheck.Never)]
        public bool IsDeactivated { get; set; }

        [DataMember]
        [Column(Name = "DeactivatedBy", DbType = "nvarchar(50)", UpdateCheck = UpdateCheck.Never)]
        public string DeactivatedBy { get; set; }

        /// <summary>
        /// DeactivationTime and LastPing are nullable to match their NULL columns, so rows without
        /// a value load as null.
        /// </summary>
        [DataMember]
        [Column(Name = "DeactivationTime", DbType = "smalldatetime NULL", UpdateCheck = UpdateCheck.Never)]
        public DateTime? DeactivationTime { get; set; }

        [DataMember]
        [Column(Name = "DeactivationRemarks", DbType = "varchar(1000)", UpdateCheck = UpdateCheck.Never)]
        public string DeactivationRemarks { get; set; }

        [DataMember]
        [Column(Name = "Version", DbType = "varchar(50)", UpdateCheck = UpdateCheck.Never)]
        public string Version { get; set; }

        [DataMember]
        [Column(Name = "LastPing", DbType = "datetime NULL", UpdateCheck = UpdateCheck.Never)]
        public DateTime? LastPing { get; set; }

        /// <summary>
        /// A row with Id zero or less is queued for insert before SubmitChanges, which then also
        /// writes every other pending change tracked by the same Context. A row loaded from Context
        /// and edited is simply submitted.
        /// </summary>
        public void Save()
        {
            if (Id <= 0)
                Context.ConnexRegisteredMachines.InsertOnSubmit(this);

            Context.SubmitChanges();
        }
    }
}
