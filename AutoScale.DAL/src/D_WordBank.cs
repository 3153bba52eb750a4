/*
 * Builds and runs SQL Server queries that fetch the word list of a word group and the control
 * captions of a form, picking the text for the language in Mtd.Language. Before each query,
 * CheckLanguageIsExist probes the schema to choose between two layouts. One is a row-per-language
 * table with a LanguageCode column, filtered by the current code. The other has one column per
 * language, and GetLanguageCode names that column, falling back to zh-CN. When Mtd.LanguageDB is
 * set, the text tables are read from that database by three-part names, otherwise from the
 * connected one, and every inserted value or bracketed name first passes through SqlValue or
 * SqlName.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using AutoScale.Model;
using Common;
namespace AutoScale.DAL
{
	public class D_WordBank
	{
        /// <summary>
        /// Shared by every query method and set once by whichever constructor runs.
        /// </summary>
        private dbHelper.DB _db;
        /// <summary>
		/// 构造函数
		/// </summary>
        public D_WordBank()
		{
            _db = new dbHelper.DB();
		}
        public D_WordBank(string connStr, string dbIp)
            {
                _db = new dbHelper.DB(connStr, dbIp);
            }

        /// <summary>
        /// TypeCode picks the columns: 1 returns WordCode only, 2 the text as WordName, 3 both, and
        /// 4 WordCode plus a "code-text" WordName. Rows are those of WordGroup = WordClassCode in
        /// SortID order.
        /// </summary>
        public DataTable GetWords(string WordClassCode,int TypeCode)
        {
            try
            {
                //declare variable
                StringBuilder SQL = new StringBuilder();
                //get lanauge display
                object oLanguageExist = CheckLanguageIsExist(string.Empty, "t_SYS_WordBank", "LanguageWordCode");
                string strCode = Mtd.Language;
                // The language database is used only when t_SYS_WordBank has a LanguageWordCode
                // column to join on and TypeCode asks for text. Otherwise the per-language column
                // of t_SYS_WordBank itself is read, through the same four cases in both local
                // branches.
                if (oLanguageExist != null)
                {
                    //if the FormSystem had not definite muti-language database so language text is from muti-languageDB
                    if (TypeCode > 1 && Mtd.LanguageDB != null && !string.IsNullOrWhiteSpace(Mtd.LanguageDB))
                    {
                        // Only TypeCode 2 to 4 set this template, and {0} is filled with the text
                        // column later. For example, case 4 with column en-US gives
                        // WordCode+'-'+B.[en-US], so code 01 with text Gross reads 01-Gross. Any
                        // other TypeCode leaves the template empty.
                        string AsSql = string.Empty;
                        //depend muti-language condition ,generate select sql string
                        switch (TypeCode)
                        {
                            case 2: AsSql = " B.[{0}] AS WordName "; break;
                            case 3: AsSql = " A.WordCode,B.[{0}] AS WordName "; break;
                            case 4: AsSql = "A.WordCode,A.WordCode+'-'+B.[{0}] AS WordName"; break;
                        }
                        //get dblanguage name
                        string strDBLanguages = Mtd.LanguageDB;
                        // A LanguageCode column means one row per word and language, so the join
                        // is narrowed to the current code and the LanguageText column is selected.
                        if (CheckLanguageIsExist(strDBLanguages, "t_SYS_MultiLanguageWords", "LanguageCode") != null)
                        {
                            SQL.Clear();
                            SQL.Append("select  " + string.Format(AsSql, "LanguageText"));
                            SQL.Append(" from t_SYS_WordBank A ");
                            SQL.AppendFormat(" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B ", SqlName(strDBLanguages));
                            SQL.AppendFormat(" On A.LanguageWordCode = B.WordCode and B.LanguageCode ='{0}'", SqlValue(strCode));
                            SQL.AppendFormat(" where WordGroup='{0}' order by SortID", SqlValue(WordClassCode));
                        }
                        else
                        {
                            // Here each language is its own column, checked in the language
                            // database's t_SYS_MultiLanguageWords. If the current language's
                            // column is absent, the zh-CN column is selected.
                            strCode = this.GetLanguageCode(strDBLanguages, "t_SYS_MultiLanguageWords", Mtd.Language);
                            SQL.Clear();
                            SQL.Append("select  " + string.Format(AsSql, SqlName(strCode)));
                            SQL.Append(" from t_SYS_WordBank A ");
                            SQL.AppendFormat(" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B ", SqlName(strDBLanguages));
                            // No language condition is needed because the language is chosen by
                            // column, not by row.
                            SQL.Append(" On A.LanguageWordCode = B.WordCode");
                            SQL.AppendFormat(" where WordGroup='{0}' order by SortID", SqlValue(WordClassCode));
                        }
                    }
                    else
                    {
                        strCode = this.GetLanguageCode(string.Empty,"t_SYS_WordBank", Mtd.Language);
                        // For a TypeCode outside 1 to 4 no case matches, and the builder stays
                        // empty when it is executed.
                        switch (TypeCode)
                        {
                            case 1: SQL.AppendFormat("select WordCode from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlValue(WordClassCode)); break;
                            case 2: SQL.AppendFormat("select [{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlValue(WordClassCode), SqlName(strCode)); break;
                            case 3: SQL.AppendFormat("select WordCode,[{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlValue(WordClassCode), SqlName(strCode)); break;
                            case 4: SQL.AppendFormat("select WordCode,WordCode+'-'+[{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlValue(WordClassCode), SqlName(strCode)); break;
                        }
                    }
                }
                else
                {
                    strCode = this.GetLanguageCode(string.Empty, "t_SYS_WordBank", Mtd.Language);
                    switch (TypeCode)
                    {
                        case 1: SQL.AppendFormat("select WordCode from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlValue(WordClassCode)); break;
                        case 2: SQL.AppendFormat("select [{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlValue(WordClassCode), SqlName(strCode)); break;
                        case 3: SQL.AppendFormat("select WordCode,[{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlValue(WordClassCode), SqlName(strCode)); break;
                        case 4: SQL.AppendFormat("select WordCode,WordCode+'-'+[{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlValue(WordClassCode), SqlName(strCode)); break;
                    }
                }
                return _db.ExecuteDataTable(SQL.ToString());
            }
            catch
            {
                // Only rethrows, so failures of the schema probe or of the query reach the caller
                // unchanged.
                throw;
            }
        }

        /// <summary>
        /// Returns ControlName and ControlText pairs for one form, or null without querying when no
        /// current language is set.
        /// </summary>
        public DataTable GetMultiLanguageWords(string FormName)
        {
            try
            {
                //declare variable
                StringBuilder SQL = new StringBuilder();
                if (string.IsNullOrWhiteSpace(Mtd.Language))
                {
                    return null;
                }
                 string strCode =Mtd.Language;
                 if (Mtd.LanguageDB != null && !string.IsNullOrWhiteSpace(Mtd.LanguageDB))
                {
                    string strDBLanguages = Mtd.LanguageDB;
                    // WeighingType filters the mapping only in the two language-database branches.
                    // The local branch filters by FormName alone.
                    string WeighingType = Mtd.WeighingType;
                    // The same layout test as in GetWords. With a LanguageCode column the join
                    // keeps only the current language's rows; without it the language's own column
                    // is selected, or zh-CN if that column is missing.
                    if (CheckLanguageIsExist(strDBLanguages, "t_SYS_MultiLanguageWords", "LanguageCode") != null)
                    {
                        SQL.Clear();
                        SQL.AppendFormat(" select ControlName,LanguageText AS ControlText from [{0}].[dbo].t_SYS_FormWordMapping t1 ", SqlName(strDBLanguages));
                        SQL.AppendFormat(" left join [{0}].[dbo].t_SYS_MultiLanguageWords t2 on t1.WordCode=t2.WordCode and t2.LanguageCode='{1}' ", SqlName(strDBLanguages), SqlValue(strCode));
                        SQL.AppendFormat(" where WeighingType='{0}' and FormName='{1}'", SqlValue(WeighingType), SqlValue(FormName));
                    }
                    else
                    {
                        strCode = this.GetLanguageCode(strDBLanguages, "t_SYS_MultiLanguageWords", Mtd.Language);
                        SQL.Clear();
                        SQL.AppendFormat(" select ControlName,[{0}] AS ControlText from [{1}].[dbo].t_SYS_FormWordMapping t1 ", SqlName(strCode), SqlName(strDBLanguages));
                        SQL.AppendFormat(" left join [{0}].[dbo].t_SYS_MultiLanguageWords t2 on t1.WordCode=t2.WordCode ", SqlName(strDBLanguages));
                        SQL.AppendFormat(" where WeighingType='{0}' and FormName='{1}'", SqlValue(WeighingType), SqlValue(FormName));
                    }
                }
                 else
                {
                    // Without a language database, both the column check and the query use the
                    // tables of the connected database.
                    strCode = this.GetLanguageCode(string.Empty, "t_SYS_MultiLanguageWords", Mtd.Language);
                    SQL.AppendFormat(" select ControlName,[{0}] AS ControlText from t_SYS_FormWordMapping t1 ", SqlName(strCode));
                    SQL.Append(" left join t_SYS_MultiLanguageWords t2 on t1.WordCode=t2.WordCode ");
                    SQL.AppendFormat(" where FormName='{0}'", SqlValue(FormName));
                }
                
                return _db.ExecuteDataTable(SQL.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 查询数据库里某个TABLIE是否存在该字段
        /// </summary>
        public object CheckLanguageIsExist(string LanguageDB, string TableName, string ColumnName)
        {
            object oRTValue;
            try
            {

                StringBuilder SQL = new StringBuilder();
                // The query yields 1 when the named table has the named column, found by joining
                // the SYSOBJECTS and SYSCOLUMNS catalog views on ID. Callers treat a null result
                // as "column absent". A non-blank LanguageDB qualifies the views with that
                // database; otherwise the connected database is searched.
                if (!string.IsNullOrWhiteSpace(LanguageDB))
                {
                    SQL.Append("select IsExist from(");
                    SQL.AppendFormat(" SELECT 1 as IsExist FROM [{0}].[dbo].SYSOBJECTS  T1 INNER JOIN [{0}].[dbo].SYSCOLUMNS T2 ON T1.ID=T2.ID", SqlName(LanguageDB));
                    SQL.AppendFormat("  WHERE T1.NAME='{0}' AND T2.NAME='{1}'", SqlValue(TableName), SqlValue(ColumnName));
                    SQL.Append(") A ");
                }
                else
                {
                    SQL.Append("select IsExist from(");
                    SQL.Append(" SELECT 1 as IsExist FROM [dbo].SYSOBJECTS  T1 INNER JOIN [dbo].SYSCOLUMNS T2 ON T1.ID=T2.ID");
                    SQL.AppendFormat("  WHERE T1.NAME='{0}' AND T2.NAME='{1}'", SqlValue(TableName), SqlValue(ColumnName));
                    SQL.Append(") A ");
                }
                oRTValue = _db.ExecuteScalar(SQL.ToString());
                    
            }
            catch
            {
                throw;
            }
            return oRTValue;
        }
        /// <summary>
        /// The returned code becomes a column name in the caller's select. It falls back to zh-CN
        /// when the language's column is missing.
        /// </summary>
        public string GetLanguageCode(string LanguageDB, string TableName, string ColumnName)
        {
            string strlanguage = string.Empty;
            // Only ColumnName is probed, yet the value returned is Mtd.Language itself. The two
            // agree because every caller here passes Mtd.Language as ColumnName.
            if (this.CheckLanguageIsExist(LanguageDB, TableName, ColumnName) != null)
            {
                strlanguage = Mtd.Language;
            }
            else
            {
                strlanguage = "zh-CN";
            }
            return strlanguage;
        }

        /// <summary>
        /// Doubles single quotes so the value cannot end its quoted literal early, e.g. a'b becomes
        /// a''b. A null passes through, and string.Format then renders it as empty text.
        /// </summary>
        private static string SqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Doubles closing brackets so a database or column name stays inside its [ ] delimiters,
        /// e.g. a]b becomes a]]b. A null passes through unchanged.
        /// </summary>
        private static string SqlName(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }
    }
}
