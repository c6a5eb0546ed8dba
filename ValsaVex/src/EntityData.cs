/*
 * A dictionary from a table name to a list of integer row ids, used to record which rows of which
 * tables were involved. The Add overloads take sale and stock records, skip null records and zero
 * ids, and append each id under the record's GetTableName(). ToString writes the text form
 * "A(1,2)|B(3)", and Parse(string) reads it back into a new instance. The AddRange overloads and
 * Parse(pairs) merge other id sets into this one. Ids are never de-duplicated.
 */
using ValsaVex.Purchasing.Data;
using ValsaVex.Sales.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ValsaVex
{
    [Serializable()]
    public class EntityData : System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>>
    {
        private const char TableSeparator = '|';
        private const char IdSeparator = ',';
        private const char IdListPrefix = '(';
        private const char IdListPostfix = ')';
        /// <summary>
        /// Produces "{0}({1})"; for example, key "A" with ids 4 and 7 formats as "A(4,7)".
        /// </summary>
        private static string TableTextFormat { get { return string.Concat("{0}", IdListPrefix, "{1}", IdListPostfix); } }

        internal void Add(SaleControl data)
        {
            // A Code of 0 is treated as "no row", so such records are skipped rather than stored
            // as id 0.
            if (data == null || data.Code == 0) { return; }
            string tableName = data.GetTableName();
            int id = data.Code;
            this.Add(tableName, id);
        }
        internal void Add(IEnumerable<SaleDetails> data)
        {
            // Each element goes through the single-record overload, so null elements and zero ids
            // inside the sequence are skipped one by one.
            if (data == null || data.Count() == 0) { return; }
            foreach (var item in data) { Add(item); }
        }
        internal void Add(SaleDetails data)
        {
            if (data == null || data.Code == 0) { return; }
            string tableName = data.GetTableName();
            int id = data.Code;
            this.Add(tableName, id);
        }
        internal void Add(SalePay data)
        {
            if (data == null || data.Id == 0) { return; }
            string tableName = data.GetTableName();
            int id = data.Id;
            this.Add(tableName, id);
        }
        internal void Add(IEnumerable<SalePay> data)
        {
            if (data == null || data.Count() == 0) { return; }
            foreach (var item in data) { Add(item); }
        }
        internal void Add(IEnumerable<StockMovementAudits> data)
        {
            if (data == null || data.Count() == 0) { return; }
            foreach (var item in data) { Add(item); }
        }
        internal void Add(StockMovementAudits data)
        {
            if (data == null || data.MovementId == 0) { return; }
            string tableName = data.GetTableName();
            int id = data.MovementId;
            this.Add(tableName, id);
        }
        internal void Add(IEnumerable<SaleMovementAudits> data)
        {
            if (data == null || data.Count() == 0) { return; }
            foreach (var item in data) { Add(item); }
        }
        internal void Add(SaleMovementAudits data)
        {
            if (data == null || data.MovementId == 0) { return; }
            string tableName = data.GetTableName();
            int id = data.MovementId;
            this.Add(tableName, id);
        }

        /// <summary>
        /// Appends without checking for duplicates: adding id 5 twice under "A" gives [5, 5].
        /// </summary>
        private void Add(string tableName, int id)
        {
            List<int> ids = this.GetOrCreate(tableName);
            ids.Add(id);
        }
        private List<int> GetOrCreate(string tableName)
        {
            // Creates the list on the first use of a table name, so callers can always append to
            // the result.
            if (!this.ContainsKey(tableName)) { this.Add(tableName, new List<int>()); }
            return this[tableName];
        }
        /// <summary>
        /// Merges list into this instance with grouped entries. For this = {A:[1]} and list =
        /// {A:[2], B:[3]}, the result is {A:[1,2], B:[3]}. This instance's ids come first, then
        /// those from list.
        /// </summary>
        internal void AddRange(EntityData list)
        {
            var q1 = this.ToList();
            var q2 = list.ToList();
            var q3 = q1.Concat(q2).ToList();
            // SelectMany(...).ToList() builds new lists, so afterwards this instance shares no
            // list objects with list. Any list obtained earlier from this instance is detached
            // from it.
            var q4 = q3.GroupBy(d => d.Key).Select(d => new { Key = d.Key, Value = d.SelectMany(e => e.Value).ToList() }).ToDictionary(d => d.Key, d => d.Value);
            // Clearing must come after q4 is fully built, because q1 and q4 are computed from this
            // instance's own entries.
            this.Clear();
            foreach (var d in q4) { this.Add(d.Key, d.Value); }
        }
        internal void AddRange(IEnumerable<EntityData> lists)
        {
            foreach (var list in lists) { this.AddRange(list); }
        }
        /// <summary>
        /// Unlike AddRange(EntityData), this appends into existing lists in place; List.AddRange
        /// copies the incoming ids rather than keeping the caller's list.
        /// </summary>
        internal void AddRange(IEnumerable<KeyValuePair<string, List<int>>> list)
        {
            foreach (var set in list)
            {
                var tableName = set.Key;
                var idList = set.Value;
                this.Append(tableName, idList);
            }
        }
        private void Append(string tableName, List<int> ids)
        {
            var current = this.GetOrCreate(tableName);
            current.AddRange(ids);
        }
        /// <summary>
        /// For "A(1,2)|B(3)" the result is {A:[1,2], B:[3]}, and null or whitespace gives an empty
        /// instance. Any id that int.Parse rejects, including an empty "A()", throws
        /// FormatException. A non-empty segment with no '(' throws IndexOutOfRangeException.
        /// </summary>
        public static EntityData Parse(string text)
        {
            var result = new EntityData();
            if (string.IsNullOrWhiteSpace(text)) { return result; }
            var sets = text.Split(TableSeparator);
            var sx = sets.Length;
            for (int si = 0; si < sx; si++)
            {
                var set = sets[si];
                // Empty segments are skipped, so a trailing or doubled '|' is tolerated.
                if (string.IsNullOrWhiteSpace(set)) { continue; }
                var setComponents = set.Split(IdListPrefix);
                var tableName = setComponents[0];
                // A segment that starts with '(' has an empty name and is skipped without reading
                // its ids.
                if (string.IsNullOrWhiteSpace(tableName)) { continue; }
                // Only ')' characters at either end are trimmed; a space before or after the list
                // is left in place.
                var stringOfIds = setComponents[1].Trim(IdListPostfix);
                List<int> ids = stringOfIds.Split(IdSeparator).Select(d => int.Parse(d)).ToList();
                if (ids.Count == 0) { continue; }
                var newTableName = tableName;
                var idList = new List<int>();
                // A repeated table name extends the existing list: "A(1)|A(2)" gives {A:[1,2]}.
                if (result.ContainsKey(tableName))
                {
                    idList = result[newTableName];
                }
                else
                {
                    result.Add(newTableName, idList);
                }
                idList.AddRange(ids);
            }
            return result;
        }
        public static EntityData Parse(IEnumerable<KeyValuePair<string, List<int>>> list)
        {
            var entityData = new EntityData();
            // Goes through AddRange, so duplicate keys in the input are merged into one list
            // instead of throwing.
            entityData.AddRange(list);
            return entityData;
        }
        public static EntityData Parse(List<SaleMovementAudits> salesMovementAudits)
        {
            // The collection initializer calls Add(IEnumerable<SaleMovementAudits>), so each
            // audit's MovementId is stored under its table name and null or zero-id entries are
            // skipped.
            var data = new EntityData
            {
                salesMovementAudits
            };
            return data;
        }
        public override string ToString()
        {
            // An empty instance gives an empty string, which Parse turns back into an empty
            // instance.
            if (Count == 0) { return string.Empty; }

            var format = TableTextFormat;
            // Entries appear in the dictionary's enumeration order, with each key's ids joined by
            // ',' and the entries joined by '|'.
            var sett = this.Select(d => string.Format(format, d.Key, string.Join(IdSeparator.ToString(), d.Value.ToArray()))).ToArray();
            var result = string.Join(TableSeparator.ToString(), sett);
            return result;
        }
        #region Serialization Setup
        public EntityData()
        {
        }

        /// <summary>
        /// Dictionary implements ISerializable, so deserializing this [Serializable] subclass
        /// requires this constructor to pass the data to the base class.
        /// </summary>
        public EntityData(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
