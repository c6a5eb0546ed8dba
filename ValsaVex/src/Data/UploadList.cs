/*
 * Maps rows of the UploadList table to objects via LINQ to SQL. Each row records a submitted
 * file's path, size, submit date, submitter name, resource type and reference, and description.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Linq.Mapping;

namespace ValsaVex.Data
{
    [Table]
    public class UploadList
    {
        /// <summary>
        /// The key is generated by the database on insert and read back into Uid after
        /// SubmitChanges.
        /// </summary>
        [Column(Name = "UID", IsPrimaryKey = true, CanBeNull = true, IsDbGenerated = true)]
        public int Uid { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string FilePath { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public decimal FileSize { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime FileSubmitDate { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string SubmittedName { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string ResourceType { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string ResourceReference { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Description { get; set; }
    }
}
