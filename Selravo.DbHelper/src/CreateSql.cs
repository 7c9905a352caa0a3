/*
 * Builds parameterized SQL text and DbParameter lists from an entity object by reflecting over its
 * public properties, and fills an entity back from a DataRow. Each public entry point first runs
 * RefEntity. RefEntity caches the entity type, its properties and the table name in instance
 * fields that the helpers then read, so all of these follow whichever entity was passed most
 * recently. Scalar properties become single parameters. A fixed set of List and HashSet element
 * types become OR lists, date ranges, or a first-element parameter, and properties whose type name
 * contains "MODEL" are skipped. DbHelper supplies the database type, the parameter prefix and the
 * parameter factory.
 */
using Selravo.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Selravo.DbHelper
{
    /// <summary>
    /// 生成通用SQL
    /// </summary>
    public class CreateSql
    {
        /// <summary>
        /// 表名
        /// </summary>
        private string tabName;

        /// <summary>
        /// 表名
        /// </summary>
        public string TabName
        {
            get
            {
                // Returns the table name cached by RefEntity; it stays null until some method has
                // been given an entity.
                return tabName;
            }
        }

        /// <summary>
        /// 实例化数据库访问类
        /// </summary>
        private DbHelper dbHelper;

        /// <summary>
        /// 实例化通用sql
        /// </summary>
        /// <param name="dbHelper"></param>
        public CreateSql(DbHelper dbHelper)
        {
            // The helper is read for DataBaseType, ParamPrefix and DbProvider, which choose the
            // date syntax, prefix the placeholders and create every DbParameter.
            this.dbHelper = dbHelper;
        }

        /// <summary>
        /// 类
        /// </summary>
        private Type tModel;

        /// <summary>
        /// 属性集
        /// </summary>
        private PropertyInfo[] pros;

        /// <summary>
        /// 根据实体进行一些共用字段的赋值
        /// </summary>
        /// <param name="objModel">实体</param>
        private void RefEntity(object objModel)
        {
            if (objModel == null)
            {
                throw new Exception("传入的实体为NULL，请仔细检查代码，错误位置：【Selravo.DbHelperSql.CreateSql.RefEntity(m)】");
            }

            // The properties and table name are refreshed only when the runtime type differs from
            // the cached one, so repeated calls with the same entity type reuse them; every
            // builder reads tabName and pros only after this has run.
            if (tModel != objModel.GetType())
            {
                tModel = objModel.GetType();

                pros = tModel.GetProperties();
                // A property obtained from tModel.GetProperties() reports tModel as its
                // ReflectedType, so the table name is the entity's class name (an entity of class
                // User targets table User); the type needs at least one public property for
                // pros[0] to exist.
                tabName = pros[0].ReflectedType.Name;
            }
        }

        /// <summary>
        /// 生成类似：select * from User where 1 = 1 and name = '张三'
        /// </summary>
        /// <param name="objModel">实体类对象</param>
        /// <param name="returnListPara">返回参数集</param>
        /// <returns></returns>
        public virtual StringBuilder CreateSqlQuery(object objModel, out List<DbParameter> returnListPara)
        {
            // The fragment is built first because that call runs RefEntity and sets tabName used
            // below; "where 1=1" lets every fragment begin with " and ". Example: {Name = "A"}
            // with prefix "@" gives "select User.* from User where 1=1 and User.Name = @Name".
            StringBuilder tWhereSql = CreateSqlQueryOrDelete(objModel, out returnListPara);

            StringBuilder rSql = new StringBuilder();
            rSql.Append("select ").Append(tabName).Append(".* from ").Append(tabName).Append(" where 1=1");
            rSql.Append(tWhereSql);

            return rSql;
        }

        /// <summary>
        /// 生成类似：select count(*) from （select User.*,Row_Number() over(order by Name) as RowNumber from User where 1=1 and Name like '%张%'）PagingTable
        /// </summary>
        /// <param name="objModel"></param>
        /// <param name="mPaging"></param>
        /// <param name="returnListPara"></param>
        /// <returns></returns>
        public virtual StringBuilder CreateSqlQueryCountRecord(object objModel, PagingModel mPaging, out List<DbParameter> returnListPara)
        {
            // Building the fragment first also sets pros and tabName, which CheckOrderByFieldName
            // needs to validate the order list.
            StringBuilder tWhereSql = CreateSqlQueryOrDelete(objModel, out returnListPara);

            // Only an order list accepted here is copied into the over(order by ...) clause;
            // anything else throws before SQL text is built.
            CheckOrderByFieldName(mPaging.OrderByFieldName);

            StringBuilder rSql = new StringBuilder();
            // The outer count(*) counts the rows of the filtered inner query; the RowNumber column
            // added inside does not change that number.
            rSql.Append("select count(*) from ( select ").Append(tabName).Append(".*,Row_Number() over(order by ").Append(mPaging.OrderByFieldName).Append(") as RowNumber from ").Append(tabName).Append(" where 1=1 ");
            rSql.Append(tWhereSql);
            rSql.Append(" )PagingTable");

            return rSql;
        }

        /// <summary>
        /// 生成类似：delete from User where 1 = 1 and name = '张三'
        /// </summary>
        /// <param name="objModel">实体类对象</param>
        /// <param name="returnListPara">返回参数集</param>
        /// <returns></returns>
        public virtual StringBuilder CreateSqlDelete(object objModel, out List<DbParameter> returnListPara)
        {
            RefEntity(objModel);

            StringBuilder tWhereSql = CreateSqlQueryOrDelete(objModel, out returnListPara);

            StringBuilder rSql = new StringBuilder();
            rSql.Append("delete from ").Append(tabName).Append(" where");
            // Only the first four characters are searched, so only the leading " and" is dropped
            // and later ones still join the conditions: " and User.Name = @Name" becomes "delete
            // from User where User.Name = @Name". At least one condition must be produced, since
            // with an empty fragment the four-character range lies outside it and Replace throws
            // ArgumentOutOfRangeException.
            rSql.Append(tWhereSql.Replace(" and", "", 0, 4));

            return rSql;
        }

        /// <summary>
        /// 生成类似：and name = '张三'
        /// </summary>
        /// <param name="objModel">实体类对象</param>
        /// <returns></returns>        
        /// <param name="returnListPara">返回参数集</param>
        public StringBuilder CreateSqlQueryOrDelete(object objModel, out List<DbParameter> returnListPara)
        {
            RefEntity(objModel);

            string tPropertyName = string.Empty;
            Type tPropertyType;
            object tPropertyValue;
            StringBuilder rSql = new StringBuilder();

            List<DbParameter> listPara = new List<DbParameter>();
            // Properties are visited in the order GetProperties returns them, and each fragment is
            // appended together with its parameters, so the parameter list follows the condition
            // order.
            for (int i = 0; i < pros.Length; i++)
            {
                List<DbParameter> propertyValuePara = null;

                tPropertyName = pros[i].Name;
                tPropertyType = pros[i].PropertyType;
                tPropertyValue = pros[i].GetValue(objModel, null);

                StringBuilder tSql = JoinSqlWhere(tPropertyName, tPropertyType, tPropertyValue, out propertyValuePara);
                // JoinSqlWhere returns null only for "MODEL" properties, whose parameter list is
                // then also null, so this check keeps AddRange from receiving null.
                if (tSql != null)
                {
                    listPara.AddRange(propertyValuePara);
                    rSql.Append(tSql);
                }
            }

            returnListPara = listPara;

            return rSql;
        }

        /// <summary>
        /// 生成类似：and name = '张三'
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        /// <param name="propertyType">属性类型</param>
        /// <param name="propertyValue">属性值</param>
        /// <param name="returnListPara">返回需要用到的参数集</param>
        /// <returns></returns>
        private StringBuilder JoinSqlWhere(string propertyName, Type propertyType, object propertyValue, out List<DbParameter> returnListPara)
        {
            List<DbParameter> listPara = new List<DbParameter>();
            StringBuilder rSql = new StringBuilder();
            // Any property whose type's full name contains "MODEL" in any case is treated as a
            // nested entity and never becomes a condition.
            if (propertyType.FullName.ToUpper().Contains("MODEL"))
            {
                returnListPara = null;
                return null;
            }
            else if (propertyValue is List<DateTime>)
            {
                // Example: a list of three dates yields " and User.Created between @sCreated and
                // @eCreated" on SqlServer with prefix "@", bound to the earliest and latest of
                // them; an empty list adds nothing.
                List<DateTime> pV = (List<DateTime>)propertyValue;
                if (pV.Count > 0)
                {
                    rSql.Append(" and ");
                    rSql.Append(tabName).Append(".").Append(propertyName);
                    // The range clause is written only for these two database types; the start and
                    // end parameters are added in every case.
                    if (eDbType.SqlServer == dbHelper.DataBaseType)
                    {
                        rSql.Append(" between ").Append(dbHelper.ParamPrefix).Append("s").Append(propertyName).Append(" and ").Append(dbHelper.ParamPrefix).Append("e").Append(propertyName);
                    }
                    else if (eDbType.Oracle == dbHelper.DataBaseType)
                    {
                        rSql.Append(" between to_date(").Append(dbHelper.ParamPrefix).Append("s").Append(propertyName).Append(",'yyyy-mm-dd hh24:mi:ss') and to_date(").Append(dbHelper.ParamPrefix).Append("e").Append(propertyName).Append(",'yyyy-mm-dd hh24:mi:ss')");
                    }

                    DbParameter tPara1 = dbHelper.DbProvider.CreateParameter();
                    tPara1.ParameterName = dbHelper.ParamPrefix + "s" + propertyName;
                    // Min and Max let the dates come in any order; a single date gives equal start
                    // and end. Values are sent as "yyyy-MM-dd HH:mm:ss" text, which the Oracle
                    // branch parses with the matching to_date mask.
                    tPara1.Value = pV.Min().ToString("yyyy-MM-dd HH:mm:ss");
                    listPara.Add(tPara1);

                    DbParameter tPara2 = dbHelper.DbProvider.CreateParameter();
                    tPara2.ParameterName = dbHelper.ParamPrefix + "e" + propertyName;
                    tPara2.Value = pV.Max().ToString("yyyy-MM-dd HH:mm:ss");
                    listPara.Add(tPara2);
                }
            }
            else if (propertyValue is List<int?>)
            {
                rSql.Append(CreateSqlWhereAndParameter<int?>(propertyName, propertyType, (List<int?>)propertyValue, out listPara));
            }
            else if (propertyValue is HashSet<int?>)
            {
                rSql.Append(CreateSqlWhereAndParameter<int?>(propertyName, propertyType, (HashSet<int?>)propertyValue, out listPara));
            }
            else if (propertyValue is List<double?>)
            {
                rSql.Append(CreateSqlWhereAndParameter<double?>(propertyName, propertyType, (List<double?>)propertyValue, out listPara));
            }
            else if (propertyValue is List<decimal?>)
            {
                rSql.Append(CreateSqlWhereAndParameter<decimal?>(propertyName, propertyType, (List<decimal?>)propertyValue, out listPara));
            }
            else if (propertyValue is HashSet<double?>)
            {
                rSql.Append(CreateSqlWhereAndParameter<double?>(propertyName, propertyType, (HashSet<double?>)propertyValue, out listPara));
            }
            else if (propertyValue is List<string>)
            {
                rSql.Append(CreateSqlWhereAndParameter<string>(propertyName, propertyType, (List<string>)propertyValue, out listPara));
            }
            else if (propertyValue is HashSet<string>)
            {
                rSql.Append(CreateSqlWhereAndParameter<string>(propertyName, propertyType, (HashSet<string>)propertyValue, out listPara));
            }
            else
            {
                // Null converts to an empty string, so null and blank strings add no condition,
                // while a numeric zero converts to "0" and still becomes a condition.
                if (!string.IsNullOrWhiteSpace(Convert.ToString(propertyValue)))
                {
                    rSql.Append(" and ");
                    rSql.Append(tabName).Append(".").Append(propertyName).Append(" = ").Append(dbHelper.ParamPrefix).Append(propertyName);

                    DbParameter tPara = dbHelper.DbProvider.CreateParameter();
                    tPara.ParameterName = propertyName;
                    tPara.Value = propertyValue;
                    listPara.Add(tPara);
                }
            }

            // In the collection branches listPara was replaced by the helper's out value; for an
            // empty date list or a blank scalar it stays empty next to an empty fragment.
            returnListPara = listPara;

            return rSql;
        }

        /// <summary>
        /// 生成类似：and User.name = '张三'
        /// </summary>
        /// <typeparam name="T">泛型对象</typeparam>
        /// <param name="propertyName">对象属性名称</param>
        /// <param name="propertyType">属性类型</param>
        /// <param name="propertyValue">对象属性值</param>
        /// <param name="returnListPara">参数集</param>
        /// <returns></returns>
        private StringBuilder CreateSqlWhereAndParameter<T>(string propertyName, Type propertyType, ICollection<T> propertyValue, out List<DbParameter> returnListPara)
        {
            StringBuilder rSql = new StringBuilder();
            List<DbParameter> listPara = new List<DbParameter>();

            int numberKey = 1;
            bool isNext = true;
            foreach (T t in propertyValue)
            {
                // Null elements are skipped without using up a number, so keys stay consecutive:
                // {3, null, 5} for Id gives " and (User.Id = @Id1 or User.Id = @Id2)" with prefix
                // "@" and two parameters.
                if (t == null)
                    continue;

                if (isNext == true)
                {
                    rSql.Append(" and (");
                }
                else
                {
                    rSql.Append(" or ");
                }
                rSql.Append(tabName).Append(".").Append(propertyName).Append(" = ").Append(dbHelper.ParamPrefix).Append(propertyName).Append(numberKey);

                DbParameter tPara = dbHelper.DbProvider.CreateParameter();
                tPara.ParameterName = dbHelper.ParamPrefix + propertyName + numberKey;
                tPara.Value = t;
                listPara.Add(tPara);

                numberKey = numberKey + 1;
                isNext = false;
            }

            // The parenthesis is closed only if one was opened; an empty or all-null collection
            // yields an empty fragment and no parameters.
            if (isNext == false)
            {
                rSql.Append(")");
            }

            returnListPara = listPara;

            return rSql;
        }

        /// <summary>
        /// 生成类似：insert into User name values(@name)
        /// </summary>
        /// <param name="objModel">实体类对象</param>
        /// <param name="returnListPara">返回参数集</param>
        /// <returns></returns>
        public virtual StringBuilder CreateSqlInsertInto(object objModel, out List<DbParameter> returnListPara)
        {
            RefEntity(objModel);

            string tPropertyName = string.Empty;
            object tPropertyValue;
            StringBuilder tValue = new StringBuilder();
            StringBuilder tValueParam = new StringBuilder();
            List<DbParameter> tListPara = new List<DbParameter>();

            //SQL语句
            tValue.Append("insert into ").Append(tabName).Append("(");

            // isTrue records whether a column has been written yet, so commas go only between
            // entries and the column list and the value list stay aligned.
            bool isTrue = false;
            for (int i = 0; i < pros.Length; i++)
            {
                if (pros[i].PropertyType.FullName.ToUpper().Contains("MODEL"))
                {
                    continue;
                }

                tPropertyName = pros[i].Name;
                tPropertyValue = pros[i].GetValue(objModel, null);
                // A collection property contributes only its first element as the parameter value
                // (see ListPara), and an empty collection drops the column entirely.
                if (ListOrHashSet(tPropertyValue))
                {
                    //获取列表第一个参数
                    int varValueCount;
                    tListPara.AddRange(ListPara(tPropertyName, tPropertyValue, out varValueCount));

                    if (varValueCount == 0)
                        continue;
                }
                else
                {
                    // Null and blank strings leave the column out of the insert; a numeric zero
                    // converts to "0" and is kept.
                    if (string.IsNullOrWhiteSpace(Convert.ToString(tPropertyValue)))
                        continue;

                    DbParameter tPara = dbHelper.DbProvider.CreateParameter();
                    tPara.ParameterName = tPropertyName;
                    tPara.Value = tPropertyValue;

                    tListPara.Add(tPara);
                }

                if (isTrue)
                {
                    tValue.Append(",");
                    tValueParam.Append(",");
                }
                isTrue = true;

                tValue.Append(tPropertyName);
                tValueParam.Append(dbHelper.ParamPrefix).Append(tPropertyName);
            }

            // Example: {Name = "A", Age = null, Tags = ["x","y"]} with prefix "@" gives "insert
            // into User(Name,Tags) values(@Name,@Tags)", with Tags bound to "x". If every property
            // is skipped, the text ends in "() values()".
            tValue.Append(") values(");
            tValue.Append(tValueParam);
            tValue.Append(")");

            returnListPara = tListPara;

            return tValue;
        }

        /// <summary>
        /// 生成类似：update User set name = @name where id = @id
        /// </summary>
        /// <param name="objModel">实体类对象</param>
        /// <param name="returnListPara">返回参数集</param>
        /// <param name="primaryKey">主键字段名</param>
        /// <returns></returns>
        public virtual StringBuilder CreateSqlUpdate(object objModel, out List<DbParameter> returnListPara, string[] primaryKey)
        {
            // Passing false means null and blank values are written into the SET list as well.
            return CreateSqlUpdate(objModel, out returnListPara, primaryKey, false);
        }
        /// <summary>
        /// 生成类似：update User set name = @name where id = @id
        /// </summary>
        /// <param name="objModel">实体类对象</param>
        /// <param name="returnListPara">返回参数集</param>
        /// <param name="primaryKey">主键字段名</param>
        /// <param name="flag">true(不包含NULL或者数字做为0的字段)，false(包含NULL或者数字做为0的字段)</param>
        /// <returns></returns>
        public virtual StringBuilder CreateSqlUpdate(object objModel, out List<DbParameter> returnListPara, string[] primaryKey, bool flag)
        {
            RefEntity(objModel);

            string tPropertyName = string.Empty;
            object tPropertyValue;
            StringBuilder tSql = new StringBuilder();
            List<DbParameter> tListPara = new List<DbParameter>();

            //SQL语句
            tSql.Append("update ").Append(tabName).Append(" set ");
            for (int i = 0; i < pros.Length; i++)
            {
                if (pros[i].PropertyType.FullName.ToUpper().Contains("MODEL"))
                {
                    continue;
                }

                tPropertyName = pros[i].Name;
                tPropertyValue = pros[i].GetValue(objModel, null);
                if (ListOrHashSet(tPropertyValue))
                {
                    //获取列表第一个参数
                    int varValueCount;
                    // Only the first element becomes the value, but varValueCount counts all
                    // elements, nulls included, so it is zero only for an empty collection.
                    List<DbParameter> varListPara = ListPara(tPropertyName, tPropertyValue, out varValueCount);
                    // With flag true, empty collections and blank values are left unchanged in the
                    // table. With flag false, they are written as well; an empty collection is
                    // written as NULL.
                    if (flag == true && varValueCount == 0)
                        continue;
                    // With flag false, an empty collection is written as NULL through a DBNull
                    // parameter named after the property.
                    if (varValueCount == 0)
                    {
                        DbParameter tPara = dbHelper.DbProvider.CreateParameter();
                        tPara.ParameterName = tPropertyName;
                        tPara.Value = DBNull.Value;
                        varListPara.Add(tPara);
                    }

                    tListPara.AddRange(varListPara);
                    tSql.Append(UpdateSetSql(tPropertyName));
                }
                else
                {
                    // A numeric zero converts to "0" and is not blank, so it is written under both
                    // flag settings.
                    if (flag == true && string.IsNullOrWhiteSpace(Convert.ToString(tPropertyValue)))
                        continue;

                    // Every SET entry ends in ", "; both the key removal and the final comma
                    // removal below depend on that exact text.
                    tSql.Append(tPropertyName);
                    tSql.Append(" = ").Append(dbHelper.ParamPrefix);
                    tSql.Append(tPropertyName);
                    tSql.Append(", ");

                    DbParameter tPara = dbHelper.DbProvider.CreateParameter();
                    tPara.ParameterName = tPropertyName;
                    tPara.Value = tPropertyValue;
                    tListPara.Add(tPara);
                }
            }

            //修改主键
            tSql.Append(" where ");
            StringBuilder keyValue = new StringBuilder();
            StringBuilder keyValueParam = new StringBuilder();
            // For each key, its "Key = @Key, " entry is cut out of the SET list so the key column
            // is not updated; its parameter stays in the list and serves the WHERE clause, where
            // keys are joined with " and ".
            for (int i = 0; i < primaryKey.Length; i++)
            {
                //排除先前拼接的
                keyValueParam.Clear();
                keyValueParam.Append(primaryKey[i]);
                keyValueParam.Append(" = ").Append(dbHelper.ParamPrefix);
                keyValueParam.Append(primaryKey[i]);
                keyValueParam.Append(", ");
                tSql.Replace(keyValueParam.ToString(), "");

                keyValue.Append(primaryKey[i]);
                keyValue.Append(" = ").Append(dbHelper.ParamPrefix);
                keyValue.Append(primaryKey[i]);
                if (primaryKey.Length - 1 != i)
                {
                    keyValue.Append(" and ");
                }
            }
            //截掉结束逗号
            tSql.Replace(",", null, tSql.Length - 9, 1);
            //拼接结束字段语句
            tSql.Append(keyValue);

            returnListPara = tListPara;

            return tSql;
        }

        /// <summary>
        /// 自调整参数转化为list
        /// </summary>
        /// <param name="objModel"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public virtual List<DbParameter> CreateDbParameter(object objModel, bool flag)
        {
            // Collects the parameters that CreateSqlInsertInto would bind, without any SQL text;
            // flag decides only whether empty collections are skipped, and blank scalars are
            // always skipped.
            RefEntity(objModel);

            string tPropertyName = string.Empty;
            object tPropertyValue;
            List<DbParameter> tListPara = new List<DbParameter>();
            for (int i = 0; i < pros.Length; i++)
            {
                if (pros[i].PropertyType.FullName.ToUpper().Contains("MODEL"))
                {
                    continue;
                }

                tPropertyName = pros[i].Name;
                tPropertyValue = pros[i].GetValue(objModel, null);
                if (ListOrHashSet(tPropertyValue))
                {
                    int varValueCount;
                    // As in insert and update, a collection contributes at most one parameter,
                    // carrying its first element.
                    List<DbParameter> varListPara = ListPara(tPropertyName, tPropertyValue, out varValueCount);
                    if (flag == true && varValueCount == 0)
                        continue;

                    tListPara.AddRange(varListPara);
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(Convert.ToString(tPropertyValue)))
                        continue;

                    DbParameter tPara = dbHelper.DbProvider.CreateParameter();
                    tPara.ParameterName = tPropertyName;
                    tPara.Value = tPropertyValue;
                    tListPara.Add(tPara);
                }
            }

            return tListPara;
        }

        /// <summary>
        /// 类似DR转化为model实体类(单表)
        /// </summary>
        /// <param name="dataRow"></param>
        /// <param name="objModel"></param>
        /// <returns></returns>
        public virtual void DataRow2Entity(DataRow dataRow, object objModel)
        {
            RefEntity(objModel);

            foreach (PropertyInfo p in pros)
            {
                //获取对象对应属性是否存在
                if (dataRow.Table.Columns.Contains(p.Name))
                {
                    object v = p.GetValue(objModel, null);
                    string t = p.GetGetMethod().ReturnType.FullName;
                    object d = dataRow[p.Name];
                    // The collection branch is chosen by the runtime type of the property's
                    // current value, so a collection property that is null matches no branch and
                    // stays null. Otherwise it is replaced by a new collection holding the column
                    // value, or an empty one for DBNull.
                    if (t.StartsWith("System.Collections.Generic"))
                    {
                        if (v is List<DateTime>)
                        {
                            List<DateTime> objValue = new List<DateTime>();
                            if (d != DBNull.Value)
                            {
                                objValue.Add(Convert.ToDateTime(d));
                            }
                            p.SetValue(objModel, objValue, null);
                        }
                        else if (v is List<int?>)
                        {
                            List<int?> objValue = new List<int?>();
                            if (d != DBNull.Value)
                            {
                                objValue.Add(Convert.ToInt32(d));
                            }
                            p.SetValue(objModel, objValue, null);
                        }
                        else if (v is List<decimal?>)
                        {
                            List<decimal?> objValue = new List<decimal?>();
                            if (d != DBNull.Value)
                            {
                                objValue.Add(Convert.ToDecimal(d));
                            }
                            p.SetValue(objModel, objValue, null);
                        }
                        else if (v is List<double?>)
                        {
                            List<double?> objValue = new List<double?>();
                            if (d != DBNull.Value)
                            {
                                objValue.Add(Convert.ToDouble(d));
                            }
                            p.SetValue(objModel, objValue, null);
                        }
                        else if (v is List<string>)
                        {
                            List<string> objValue = new List<string>();
                            // String collections always get one element, an empty string when the
                            // column is DBNull, so they are never left empty.
                            objValue.Add(d != DBNull.Value ? d.ToString() : string.Empty);
                            p.SetValue(objModel, objValue, null);
                        }
                        else if (v is HashSet<int?>)
                        {
                            HashSet<int?> objValue = new HashSet<int?>();
                            if (d != DBNull.Value)
                            {
                                objValue.Add(Convert.ToInt32(d));
                            }
                            p.SetValue(objModel, objValue, null);
                        }
                        else if (v is HashSet<double?>)
                        {
                            HashSet<double?> objValue = new HashSet<double?>();
                            if (d != DBNull.Value)
                            {
                                objValue.Add(Convert.ToDouble(d));
                            }
                            p.SetValue(objModel, objValue, null);
                        }
                        else if (v is HashSet<string>)
                        {
                            HashSet<string> objValue = new HashSet<string>();
                            objValue.Add(d != DBNull.Value ? d.ToString() : string.Empty);
                            p.SetValue(objModel, objValue, null);
                        }
                    }
                    else
                    {
                        // For int? the getter's type name starts with "System.Nullable", so the
                        // generic-argument test is what routes it here; int and int? both go
                        // through Convert.ToInt32, so a long or decimal column value can fill
                        // them.
                        Type[] GType = p.PropertyType.GetGenericArguments();
                        if (t.StartsWith("System.Int32") || (GType.Length > 0 && GType[0].FullName == "System.Int32"))
                        {
                            int? objValue = null;
                            if (d != DBNull.Value)
                                objValue = Convert.ToInt32(d);
                            p.SetValue(objModel, objValue, null);
                        }
                        else
                            p.SetValue(objModel, d != DBNull.Value ? d : null, null);
                    }


                }
            }
        }

        /// <summary>
        /// 泛型参数集封装
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        private List<DbParameter> ListPara<T>(string propertyName, ICollection<T> propertyValue)
        {
            // The loop stops after its first pass, so the list holds at most one parameter, named
            // by the bare property name and carrying the first enumerated element; an empty
            // collection gives an empty list.
            List<DbParameter> parameterList = new List<DbParameter>();
            bool flag = false;
            foreach (T value in propertyValue)
            {
                if (flag == true)
                    break;

                DbParameter tPara = dbHelper.DbProvider.CreateParameter();
                tPara.ParameterName = propertyName;
                tPara.Value = value;
                parameterList.Add(tPara);

                flag = true;
            }

            return parameterList;
        }

        /// <summary>
        /// 参数集封装
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        /// <param name="valueCount"></param>
        /// <returns></returns>
        private List<DbParameter> ListPara(string propertyName, object propertyValue, out int valueCount)
        {
            // These eight types are the same ones ListOrHashSet accepts, so callers that test
            // ListOrHashSet first always receive a list here; valueCount reports all elements
            // while the list holds only the first.
            if (propertyValue is List<DateTime>)
            {
                List<DateTime> valueList = propertyValue as List<DateTime>;

                valueCount = valueList.Count();

                return ListPara(propertyName, valueList);
            }
            else if (propertyValue is List<int?>)
            {
                List<int?> valueList = propertyValue as List<int?>;

                valueCount = valueList.Count();

                return ListPara(propertyName, valueList);
            }
            else if (propertyValue is List<double?>)
            {
                List<double?> valueList = propertyValue as List<double?>;

                valueCount = valueList.Count();

                return ListPara(propertyName, valueList);
            }
            else if (propertyValue is List<decimal?>)
            {
                List<decimal?> valueList = propertyValue as List<decimal?>;

                valueCount = valueList.Count();

                return ListPara(propertyName, valueList);
            }
            else if (propertyValue is HashSet<int?>)
            {
                HashSet<int?> valueList = propertyValue as HashSet<int?>;

                valueCount = valueList.Count();

                return ListPara(propertyName, valueList);
            }
            else if (propertyValue is HashSet<double?>)
            {
                HashSet<double?> valueList = propertyValue as HashSet<double?>;

                valueCount = valueList.Count();

                return ListPara(propertyName, valueList);
            }
            else if (propertyValue is List<string>)
            {
                List<string> valueList = propertyValue as List<string>;

                valueCount = valueList.Count();

                return ListPara(propertyName, valueList);
            }
            else if (propertyValue is HashSet<string>)
            {
                HashSet<string> valueList = propertyValue as HashSet<string>;

                valueCount = valueList.Count();

                return ListPara(propertyName, valueList);
            }
            else
            {
                // Reached only for values outside the eight types, so the null result is always
                // paired with a count of 0.
                valueCount = 0;
                return null;
            }
        }

        /// <summary>
        /// 更新语句
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private StringBuilder UpdateSetSql(string propertyName)
        {
            StringBuilder rValue = new StringBuilder();

            // Produces for example "Name = @Name, " with prefix "@"; the trailing ", " matches the
            // scalar SET entries so CreateSqlUpdate can strip or match it.
            rValue.Append(propertyName);
            rValue.Append(" = ").Append(dbHelper.ParamPrefix).Append(propertyName);
            rValue.Append(", ");

            return rValue;
        }

        /// <summary>
        /// 排序字段须为实体属性，可带表名前缀及asc/desc
        /// </summary>
        /// <param name="orderByFieldName"></param>
        private void CheckOrderByFieldName(string orderByFieldName)
        {
            // Each comma-separated item must be one token, or one token plus asc or desc in any
            // case; a leading "Table." equal to tabName is removed, and the rest must match a
            // property name ignoring case. With table User, "User.Name desc, Id" passes, while
            // "Name desc nulls last" or a trailing comma throws. Null becomes an empty string
            // whose only item has no tokens, so it throws as well.
            foreach (string item in (orderByFieldName ?? string.Empty).Split(','))
            {
                string[] parts = item.Trim().Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                bool valid = parts.Length == 1 || (parts.Length == 2 && (string.Equals(parts[1], "asc", StringComparison.OrdinalIgnoreCase) || string.Equals(parts[1], "desc", StringComparison.OrdinalIgnoreCase)));
                if (valid)
                {
                    string column = parts[0];
                    if (column.StartsWith(tabName + ".", StringComparison.OrdinalIgnoreCase))
                    {
                        column = column.Substring(tabName.Length + 1);
                    }
                    // This needs the pros cached by RefEntity during the same call; a name valid
                    // for a different entity type is rejected.
                    valid = pros.Any(p => string.Equals(p.Name, column, StringComparison.OrdinalIgnoreCase));
                }
                if (!valid)
                {
                    throw new Exception("排序字段不是实体的属性，错误位置：【Selravo.DbHelperSql.CreateSql.CreateSqlQueryCountRecord】");
                }
            }
        }

        /// <summary>
        /// 是否为列表或者集合
        /// </summary>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        private bool ListOrHashSet(object propertyValue)
        {
            // These are the only collection types the builders treat as collections; any other
            // collection falls through to the scalar path, where Convert.ToString decides whether
            // it counts as blank.
            return propertyValue is List<DateTime> || propertyValue is List<int?> || propertyValue is HashSet<int?> || propertyValue is List<double?> || propertyValue is HashSet<double?> || propertyValue is List<decimal?> || propertyValue is List<string> || propertyValue is HashSet<string>;
        }
    }
}
