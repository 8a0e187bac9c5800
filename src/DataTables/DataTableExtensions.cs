/*
 * Turns a list into a DataTable in one of two ways. ToNamedDataTable reads properties of T through
 * TypeDescriptor and types each column by its property, while a list of value types or strings
 * becomes a single column. ReflectToDataTable reads public properties of the first element's
 * runtime type by reflection and adds columns by name only. The two methods share no state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using XToiV4YeXm1xKsdlJUB;

namespace DataTables
{
    internal static class DataTableExtensions
    {
        /// <summary>
        /// List转DataTable
        /// </summary>
        public static DataTable ToNamedDataTable<T>(this IList<T> _data, string DataTableName)
        {
            DataTable dt = new DataTable(DataTableName);
            // Value types and strings are not spread over their properties; each item fills the
            // one column instead.
            if (typeof(T).IsValueType || typeof(T).Equals(typeof(string)))
            {
                DataColumn dc = new DataColumn(wCOY8EYKOYb7g4MyHfi.xKIPDWyEYD(6810));
                dt.Columns.Add(dc);
                foreach (var item in _data)
                {
                    DataRow dr = dt.NewRow();
                    dr[0] = item;
                    dt.Rows.Add(dr);
                }
            }
            else
            {
                PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(typeof(T));
                foreach (PropertyDescriptor pd in pdc)
                {
                    // Nullable<T> is unwrapped because DataColumn does not accept it; null values
                    // are stored as DBNull below.
                    dt.Columns.Add(pd.Name, Nullable.GetUnderlyingType(pd.PropertyType) ?? pd.PropertyType);
                }

                foreach (var item in _data)
                {
                    DataRow dr = dt.NewRow();
                    foreach (PropertyDescriptor pd in pdc)
                    {
                        // A getter that throws leaves only that cell as DBNull, and the row is
                        // still added.
                        try
                        {
                            dr[pd.Name] = pd.GetValue(item) ?? DBNull.Value;
                        }
                        catch (Exception)
                        {
                            dr[pd.Name] = DBNull.Value;
                        }
                    }
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }

        /// <summary>  
        /// 将泛类型集合List类转换成DataTable  
        /// </summary>  
        /// <param name="list">泛类型集合</param>  
        public static DataTable ReflectToDataTable<T>(List<T> list)
        {
            // A null or empty list has no element to take properties from, so an empty table with
            // no name is returned.
            if (list == null || list.Count <= 0)
            {
                return new DataTable();
            }
            // Columns follow the runtime type, not T; a List<object> holding one class gets that
            // class's properties.
            Type elementType = list[0].GetType();

            System.Reflection.PropertyInfo[] proInfo = elementType.GetProperties();

            DataTable dt = new DataTable(wCOY8EYKOYb7g4MyHfi.xKIPDWyEYD(6820));
            for (int i = 0; i < proInfo.Length; i++)
            {
                dt.Columns.Add(proInfo[i].Name);
            }
            foreach (var item in list)
            {
                object t = item;
                // Every item must have exactly that runtime type, so a subclass instance throws.
                if (t.GetType() != elementType)
                {
                    throw new Exception(wCOY8EYKOYb7g4MyHfi.xKIPDWyEYD(6828));
                }
                var values = new object[proInfo.Length];
                for (int i = 0; i < proInfo.Length; i++)
                {
                    values[i] = proInfo[i].GetValue(t, null);
                }
                // Values fill columns by position in proInfo order; columns added by name alone
                // default to string type.
                dt.Rows.Add(values);
            }
            return dt;
        }
    }
}
