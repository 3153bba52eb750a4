/*
 * Reads application configuration rows and operation-log form names from SQL Server, and writes
 * operation-log entries. Every statement is built as SQL text, with text values passed through
 * EscapeSql. Each instance owns one dbHelper.DB and one D_WordBank_XML, both built from the same
 * constructor arguments. getOperationType joins the logged form codes against the multi-language
 * word bank to get display names in the current language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using AutoScale.Model;

namespace AutoScale.DAL.AWS
{
    public class D_AppConfig
    {
        #region 私有字段+构造方法

        private dbHelper.DB _db;
        private D_WordBank_XML d_WordBank_XML;

        /// <summary>
        /// 默认构造函数.
        /// </summary>
        public D_AppConfig()
        {
            _db = new dbHelper.DB();
            d_WordBank_XML =new D_WordBank_XML();
        }

        /// <summary>
        /// 重载构造函数.
        /// </summary>
        public D_AppConfig(string connStr, string dbIp)
        {
            _db = new dbHelper.DB(connStr, dbIp);
            d_WordBank_XML = new D_WordBank_XML(connStr, dbIp);
        }

        #endregion

        /// <summary>
        /// Doubles every single quote so a value can sit inside a '...' literal, e.g. O'Brien
        /// becomes O''Brien. Null stays null, and string.Format renders a null argument as empty
        /// text, so that column receives ''.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 获取指定分组信息
        /// </summary>
        /// <param name="GroupCode"></param>
        /// <returns></returns>
        public DataTable GetAppConfig(string GroupCode)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select id,GroupCode,ConfigItem,ConfigValue,ConfigTitle,[SerialNumber],[LanguageWordCode] ");
                strSql.AppendLine(" from t_SYS_AppConfig");
                // A null, empty or whitespace-only GroupCode adds no WHERE clause, so every
                // configuration row is returned.
                if (!string.IsNullOrWhiteSpace(GroupCode))
                {
                    strSql.AppendLine(string.Format(" where GroupCode='{0}'", EscapeSql(GroupCode)));
                }
                return _db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        public void AddOperationLog(OperationLog operationlog)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
              

                // OperatingContent is written to the OperatingObject column. OperatingTime is not
                // escaped and goes in as its ToString text inside quotes.
                strSql.AppendLine("INSERT INTO [dbo].[t_SYS_OperationLog]" +
                                                              "([OperatingForm],[OperatingType] ,[Operator] ,[OperatingObject],[Field] ,[OldValve] ,[NewValue],[OperatingTime]) VALUES(");
                strSql.AppendLine(string.Format(" '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')", EscapeSql(operationlog.OperatingForm), EscapeSql(operationlog.OperatingType), EscapeSql(operationlog.Operator), EscapeSql(operationlog.OperatingContent),
                                                                              EscapeSql(operationlog.Field), EscapeSql(operationlog.OldValve), EscapeSql(operationlog.NewValue), operationlog.OperatingTime));

                _db.ExecuteNonQuery(strSql.ToString());
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// 保存操作日志
        /// </summary>
        /// <param name="operationlog"></param>
        public void AddOperationLogs(List<OperationLog> listOper, OperationLog operationlog)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                List< string> list = new List<string>();

                // Each entry in listOper supplies only Field, OldValve and NewValue. Form, type,
                // operator, content and time all come from the shared operationlog, so one
                // operation touching several fields yields one row per field. An empty listOper
                // hands an empty list to ExecuteSqlTran.
                foreach (Model.OperationLog oper in listOper)
                {
                    // Clearing the builder keeps each list entry a single INSERT rather than an
                    // accumulation of the earlier ones.
                    strSql.Clear();
                    strSql.AppendLine("INSERT INTO [dbo].[t_SYS_OperationLog]" +
                                                                  "([OperatingForm],[OperatingType] ,[Operator] ,[OperatingObject],[Field] ,[OldValve] ,[NewValue],[OperatingTime]) VALUES(");
                    strSql.AppendLine(string.Format(" '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')", EscapeSql(operationlog.OperatingForm), EscapeSql(operationlog.OperatingType), EscapeSql(operationlog.Operator), EscapeSql(operationlog.OperatingContent),
                                                                                  EscapeSql(oper.Field), EscapeSql(oper.OldValve), EscapeSql(oper.NewValue), operationlog.OperatingTime));
                    list.Add(strSql.ToString());
                }

                // All the INSERT statements are handed to ExecuteSqlTran together as one list.
                _db.ExecuteSqlTran(list);
            }
            catch (Exception)
            {
                throw;
            }
         
        }
        /// <summary>
        /// 获取操作日志的操作列表
        /// </summary>
        /// <returns></returns>
        public DataTable getOperationType()
        {
            try
            {
                //获取词库
                DataTable WordBankDesc = Common.Mtd.dtMultiLanguageWordBank;
                // When the cached table is null, the word bank is loaded from the XML file at
                // Common.Mtd.filePathWordBank into the local variable through ref.
                if (WordBankDesc == null)
                {
                 
                    d_WordBank_XML._ReadXmlToDtMultiWordBank(Common.Mtd.filePathWordBank, ref WordBankDesc);
                }
               
                    StringBuilder strSql = new StringBuilder();
                    strSql.AppendLine("select OperatingForm from t_SYS_OperationLog group by OperatingForm ");
                    // This is an inner join on trimmed codes. A logged form with no word-bank row
                    // for Common.Mtd.Language is dropped, and several matching rows for one code
                    // produce several output rows. A null OperatingForm, WordCode or LanguageCode
                    // makes Trim throw NullReferenceException.
                    var result = from dtpoint in _db.ExecuteDataTable(strSql.ToString()).AsEnumerable()
                                 
                                 join dtdesc in WordBankDesc.AsEnumerable() on dtpoint.Field<string>("OperatingForm").Trim()
                                                   equals dtdesc.Field<string>("WordCode").Trim()
                                 where dtdesc.Field<string>("LanguageCode").Trim() == Common.Mtd.Language.Trim()
                                 select new
                                 {
                                     // When the matched LanguageText is null, the untrimmed form
                                     // code is shown instead, e.g. a code FrmX with no text
                                     // displays as FrmX.
                                     OperatingForm = dtdesc.Field<string>("LanguageText") == null ? dtpoint.Field<String>("OperatingForm") : dtdesc.Field<string>("LanguageText"),
                                     OperatingFormcode = dtpoint.Field<String>("OperatingForm").Trim()

                                 };

                    // The result holds the display text, then the trimmed code, both as string
                    // columns, in that order.
                    DataTable dtRetval = new DataTable();
                    dtRetval.Columns.Add("OperatingForm");
                    dtRetval.Columns.Add("OperatingFormcode");
                    result.ToList().ForEach(q =>
                    {
                        dtRetval.Rows.Add(q.OperatingForm, q.OperatingFormcode);
                    
                    });
                    return dtRetval;
                 
            }
            catch
            {
                throw;
            }
            

        }

    }
}
