/*
 * Maps DataTable rows to objects by name, one new T per row; an empty table gives an empty list.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace ControllerLib.Business.Convert
{
    /// <summary>
    /// DataTable 转为 T 的列表：同名列赋给同名属性，空值保持默认
    /// </summary>
    public class DataTableConvert<T> where T : new()
    {
        public List<T> ConvertToList(DataTable dt)
        {
            List<T> list = new List<T>();
            foreach (DataRow dr in dt.Rows)
            {
                T item = new T();
                foreach (PropertyInfo property in typeof(T).GetProperties())
                {
                    // Extra columns are ignored, and a property with no matching column stays at
                    // its default.
                    if (dt.Columns.Contains(property.Name) && !dr.IsNull(property.Name))
                    {
                        // ChangeType converts the cell to the property type, e.g. an int cell 5
                        // becomes 5m for a decimal property.
                        property.SetValue(item, System.Convert.ChangeType(dr[property.Name], property.PropertyType));
                    }
                }
                list.Add(item);
            }
            return list;
        }
    }
}
