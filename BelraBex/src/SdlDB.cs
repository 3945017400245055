using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>The program's entry to the database: logging and the plain queries the PMS classes share.</summary>
    public partial class SdlDB
    {
        public enum LogType { Error, Aurora, DataSync, CRS }

        public static void WriteLog(string pMessage, LogType pType)
        {
            // The enum is cast by value, so LogType's order must match the values of
            // SBase.Utils.LogType.
            SBase.Utils.WriteLog(pMessage, (SBase.Utils.LogType)pType);
        }

        public static void APIWriteLog(int pVenueID, Exception pE, LogType pType)
        {
            WriteLog("Venue " + pVenueID.ToString() + ": " + pE, pType);
        }

        private static SPMS2CRS.PMS2WEB mPMS2WEB;
        private static string mPMS2WEBAddress;

        /// <summary>The CRS web service's client, when the venue's interfaces name a CRS address.</summary>
        public static SPMS2CRS.PMS2WEB PMS2WEB
        {
            get
            {
                string address = SdlCache.Interfaces.CRSAddress;
                if (string.IsNullOrEmpty(address)) return null;
                // The client is built again only when the configured address changes. With no
                // address the getter returns null, so callers must check for it.
                if (mPMS2WEB == null || mPMS2WEBAddress != address)
                {
                    mPMS2WEB = new SPMS2CRS.PMS2WEB(address);
                    mPMS2WEBAddress = address;
                }
                return mPMS2WEB;
            }
        }

        /// <summary>The SQL of the first and last name of the row of the table alias, e.g. of a contact or a user.</summary>
        public static string FullNameSql(string pAlias)
        {
            // TRIM drops the joining space when one name is missing: Firstname NULL and Lastname
            // 'X' give 'X', not ' X'.
            return "TRIM(CONCAT(COALESCE(" + pAlias + ".Firstname,''),' ',COALESCE(" + pAlias + ".Lastname,'')))";
        }

        public static string SQLSetIdStr(int pID)
        {
            return SBase.Utils.SQLSetIdStr(pID);
        }

        /// <summary>Runs a query and reads each row it returns.</summary>
        public static List<T> Query<T>(string pSql, Func<IDataRecord, T> pRead)
        {
            List<T> list = new List<T>();
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand(pSql);
                using (var reader = db.ExecuteReader())
                    while (reader.Read())
                        list.Add(pRead(reader));
            }
            return list;
        }

        /// <summary>The first value of the query's first row, or null.</summary>
        public static object Scalar(string pSql)
        {
            // A NULL value and an empty result both give null.
            List<object> values = Query(pSql, r => r.IsDBNull(0) ? null : r.GetValue(0));
            return values.Count > 0 ? values[0] : null;
        }

        public static int Execute(string pSql)
        {
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand(pSql);
                return db.ExecuteNonQuery();
            }
        }

        public static DataTable GetTable(string pSql)
        {
            DataTable table = new DataTable();
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand(pSql);
                using (var adapter = db.CreateAdapter()) adapter.Fill(table);
            }
            return table;
        }

        /// <summary>
        /// Loads the first row that the condition selects into the object's public properties and fields
        /// of the same names as its columns. A NULL number is -1, a NULL text is empty.
        /// </summary>
        public static bool LoadRow(object pTarget, string pTable, string pWhere, bool pPrivateFields = false)
        {
            // pWhere goes after WHERE as it is, so it may carry ORDER BY or LIMIT to choose which
            // row comes first.
            DataTable table = GetTable("SELECT * FROM " + pTable + " WHERE " + pWhere);
            if (table.Rows.Count == 0) return false;
            Fill(pTarget, table.Rows[0], pPrivateFields);
            return true;
        }

        /// <summary>Each row that the query returns, as a new object filled as LoadRow fills one.</summary>
        public static List<T> LoadRows<T>(string pSql) where T : new()
        {
            List<T> list = new List<T>();
            foreach (DataRow row in GetTable(pSql).Rows)
            {
                T item = new T();
                Fill(item, row, false);
                list.Add(item);
            }
            return list;
        }

        /// <summary>Sets the object's members from the row's columns of the same names, as LoadRow does.</summary>
        public static void Fill(object pTarget, DataRow pRow, bool pPrivateFields)
        {
            foreach (DataColumn column in pRow.Table.Columns)
            {
                MemberInfo member = findMember(pTarget.GetType(), column.ColumnName, pPrivateFields);
                if (member == null) continue;
                Type type = memberType(member);
                // Only simple types are set; lists, other objects and nullable members such as
                // int? are left as they are.
                if (!(type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid))) continue;
                object value = pRow[column];
                if (value == DBNull.Value)
                    value = type == typeof(string) ? "" : type == typeof(int) || type == typeof(long) || type == typeof(short) ? Convert.ChangeType(-1, type) : type.IsValueType ? Activator.CreateInstance(type) : null;
                else
                    value = type.IsEnum ? Enum.ToObject(type, Convert.ToInt32(value)) : type == typeof(Guid) ? new Guid(value.ToString()) : Convert.ChangeType(value, type);
                setMember(pTarget, member, value);
            }
        }

        /// <summary>
        /// Saves the object as its table's row of the key its key member holds: a new row (and a new key) when
        /// the key is 0 or less or has no row yet, else an update.
        /// </summary>
        public static bool SaveEntity(object pEntity, string pTable, string pKeyColumn)
        {
            MemberInfo key = findMember(pEntity.GetType(), pKeyColumn);
            int id = Convert.ToInt32(getMember(pEntity, key));
            // isNew is worked out before a new key is given. So an id above 0 with no row is
            // inserted under that same id, not under a new one.
            bool isNew = id <= 0 || SBase.Utils.CountRows(pTable, "WHERE " + pKeyColumn + "=" + id) == 0;
            // The new key is set on the object, so after the save the caller holds the row's id.
            if (id <= 0) setMember(pEntity, key, SdlSequence.GetNextValue(pTable));
            return SaveRow(pEntity, pTable, pKeyColumn, isNew);
        }

        /// <summary>
        /// Writes the object's public properties and fields into the table's columns of the same names,
        /// as a new row or over the row of its key. An id of 0 or less is stored as NULL.
        /// </summary>
        public static bool SaveRow(object pSource, string pTable, string pKeyColumn, bool pIsNew)
        {
            // Only the current database's columns that have a member of the same name are written.
            // Members with no column are ignored.
            List<string> columns = Query("SELECT COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA=DATABASE() AND TABLE_NAME='" + pTable + "'", r => r.GetString(0));
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (string column in columns)
            {
                MemberInfo member = findMember(pSource.GetType(), column);
                if (member == null) continue;
                object value = getMember(pSource, member);
                // Only int columns whose names end in "ID" become NULL at 0 or less. A Quantity of
                // 0 is stored as 0, but a ProductID of 0 becomes NULL.
                if ((value is int && (int)value <= 0 && column.EndsWith("ID")) || (value is DateTime && (DateTime)value == DateTime.MinValue)) value = DBNull.Value;
                else if (value is Enum) value = Convert.ToInt32(value);
                values[column] = value;
            }
            // Parameters are named after the columns. The UPDATE's WHERE reuses the key's
            // parameter, so the key column must be among the matched columns.
            string sql = pIsNew
                ? "INSERT INTO " + pTable + " (" + string.Join(",", values.Keys) + ") VALUES (@" + string.Join(",@", values.Keys) + ")"
                : "UPDATE " + pTable + " SET " + string.Join(",", values.Keys.Select(n => n + "=@" + n)) + " WHERE " + pKeyColumn + "=@" + pKeyColumn;
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand(sql);
                foreach (KeyValuePair<string, object> value in values)
                    db.AddParameter("@" + value.Key, value.Value is decimal ? DbType.Decimal : value.Value is string ? DbType.String : DbType.Object, value.Value, ParameterDirection.Input);
                // An update of a key with no row affects nothing and returns false.
                return db.ExecuteNonQuery() > 0;
            }
        }

        /// <summary>The writable property or field of the name; with pPrivateFields also the private field "m" + name.</summary>
        private static MemberInfo findMember(Type pType, string pName, bool pPrivateFields = false)
        {
            // IgnoreCase lets a member like accountID match the column AccountID.
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            PropertyInfo property = pType.GetProperty(pName, flags);
            // A property that cannot be both read and written falls through to a field of the same
            // name.
            if (property != null && property.CanRead && property.CanWrite) return property;
            FieldInfo field = pType.GetField(pName, flags);
            if (field != null || !pPrivateFields) return field;
            // With pPrivateFields, a column TransactionID can fill a private field mTransactionID.
            return pType.GetField("m" + pName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase);
        }

        private static Type memberType(MemberInfo pMember)
        {
            return pMember is PropertyInfo ? ((PropertyInfo)pMember).PropertyType : ((FieldInfo)pMember).FieldType;
        }

        private static object getMember(object pTarget, MemberInfo pMember)
        {
            return pMember is PropertyInfo ? ((PropertyInfo)pMember).GetValue(pTarget) : ((FieldInfo)pMember).GetValue(pTarget);
        }

        private static void setMember(object pTarget, MemberInfo pMember, object pValue)
        {
            if (pMember is PropertyInfo) ((PropertyInfo)pMember).SetValue(pTarget, pValue);
            else ((FieldInfo)pMember).SetValue(pTarget, pValue);
        }

        public static int GetInt(IDataRecord r, string pColumn)
        {
            object value = r[pColumn];
            // These readers map NULL as Fill does: -1 for an int, "" for text, 0 for a decimal,
            // false for a bool and MinValue for a date.
            return value == DBNull.Value ? -1 : Convert.ToInt32(value);
        }

        public static string GetString(IDataRecord r, string pColumn)
        {
            object value = r[pColumn];
            return value == DBNull.Value ? "" : value.ToString();
        }

        public static decimal GetDecimal(IDataRecord r, string pColumn)
        {
            object value = r[pColumn];
            return value == DBNull.Value ? 0 : Convert.ToDecimal(value);
        }

        public static bool GetBool(IDataRecord r, string pColumn)
        {
            object value = r[pColumn];
            return value != DBNull.Value && Convert.ToBoolean(value);
        }

        public static DateTime GetDate(IDataRecord r, string pColumn)
        {
            object value = r[pColumn];
            return value == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(value);
        }
    }
}
