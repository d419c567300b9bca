/*
 * Maps between DataTable rows and objects of T by pairing column names with public property names
 * through reflection. DtToList and DataSetToIList create one T per row, so T needs a public
 * parameterless constructor. ToDataTable goes the other way, with one column per property and one
 * row per list item. Properties with no matching column keep their default values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data;

namespace Tool
{
    /// <summary>
    /// Object Relations Mapping
    /// </summary>
    public class ORM
    {
        /// <summary>
        /// Every cell is assigned in its string form, so each matched property must accept a
        /// string; SetValue throws for a property of another type such as int.
        /// </summary>
        public static List<T> DtToList<T>(DataTable dt)
        {
            List<T> res = new List<T>();
            foreach (DataRow dr in dt.Rows)
            {
                // step 1 初始化类对象
                T t = Activator.CreateInstance<T>();
                // step 2 构造类对象的的所有属性
                PropertyInfo[] props = t.GetType().GetProperties();
                foreach (PropertyInfo pi in props)
                {
                    // step 3 如果列名等于属性名
                    if (dt.Columns.Contains(pi.Name))
                    {
                        // step 4 把 datarow 数据装配到类对象("属性") ，这个过程叫做映射。
                        object val = dr[pi.Name];
                        // DBNull.Value turns into "", so null cells and empty strings are both
                        // skipped and the property keeps its default.
                        if (val.ToString() != "")// 非空处理
                        {
                            pi.SetValue(t, val.ToString(), null);// 设定值，统一按字符串赋值
                        }
                    }
                }
                res.Add(t);
            }
            return res;
        }
        public static DataTable ToDataTable<T>(List<T> list)
        {
            DataTable dt = new DataTable();
            Type type = typeof(T);
            List<PropertyInfo> properties = new List<PropertyInfo>();
            Array.ForEach(type.GetProperties(), p =>
            {
                properties.Add(p);
                // Column types are the property types, so the table keeps the same value types as
                // T.
                dt.Columns.Add(p.Name, p.PropertyType);
            });

            // An empty list gives a table with columns but no rows.
            foreach (var item in list)
            {
                DataRow row = dt.NewRow();
                properties.ForEach(p => { row[p.Name] = p.GetValue(item, null); });
                dt.Rows.Add(row);
            }
            return dt;
        }
        /// <summary>
        /// DataTable转化为List
        /// </summary>
        /// <typeparam name="T"> List中T类型 </typeparam>
        /// <param name="p_Data"> 填充的表 </param>
        /// <returns> List </returns>
        public static List<T> DataSetToIList<T>(DataTable p_Data, bool bPcba = false)
        {
            // 检查
            if (p_Data == null || p_Data.Rows.Count < 0)
                return null;

            // 集合中存储T类型
            List<T> result = new List<T>();

            // A null table gives null; a table with no rows gives an empty list.
            for (int j = 0; j < p_Data.Rows.Count; j++)
            {
                // 类型初始化
                T t = (T)Activator.CreateInstance(typeof(T));
                // 根据列名与类型中属性的对应关系，为类的属性赋值
                PropertyInfo[] propertyInfos = t.GetType().GetProperties();

                foreach (PropertyInfo propertyInfo in propertyInfos)
                {
                    for (int i = 0; i < p_Data.Columns.Count; i++)
                    {
                        // Names must match exactly, because string Equals is case-sensitive; the
                        // break below stops at the first matching column.
                        if (propertyInfo.Name.Equals(p_Data.Columns[i].ColumnName))
                        {
                            // DBNull cells set the property to null. Other cells are assigned as
                            // they are, so the cell's type must be assignable to the property
                            // type.
                            if (p_Data.Rows[j][i] != System.DBNull.Value)
                            {
                                if (bPcba)
                                {
                                    // Only with bPcba, and only for these two properties, is the
                                    // cell converted with Convert.ToDateTime first, so a string
                                    // cell can fill a DateTime property.
                                    if (propertyInfo.Name.Equals("create_time") || propertyInfo.Name.Equals("state_time"))//pcba数据库时间字段转换为DateTime
                                    {
                                        propertyInfo.SetValue(t, Convert.ToDateTime(p_Data.Rows[j][i]), null);
                                    }
                                    else
                                        propertyInfo.SetValue(t, p_Data.Rows[j][i], null);
                                }
                                else
                                {
                                    propertyInfo.SetValue(t, p_Data.Rows[j][i], null);
                                }
                            }
                            else
                                propertyInfo.SetValue(t, null, null);

                            break;
                        }
                    }
                }
                result.Add(t);
            }

            return result;
        }
    }
}
