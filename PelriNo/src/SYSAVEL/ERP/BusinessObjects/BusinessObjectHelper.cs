/*
 * Maps rows of a database table to plain objects and back, using reflection over each type's
 * public properties. The select methods run a command and hand the reader to
 * PopulateObjectsFromReader, which creates one object per row and fills each property whose name
 * matches a column. Insert and Update walk the same property list from GetDataProperties. They
 * turn each value into a typed SqlParameter through GetPropertyDBValue and GetSqlParameter, and
 * use the DataField attribute to find key and identity columns. Column and parameter names are the
 * property names, so a property must be spelled like its column to be read or written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using PelriNo.Helpers;

namespace SYSAVEL.ERP.BusinessObjects
{
    public class BusinessObjectBase<TField> where TField : struct
    {
        /// <summary>
        /// The struct constraint still admits types such as int, so the enum check happens here at
        /// run time; creating a derived object whose TField is not an enum throws
        /// InvalidOperationException.
        /// </summary>
        public BusinessObjectBase()
        {
            if (!typeof(TField).IsEnum)
                throw new InvalidOperationException(typeof(TField).Name + " is not an enum");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event's property name is field.ToString(), so each enum member must be spelled like
        /// the property it reports, e.g. Field.Notes reports "Notes".
        /// </summary>
        protected void RaisePropertyChanged(TField field)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(field.ToString()));
        }
    }

    /// <summary>
    /// TBusinessObject needs a public parameterless constructor, because PopulateObjectsFromReader
    /// creates every instance through it.
    /// </summary>
    public static class BusinessObjectHelper<TBusinessObject> where TBusinessObject : class
    {
        /// <summary>
        /// Runs the same query as SelectByField and returns the first object, or null when no row
        /// matches; any further matching rows are read and dropped.
        /// </summary>
        public static TBusinessObject SelectSingleRowByField(string field, object value, string tableName)
        {
            var rtn = SelectByField(field, value, tableName);
            if (rtn.Count > 0)
                return rtn[0];
            else
                return default(TBusinessObject);
        }

        public static TBusinessObject SelectSingleRowByQuery(string sql)
        {
            var rtn = SelectByQuery(sql);
            if (rtn.Count > 0)
                return rtn[0];
            else
                return default(TBusinessObject);
        }

        public static List<TBusinessObject> SelectAll(string dataTable)
        {
            return BusinessObjectHelper<TBusinessObject>.SelectByField("1", "1", dataTable);
        }

        public static List<TBusinessObject> SelectByField(string field, object value, string dataTable)
        {
            using (IDbConnection cn = ConnectionHelper.CreateConnection())
            {
                try
                {
                    IDbCommand cmd = cn.CreateCommand();
                    cmd.CommandText = string.Format("SELECT * FROM {0} WHERE {1} = @{1}", dataTable, field);
                    IDbDataParameter param = cmd.CreateParameter();
                    param.ParameterName = "@" + field;
                    param.Value = value;
                    cmd.Parameters.Add(param);
                    using (IDataReader dataReader = cmd.ExecuteReader())
                    {
                        return PopulateObjectsFromReader(dataReader);
                    }
                }
                catch
                {
                    // Any error, such as a bad column name or a failed connection, is passed on to
                    // the caller, so a failure is not mistaken for finding no rows.
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs sql exactly as given, with no parameters; columns without a matching property are
        /// ignored, and properties without a column keep their defaults.
        /// </summary>
        public static List<TBusinessObject> SelectByQuery(string sql)
        {
            using (IDbConnection cn = ConnectionHelper.CreateConnection())
            {
                IDbCommand cmd = cn.CreateCommand();
                cmd.CommandText = sql;
                using (IDataReader dataReader = cmd.ExecuteReader())
                {
                    return PopulateObjectsFromReader(dataReader);
                }
            }
        }

        /// <summary>
        /// Deletes through a new XPO Session rather than ConnectionHelper, binding value as the one
        /// named parameter. It returns true whenever ExecuteNonQuery returns, even if no row was
        /// deleted, so a failure shows only as an exception.
        /// </summary>
        public static bool DeleteByField(string field, object value, string dataTable)
        {
            var variable = "@" + field;
            using (var session = new DevExpress.Xpo.Session())
            {
                session.ExecuteNonQuery(
                    string.Format("DELETE FROM {0} WHERE {1} = {2}", dataTable, field, variable),
                    new[] { variable },
                    new[] { value });
                return true;
            }
        }

        /// <summary>
        /// The filter is pasted after WHERE as written, and the method reports true whatever number
        /// of rows is removed.
        /// </summary>
        public static bool DeleteByFilter(string filter, string dataTable)
        {
            using (var session = new DevExpress.Xpo.Session())
            {
                session.ExecuteNonQuery(
                    string.Format("DELETE FROM {0} WHERE {1}", dataTable, filter));
                return true;
            }
        }

        public static bool Insert(TBusinessObject businessObject, string tableName)
        {
            using (IDbConnection cn = ConnectionHelper.CreateConnection())
            {
                IDbCommand cmd = cn.CreateCommand();

                var propertyInfoArray = GetDataProperties(typeof(TBusinessObject));

                var fieldNames = new List<string>();
                var identityProperties = new List<PropertyInfo>();
                foreach (var propertyInfo in propertyInfoArray)
                {
                    //GET identity parameters
                    var customAttributes = propertyInfo.GetCustomAttributes(typeof(DataFieldAttribute), false);
                    if (customAttributes != null && customAttributes.Length > 0)
                    {
                        var attribute = customAttributes[0] as DataFieldAttribute;
                        // A property needs both the PrimaryKey and the Identity flag to be left
                        // out of the column list.
                        if (attribute.IsPrimaryKey && attribute.IsIdentity)
                        {
                            var sqlParameter = GetSqlParameter(propertyInfo);
                            // Output direction lets the database fill this parameter; its name is
                            // not added to fieldNames, so it never appears in the INSERT column
                            // list.
                            sqlParameter.Direction = ParameterDirection.Output;
                            cmd.Parameters.Add(sqlParameter);
                            identityProperties.Add(propertyInfo);
                            continue;
                        }
                    }

                    //GET normal parameters
                    var propertyValue = GetPropertyDBValue(businessObject, propertyInfo);
                    var parameter = GetSqlParameter(propertyInfo, propertyValue);
                    // GetSqlParameter only picks the SQL type from the value; the value itself is
                    // set here, after DBValue mapping and DBNull conversion.
                    parameter.Value = propertyValue;
                    cmd.Parameters.Add(parameter);
                    fieldNames.Add(propertyInfo.Name);
                }

                // The "@{2}" and the ",@" separator together put an @ before every name, turning
                // Name,Code into @Name,@Code.
                cmd.CommandText = string.Format("INSERT INTO {0}({1}) VALUES(@{2});",
                    tableName,
                    string.Join(",", fieldNames),
                    string.Join(",@", fieldNames));

                foreach (var propertyInfo in identityProperties)
                {
                    cmd.CommandText += string.Format("SELECT @{0} = SCOPE_IDENTITY();", propertyInfo.Name);
                }

                cmd.ExecuteNonQuery();

                // Output values exist only after ExecuteNonQuery, so the new identity is copied
                // back into the object here.
                foreach (var propertyInfo in identityProperties)
                {
                    IDataParameter returnValue = (IDataParameter)cmd.Parameters["@" + propertyInfo.Name];
                    propertyInfo.SetValue(businessObject, returnValue.Value, null);
                }

                return true;
            }
        }

        public static bool Update(TBusinessObject businessObject, string tableName)
        {
            using (var connection = ConnectionHelper.CreateConnection())
            {
                IDbCommand cmd = connection.CreateCommand();

                var propertyInfoArray = GetDataProperties(typeof(TBusinessObject));

                var fieldNames = new List<string>();
                var wcs = new List<string>();
                foreach (var propertyInfo in propertyInfoArray)
                {
                    //GET normal parameters
                    var propertyValue = GetPropertyDBValue(businessObject, propertyInfo);
                    var sqlParameter = GetSqlParameter(propertyInfo, propertyValue);
                    sqlParameter.Value = propertyValue;
                    cmd.Parameters.Add(sqlParameter);

                    object[] attributes;
                    attributes = propertyInfo.GetCustomAttributes(typeof(DataFieldAttribute), false);
                    DataFieldAttribute dataFieldAttribute = null;
                    if (attributes != null && attributes.Length > 0) dataFieldAttribute = attributes[0] as DataFieldAttribute;
                    var stmt = string.Format("{0} = @{0}", propertyInfo.Name);
                    if (dataFieldAttribute != null && dataFieldAttribute.IsPrimaryKey) wcs.Add(stmt);
                    else fieldNames.Add(stmt);
                }

                if (wcs.Count == 0)
                    throw new InvalidOperationException(typeof(TBusinessObject).Name + " has no primary-key property");
                cmd.CommandText = string.Format("UPDATE {0} SET {1}", tableName, string.Join(",", fieldNames));
                // A type without any key property is rejected above, so the UPDATE always has a
                // WHERE clause. The {0} argument is ignored by the format.
                if (wcs.Count > 0) cmd.CommandText += string.Format(" WHERE {1}", tableName, string.Join(" AND ", wcs));

                var returnValue = cmd.ExecuteNonQuery();

                return returnValue > 0;
            }
        }

        /// <summary>
        /// Reads through the property getter, so a computed getter's result is what gets stored. A
        /// matching DBValue swaps the value, then null, Guid.Empty or DateTime.MinValue become
        /// DBNull. E.g. [DBValue(0, null)] on an int holding 0 gives null, then DBNull, so the
        /// column is written as NULL.
        /// </summary>
        private static object GetPropertyDBValue(TBusinessObject businessObject, PropertyInfo pi)
        {
            object propertyValue = pi.GetValue(businessObject, null);
            var dbValueAttributes = pi.GetCustomAttributes(typeof(DBValueAttribute), false);
            if (dbValueAttributes != null && dbValueAttributes.Length > 0)
            {
                foreach (DBValueAttribute dbValueAttribute in dbValueAttributes)
                {
                    // Equals on boxed values also compares types, so an int SystemValue of 0 does
                    // not match a long 0 or a short 0.
                    if (dbValueAttribute.SystemValue.Equals(propertyValue))
                    {
                        propertyValue = dbValueAttribute.DBValue;
                        break;
                    }
                }
            }

            if (IsConvertToDBNull(propertyValue))
                propertyValue = DBNull.Value;

            return propertyValue;
        }

        /// <summary>
        /// Keeps value-type and string properties, and arrays judged by their element type, so
        /// byte[] stays. Other class-typed properties and any marked NonDataField are dropped. The
        /// same list drives reading, inserting and updating, so excluding a property removes it
        /// from all three.
        /// </summary>
        private static PropertyInfo[] GetDataProperties(Type type)
        {
            var result = new List<PropertyInfo>();
            PropertyInfo[] propertyInfos = type.GetProperties();
            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                Type itemType = propertyInfo.PropertyType;
                if (itemType.IsArray)
                    itemType = itemType.GetElementType();
                if (itemType.IsClass && itemType != typeof(string))
                {
                    continue;
                }

                object[] attributes = propertyInfo.GetCustomAttributes(typeof(NonDataFieldAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    continue;
                }

                result.Add(propertyInfo);
            }
            return result.ToArray();
        }

        /// <summary>
        /// The SqlDbType is chosen from the declared property type, and value is looked at only for
        /// strings. A type not listed, such as an enum or a nullable, keeps SqlParameter's default,
        /// which infers the type from the value set later.
        /// </summary>
        private static SqlParameter GetSqlParameter(PropertyInfo pi, object value = null)
        {
            var parameter = new SqlParameter { ParameterName = "@" + pi.Name };
            if (pi.PropertyType == typeof(Byte[])) parameter.SqlDbType = SqlDbType.VarBinary;

            if (pi.PropertyType == typeof(String))
            {
                parameter.SqlDbType = SqlDbType.VarChar;
                // Null and DBNull leave the type at VarChar; otherwise the scan stops at the first
                // qualifying character, so "Café" becomes NVarChar at the é while "Cafe" stays
                // VarChar.
                if (value != null && value != DBNull.Value)
                {
                    string str = value.ToString();
                    for (int i = 0; i < str.Length; i++)
                    {
                        char ch = str[i];
                        var uc = char.GetUnicodeCategory(ch);
                        // A string becomes NVarChar if it holds an OtherLetter character or any
                        // other non-ASCII character; plain ASCII text stays VarChar.
                        if (uc == System.Globalization.UnicodeCategory.OtherLetter || ch > '\u007F')
                        {
                            parameter.SqlDbType = SqlDbType.NVarChar;
                            break;
                        }
                    }
                }
            }

            else if (pi.PropertyType == typeof(Boolean)) parameter.SqlDbType = SqlDbType.Bit;
            else if (pi.PropertyType == typeof(Byte)) parameter.SqlDbType = SqlDbType.TinyInt;
            else if (pi.PropertyType == typeof(Char)) parameter.SqlDbType = SqlDbType.Char;
            else if (pi.PropertyType == typeof(DateTime)) parameter.SqlDbType = SqlDbType.DateTime;
            else if (pi.PropertyType == typeof(Decimal)) parameter.SqlDbType = SqlDbType.Decimal;
            else if (pi.PropertyType == typeof(Double)) parameter.SqlDbType = SqlDbType.Decimal;
            else if (pi.PropertyType == typeof(Single)) parameter.SqlDbType = SqlDbType.Float;
            else if (pi.PropertyType == typeof(Int16)) parameter.SqlDbType = SqlDbType.SmallInt;
            else if (pi.PropertyType == typeof(Int32)) parameter.SqlDbType = SqlDbType.Int;
            else if (pi.PropertyType == typeof(Int64)) parameter.SqlDbType = SqlDbType.BigInt;
            else if (pi.PropertyType == typeof(Guid)) parameter.SqlDbType = SqlDbType.UniqueIdentifier;

            return parameter;
        }

        /// <summary>
        /// If the type has no public parameterless constructor, GetConstructor returns null and the
        /// Invoke call throws; objects are returned in reader order.
        /// </summary>
        private static List<TBusinessObject> PopulateObjectsFromReader(IDataReader dataReader)
        {
            var result = new List<TBusinessObject>();
            while (dataReader.Read())
            {
                Type type = typeof(TBusinessObject);
                ConstructorInfo constructorInfo = type.GetConstructor(Type.EmptyTypes);
                TBusinessObject obj2 = constructorInfo.Invoke(null) as TBusinessObject;
                PopulateBusinessObjectFromReader(obj2, dataReader);

                result.Add(obj2);
            }
            return result;
        }

        /// <summary>
        /// A property is set only if a column of the same name exists, and a NULL column leaves it
        /// untouched. DBValue mappings are not reversed here: a column stored as NULL for a 0 value
        /// just leaves the int property at 0.
        /// </summary>
        private static void PopulateBusinessObjectFromReader(TBusinessObject businessObject, IDataReader dataReader)
        {
            var pia = GetDataProperties(typeof(TBusinessObject));

            foreach (PropertyInfo propertyInfo in pia)
            {
                if (!IsColumnExists(dataReader, propertyInfo.Name))
                {
                    continue;
                }
                int ordinal = dataReader.GetOrdinal(propertyInfo.Name);
                if (!dataReader.IsDBNull(ordinal))
                {
                    object value = null;
                    // Char takes the first character of the string; property types not listed get
                    // the raw GetValue result, which SetValue must be able to assign.
                    if (propertyInfo.PropertyType == typeof(String)) value = dataReader.GetString(ordinal);
                    else if (propertyInfo.PropertyType == typeof(Boolean)) value = dataReader.GetBoolean(ordinal);
                    else if (propertyInfo.PropertyType == typeof(Byte)) value = dataReader.GetByte(ordinal);
                    else if (propertyInfo.PropertyType == typeof(Char)) value = dataReader.GetString(ordinal)[0];
                    else if (propertyInfo.PropertyType == typeof(DateTime)) value = dataReader.GetDateTime(ordinal);
                    else if (propertyInfo.PropertyType == typeof(Decimal)) value = dataReader.GetDecimal(ordinal);
                    else if (propertyInfo.PropertyType == typeof(Double)) value = dataReader.GetDouble(ordinal);
                    else if (propertyInfo.PropertyType == typeof(Single)) value = dataReader.GetFloat(ordinal);
                    else if (propertyInfo.PropertyType == typeof(Int16)) value = dataReader.GetInt16(ordinal);
                    else if (propertyInfo.PropertyType == typeof(Int32)) value = dataReader.GetInt32(ordinal);
                    else if (propertyInfo.PropertyType == typeof(Int64)) value = dataReader.GetInt64(ordinal);
                    else if (propertyInfo.PropertyType == typeof(Guid)) value = dataReader.GetGuid(ordinal);
                    else value = dataReader.GetValue(ordinal);

                    propertyInfo.SetValue(businessObject, value, null);
                }
            }
        }

        /// <summary>
        /// Case is ignored, so a property "Id" matches a column "ID".
        /// </summary>
        static bool IsColumnExists(IDataReader dataReader, string columnName)
        {
            for (int i = 0; i < dataReader.FieldCount; i++)
            {
                if (dataReader.GetName(i).Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Contains uses Equals, so boxed Guid.Empty and DateTime.MinValue match by value; every
        /// other Guid or date, and every number including 0, passes through unchanged.
        /// </summary>
        private static bool IsConvertToDBNull(object value)
        {
            List<object> o = new List<object>() { null, Guid.Empty, DateTime.MinValue };
            return o.Contains(value);
        }

    }


    /// <summary>
    /// Of these flags the helper reads only IsPrimaryKey, for Update's WHERE clause and Insert, and
    /// IsIdentity, for Insert's output parameters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DataFieldAttribute : Attribute
    {
        public bool IsPrimaryKey { get; set; }
        public bool IsIdentity { get; set; }
        public bool IsForeignKey { get; set; }
        public bool IsNullable { get; set; }
        public bool IsUnique { get; set; }

        /// <summary>
        /// Each listed DataFieldType sets its flag; repeats change nothing, and with no arguments
        /// every flag stays false.
        /// </summary>
        public DataFieldAttribute(params DataFieldType[] attributeTypes)
        {
            foreach (var attributeType in attributeTypes)
            {
                switch (attributeType)
                {
                    case DataFieldType.ForeignKey:
                        IsForeignKey = true;
                        break;
                    case DataFieldType.Identity:
                        IsIdentity = true;
                        break;
                    case DataFieldType.Nullable:
                        IsNullable = true;
                        break;
                    case DataFieldType.PrimaryKey:
                        IsPrimaryKey = true;
                        break;
                    case DataFieldType.Unique:
                        IsUnique = true;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// GetDataProperties drops any property carrying this attribute, so such a property is never
    /// read from or written to the table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NonDataFieldAttribute : Attribute
    {
        public NonDataFieldAttribute()
        {
        }
    }

    /// <summary>
    /// Pairs an in-memory value with the value stored in its place, applied only when Insert or
    /// Update writes. AllowMultiple keeps its default of false, so a property has at most one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DBValueAttribute : Attribute
    {
        public DBValueAttribute(object systemValue, object dbValue)
        {
            // GetPropertyDBValue calls SystemValue.Equals, so SystemValue cannot be null; null
            // property values already become DBNull without any attribute.
            this.SystemValue = systemValue ?? throw new Exception("SystemValue must not be null!");
            this.DBValue = dbValue;
        }

        public object SystemValue { get; set; }
        public object DBValue { get; set; }
    }
}
