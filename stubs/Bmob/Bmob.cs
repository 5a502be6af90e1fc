// Stand-in for the Bmob cloud server and its Unity SDK: the tables live in memory for the
// process. Rows are written and read through each table object's write() and readFields(), and
// callbacks run at once. An unknown table or objectId answers "404 Not Found". Not Bmob.
using System;
using System.Collections.Generic;
using cn.bmob.io;
using cn.bmob.response;
using UnityEngine;

namespace cn.bmob.io
{
    public class BmobInt
    {
        private readonly int value;

        public BmobInt(int value) { this.value = value; }

        public int Get() { return value; }

        public static implicit operator BmobInt(int value) { return new BmobInt(value); }

        public override string ToString() { return value.ToString(); }
    }

    public class BmobInput
    {
        private readonly Dictionary<string, object> row;

        internal BmobInput(Dictionary<string, object> row) { this.row = row; }

        /// <summary>A missing field gives null.</summary>
        public BmobInt getInt(string name) { return row.TryGetValue(name, out object v) && v is int i ? new BmobInt(i) : null; }

        public string getString(string name) { return row.TryGetValue(name, out object v) ? v as string : null; }
    }

    public class BmobOutput
    {
        internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public void Put(string name, object value) { fields[name] = value is BmobInt b ? b.Get() : value; }
    }

    public abstract class BmobTable
    {
        public string objectId { get; private set; }
        public string createdAt { get; private set; }
        public string updatedAt { get; private set; }

        public virtual void readFields(BmobInput input)
        {
            objectId = input.getString("objectId");
            createdAt = input.getString("createdAt");
            updatedAt = input.getString("updatedAt");
        }

        public virtual void write(BmobOutput output, bool all) { }
    }
}

namespace cn.bmob.response
{
    public class CreateCallbackData
    {
        public string objectId { get; internal set; }
        public string createdAt { get; internal set; }
    }

    public class UpdateCallbackData
    {
        public string updatedAt { get; internal set; }
    }

    public class QueryCallbackData<T>
    {
        public List<T> results { get; internal set; }
        public int count { get; internal set; }
    }
}

namespace cn.bmob.api
{
    public delegate void BmobCallback<T>(T response, Exception exception);

    public class BmobQuery
    {
        internal string greaterField;
        internal object greaterThan;
        internal string orderField;
        internal int limit = 100;
        internal bool count;

        public void WhereGreaterThan(string field, object value) { greaterField = field; greaterThan = value; }
        public void OrderByDescending(string field) { orderField = field; }
        public void Limit(int limit) { this.limit = limit; }
        public void Count() { count = true; }
    }

    public class BmobUnity : MonoBehaviour
    {
        private static readonly Dictionary<string, List<Dictionary<string, object>>> tables = new Dictionary<string, List<Dictionary<string, object>>>();
        private static int nextObject;

        public string applicationId { get; private set; }

        /// <summary>
        /// Only the application id is kept and the REST key is ignored, and no server is contacted,
        /// unlike the SDK, which sends these keys with its requests.
        /// </summary>
        public void initialize(string appId, string restKey) { applicationId = appId; }

        /// <summary>Host: empties every table, for tests.</summary>
        public static void ClearTables() { tables.Clear(); }

        public void Create(string tableName, BmobTable data, BmobCallback<CreateCallbackData> callback)
        {
            if (!tables.TryGetValue(tableName, out List<Dictionary<string, object>> rows)) tables[tableName] = rows = new List<Dictionary<string, object>>();
            BmobOutput output = new BmobOutput();
            data.write(output, true);
            int id = 0;
            foreach (Dictionary<string, object> r in rows) id = Math.Max(id, (int)r["ID"]);
            Dictionary<string, object> row = output.fields;
            // One counter over all tables gives ids as ten lowercase hex digits, so the third row
            // created in the process gets "0000000003", whereas Bmob's server makes its own ids.
            row["objectId"] = (++nextObject).ToString("x10");
            row["ID"] = id + 1;
            row["createdAt"] = row["updatedAt"] = Now();
            rows.Add(row);
            callback(new CreateCallbackData { objectId = (string)row["objectId"], createdAt = (string)row["createdAt"] }, null);
        }

        public void Get<T>(string tableName, string objectId, BmobCallback<T> callback) where T : BmobTable, new()
        {
            Dictionary<string, object> row = Row(tableName, objectId);
            if (row == null) { callback(null, NotFound(tableName, objectId)); return; }
            callback(Read<T>(row), null);
        }

        public void Update(string tableName, string objectId, BmobTable data, BmobCallback<UpdateCallbackData> callback)
        {
            Dictionary<string, object> row = Row(tableName, objectId);
            if (row == null) { callback(null, NotFound(tableName, objectId)); return; }
            BmobOutput output = new BmobOutput();
            data.write(output, false);
            foreach (KeyValuePair<string, object> field in output.fields) row[field.Key] = field.Value;
            row["updatedAt"] = Now();
            callback(new UpdateCallbackData { updatedAt = (string)row["updatedAt"] }, null);
        }

        public void Find<T>(string tableName, BmobQuery query, BmobCallback<QueryCallbackData<T>> callback) where T : BmobTable, new()
        {
            if (!tables.TryGetValue(tableName, out List<Dictionary<string, object>> rows)) { callback(null, NotFound(tableName, null)); return; }
            // Only int values are compared. A missing or non-int field counts as long.MinValue, so
            // it never passes WhereGreaterThan and sorts last, even a float field that Bmob would
            // compare as a number.
            List<Dictionary<string, object>> found = rows.FindAll(r => query.greaterField == null || Number(r, query.greaterField) > Convert.ToInt64(query.greaterThan.ToString()));
            if (query.orderField != null) found.Sort((a, b) => Number(b, query.orderField).CompareTo(Number(a, query.orderField)));
            int count = found.Count;
            if (found.Count > query.limit) found.RemoveRange(query.limit, found.Count - query.limit);
            List<T> results = found.ConvertAll(Read<T>);
            callback(new QueryCallbackData<T> { results = results, count = query.count ? count : 0 }, null);
        }

        private static Dictionary<string, object> Row(string tableName, string objectId)
        {
            if (!tables.TryGetValue(tableName, out List<Dictionary<string, object>> rows)) return null;
            return rows.Find(r => (string)r["objectId"] == objectId);
        }

        private static T Read<T>(Dictionary<string, object> row) where T : BmobTable, new()
        {
            T item = new T();
            item.readFields(new BmobInput(row));
            return item;
        }

        private static long Number(Dictionary<string, object> row, string field)
        {
            return row.TryGetValue(field, out object v) && v is int i ? i : long.MinValue;
        }

        private static Exception NotFound(string tableName, string objectId)
        {
            return new Exception("404 Not Found: " + tableName + (objectId == null ? string.Empty : "/" + objectId));
        }

        private static string Now() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); }
    }
}
