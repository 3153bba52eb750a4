/*
 * Serves localized UI text and a set of database lookups. Localized text comes from two XML files:
 * a word bank of code, language and text triples, and a mapping from form and control names to
 * word codes. Each file is flattened into a DataTable, taken from the shared Common.Mtd table when
 * that is set and read from disk otherwise. Form captions are found by joining the mapping to the
 * word bank for Common.Mtd.Language, and alarm messages and IO names are translated the same way
 * after they are fetched through _db. SQL is built as text with most string arguments passed
 * through _EscapeQuote, and generic helpers write any DataTable to a Row-per-record XML file and
 * read it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Data.SqlClient;
using AutoScale.Model;

using AutoScale.Model.XML;

namespace AutoScale.DAL
{
    public class D_WordBank_XML
    {
        /// <summary>
        /// Database helper behind every SQL method here; its ExecuteDataTable turns a query string
        /// into a DataTable.
        /// </summary>
        private dbHelper.DB _db;

        /// <summary>
        /// Uses the helper's own default connection settings.
        /// </summary>
        public D_WordBank_XML()
        {
            _db = new dbHelper.DB();
        }

        /// <summary>
        /// Points the helper at a given connection string and database address instead of its
        /// defaults.
        /// </summary>
        public D_WordBank_XML(string connStr, string dbIp)
        {
            _db = new dbHelper.DB(connStr, dbIp);
        }

        /// <summary>
        /// 转义单引号
        /// </summary>
        /// <param name="pValue"></param>
        /// <returns></returns>
        private static string _EscapeQuote(string pValue)
        {
            // Doubles each single quote so the value can sit inside a '...' literal, for example
            // O'Neil becomes O''Neil. The same doubling works in DataView RowFilter and
            // DataTable.Select expressions, which is why the lookups below use it too. A null
            // input stays null, and string.Format then renders it as nothing.
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        #region 多语言XML

        /// <summary>
        ///根据窗体名称拉取多语言
        /// </summary>
        /// <param name="FormName"></param>
        /// <returns></returns>
        public DataTable GetMultiLanguageWords(string FormName)
        {
            try
            {
                // With no current language or no form name, callers get null rather than an empty
                // table, so they must check for null.
                if (string.IsNullOrWhiteSpace(Common.Mtd.Language) || string.IsNullOrWhiteSpace(FormName))
                {
                    return null;
                }

                DataTable dtWordBank = Common.Mtd.dtMultiLanguageWordBank;
                // When the shared table is unset, the file is loaded into this local variable
                // only, so Common.Mtd.dtMultiLanguageWordBank stays null and the next call reads
                // the file again.
                if (dtWordBank == null)
                {
                    _ReadXmlToDtMultiWordBank(Common.Mtd.filePathWordBank, ref dtWordBank);
                }
                DataTable dtMapping = Common.Mtd.dtMultiLanguageMapping;
                if (dtMapping == null)
                {
                    _ReadXmlToDtMultiMapping(Common.Mtd.filePathMapping, ref dtMapping);
                }
                // The group join followed by "from a in mw" acts as an inner join: controls whose
                // WordCode has no text in the current language are dropped. Language codes and
                // mapped form names are trimmed before comparing, but FormName itself is not, so a
                // caller passing "Main " finds nothing. A mapping such as Main/btnOk/W001 plus a
                // word bank row W001/en-US/OK gives one row btnOk, OK, W001.
                var rs = (from m in dtMapping.AsEnumerable()
                          join w in dtWordBank.AsEnumerable() on m.Field<string>("WordCode") equals w.Field<string>("WordCode")
                          into mw
                          from a in mw
                          where a.Field<string>("LanguageCode").Trim()==Common.Mtd.Language.Trim() && m.Field<string>("FormName").Trim()==FormName
                          select new
                          {
                              ControlName = m.Field<string>("ControlName"),
                              ControlText = a.Field<string>("LanguageText"),
                              WordCode = m.Field<string>("WordCode"),
                          });
                

                // Three untyped string columns in a fixed order that callers read by name.
                DataTable dt = new DataTable();
                dt.Columns.Add("ControlName");
                dt.Columns.Add("ControlText");
                dt.Columns.Add("WordCode");
                // ToList runs the query once here, so the join happens when the table is filled
                // and not when the method returns.
                rs.ToList().ForEach(q =>
               {
                   dt.Rows.Add(q.ControlName, q.ControlText, q.WordCode);
               });

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region WordCode
        /// <summary>
        /// 按Group查找WordCode
        /// </summary>
        /// <param name="WordClassCode"></param>
        /// <param name="TypeCode">1 按SortID; 5 按代码1,2,3返回</param>
        /// <returns></returns>
        public DataTable GetWordsXml(string WordClassCode, int TypeCode = 1, string str = "1")
        {
            try
            {
                // TypeCode 1 returns only WordCode. TypeCode 5 returns a SortID subset, and any
                // other value returns the whole group with four columns.
                if (TypeCode == 1)
                {//若为1就返回其排序的单词代码
                    return _db.ExecuteDataTable(string.Format(@"
  select WordCode from [t_SYS_WordBank]
    where [WordGroup] = '{0}'
    order by SortID
", _EscapeQuote(WordClassCode)));

                }
                else
                {
                    StringBuilder sb = new StringBuilder();

                    if (TypeCode == 5)
                    {
                        // TypeCode 5 keeps only the group's rows whose SortID appears in a
                        // comma-separated list stored elsewhere in the same table.
                        sb.AppendLine(string.Format(@"select[WordCode],[SortID], LanguageWordCode,WordName from[t_SYS_WordBank]where[WordGroup] = '{0}' and  SortID in (", _EscapeQuote(WordClassCode)));
                        // The list is the zh-CN column of the OperatingForm row whose WordCode
                        // equals str. Each comma is turned into element boundaries, so "1,3"
                        // becomes <root><v>1</v><v>3</v></root>.
                        sb.AppendLine(@"SELECT  B.Strs FROM(SELECT  Strs = CONVERT(xml, '<root><v>' + REPLACE([zh-CN], ',', '</v><v>') + '</v></root>')");
                        sb.AppendLine(string.Format(@" FROM  t_SYS_WordBank  where WordGroup = 'OperatingForm' and WordCode ='{0}')A", _EscapeQuote(str)));
                        // OUTER APPLY over the v nodes gives one row per list item, here '1' and
                        // '3', which the IN clause matches against SortID. The result is then
                        // ordered by SortID.
                        sb.AppendLine(@"OUTER APPLY( SELECT Strs = N.v.value('.', 'varchar(100)') FROM A.Strs.nodes('/root/v') N(v))B) order by SortID");
                    }
                    else
                    {
                        // Any TypeCode other than 1 or 5 returns every row in the group with code,
                        // sort ID, word code and name.
                        sb.AppendFormat(@"select [WordCode] ,[SortID],LanguageWordCode,WordName from [t_SYS_WordBank] 
                                    where [WordGroup] = '{0}'order by SortID", _EscapeQuote(WordClassCode));
                    }
                    return _db.ExecuteDataTable(sb.ToString());
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// 创建Xml文件
        /// </summary>
        /// <param name="pFilePath">文件名(包含路径)</param>
        private void _CreateXmlFile(string pFilePath)
        {
            try
            {
                //文件不存在则创建
                if (!File.Exists(pFilePath))
                {
                    string folderPath = System.IO.Path.GetDirectoryName(pFilePath);
                    // CreateDirectory also builds any missing parent folders. The second Exists
                    // check guards the write in case the folder still is not there.
                    if (!Directory.Exists(folderPath))
                        Directory.CreateDirectory(folderPath);

                    if (Directory.Exists(folderPath))
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        // The document holds only a UTF-8 declaration and an empty Root element,
                        // the same shell _SaveDtToXml fills with rows.
                        XmlNode nodeDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                        xmlDoc.AppendChild(nodeDeclaration);
                        XmlNode nodeRoot = xmlDoc.CreateElement("Root");
                        xmlDoc.AppendChild(nodeRoot);

                        xmlDoc.Save(pFilePath);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存数据到Xml
        /// </summary>
        /// <param name="pFilePath">文件名(包含路径)</param>
        /// <param name="pDt">DataTable 原始数据</param>
        protected void _SaveDtToXml(string pFilePath, DataTable pDt)
        {
            try
            {
                // A null or empty table returns before the delete, so the existing file survives,
                // and saving no rows never clears it.
                if (pDt == null || pDt.Rows.Count < 1) return;

                // The old file is removed before the new one is written. If anything later throws,
                // no file is left at that path.
                if (File.Exists(pFilePath))
                    File.Delete(pFilePath);

                string folderPath = System.IO.Path.GetDirectoryName(pFilePath);
                if (!Directory.Exists(folderPath))
                    Directory.CreateDirectory(folderPath);

                if (Directory.Exists(folderPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlNode nodeDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                    xmlDoc.AppendChild(nodeDeclaration);
                    XmlNode nodeRoot = xmlDoc.CreateElement("Root");
                    xmlDoc.AppendChild(nodeRoot);

                    //DataRow
                    foreach (DataRow row in pDt.Rows)
                    {
                        // Each record becomes one Row element with an attribute per column. For
                        // example, a row with Code=A1 and IsValid=True is written as <Row
                        // Code="A1" IsValid="True" />.
                        XmlElement nodeXe = (XmlElement)xmlDoc.CreateNode(XmlNodeType.Element, "Row", null);

                        foreach (DataColumn dataCol in pDt.Columns)
                        {
                            // ToString turns DBNull into an empty string, so nulls come back from
                            // _ReadXmlToDt as empty text rather than DBNull.
                            nodeXe.SetAttribute(dataCol.ColumnName, row[dataCol.ColumnName].ToString());
                        }
                        //DataRow添加到Root节点下
                        nodeRoot.AppendChild(nodeXe);
                    }
                    xmlDoc.Save(pFilePath);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 读取Xml到DataTable
        /// </summary>
        /// <param name="pFilePath">文件名(包含路径)</param>
        /// <param name="pDt"></param>
        protected void _ReadXmlToDt(string pFilePath, ref DataTable pDt)
        {
            try
            {
                // A fresh table always replaces the caller's reference. A missing file therefore
                // yields a table with no columns and no rows, not null.
                pDt = new DataTable();
                if (File.Exists(pFilePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, DTDs and external entities named in the file are not
                    // fetched while loading.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(pFilePath);

                    if (xmlDoc != null)
                    {
                        int firstRow = 0;
                        // GetElementsByTagName searches every depth under the root, so Row
                        // elements nested further down are read as well.
                        foreach (XmlNode xmlNode in xmlDoc.DocumentElement.GetElementsByTagName("Row"))
                        {
                            XmlElement xmlNodeRow = xmlNode as XmlElement;
                            if (xmlNodeRow != null)
                            {
                                // The schema comes from the first Row only. An attribute that
                                // appears only in later rows has no column, and the assignment
                                // below then throws.
                                if (firstRow == 0)
                                {
                                    foreach (XmlAttribute Attr in xmlNodeRow.Attributes)
                                    {
                                        // IsValid is the only typed column. Its text, such as True
                                        // or False, is converted to Boolean when the row is
                                        // filled, and any other text throws. Every other column
                                        // holds strings.
                                        if (Attr.Name == "IsValid")
                                        {
                                            DataColumn dataCol = new DataColumn("IsValid");
                                            dataCol.DataType = typeof(Boolean);
                                            pDt.Columns.Add(dataCol);
                                        }
                                        else
                                            pDt.Columns.Add(Attr.Name);
                                    }
                                    firstRow = 1;
                                }

                                DataRow rowT = pDt.NewRow();
                                foreach (XmlAttribute Attr in xmlNodeRow.Attributes)
                                {
                                    // Attributes the first row had but this row lacks stay DBNull.
                                    rowT[Attr.Name] = xmlNodeRow.GetAttribute(Attr.Name);
                                }
                                pDt.Rows.Add(rowT);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        #region 多语言Xml操作

        public void _ReadXmlToDtMultiWordBank(string pFilePath, ref DataTable pDt)
        {
            try
            {
                // Columns are added before the file is checked, so a missing file still gives the
                // three columns the joins and filters rely on, with no rows.
                pDt = new DataTable();
                pDt.Columns.Add("WordCode");
                pDt.Columns.Add("LanguageCode");
                pDt.Columns.Add("LanguageText");

                if (File.Exists(pFilePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(pFilePath);

                    if (xmlDoc != null)
                    {
                        // Expected layout: WordCode elements carrying a Code attribute, each with
                        // one child element per language carrying LanguageCode and LanguageText.
                        foreach (XmlNode xmlNode in xmlDoc.DocumentElement.GetElementsByTagName("WordCode"))
                        {
                            XmlElement xmlElWord = xmlNode as XmlElement;
                            if (xmlElWord != null)
                            {
                                string WordCode = xmlElWord.GetAttribute("Code");
                                // Each element child adds one row, so a code with three languages
                                // adds three rows that share the same WordCode. Text and comment
                                // children are skipped by the cast check.
                                foreach (XmlNode xmlWords in xmlElWord.ChildNodes)
                                {
                                    XmlElement xmlWord = xmlWords as XmlElement;
                                    if (xmlWord != null)
                                    {
                                        // A missing attribute is read by GetAttribute as an empty
                                        // string, not null.
                                        pDt.Rows.Add(WordCode, xmlWord.GetAttribute("LanguageCode"), xmlWord.GetAttribute("LanguageText"));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public void _ReadXmlToDtMultiMapping(string pFilePath, ref DataTable pDt)
        {

            try
            {
                // As with the word bank, the columns exist even when the file does not, and the
                // form lookup then finds no rows.
                pDt = new DataTable();
                pDt.Columns.Add("FormName");
                pDt.Columns.Add("ControlName");
                pDt.Columns.Add("WordCode");

                if (File.Exists(pFilePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(pFilePath);

                    if (xmlDoc != null)
                    {
                        // Expected layout: Form elements with a Name attribute, each containing
                        // control elements that carry ControlName and WordCode.
                        foreach (XmlNode xmlNode in xmlDoc.DocumentElement.GetElementsByTagName("Form"))
                        {
                            XmlElement xmlElForm = xmlNode as XmlElement;
                            if (xmlElForm != null)
                            {
                                string FormName = xmlElForm.GetAttribute("Name");
                                foreach (XmlNode xmlControls in xmlElForm.ChildNodes)
                                {
                                    XmlElement xmlControl = xmlControls as XmlElement;
                                    if (xmlControl != null)
                                    {
                                        string ControlName = xmlControl.GetAttribute("ControlName");
                                        string WordCode = xmlControl.GetAttribute("WordCode");

                                        // One row per control, all repeating the form's name.
                                        // Element tag names do not matter, only their attributes.
                                        pDt.Rows.Add(FormName, ControlName, WordCode);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        #endregion

        public DataTable GetAlarmLog(DateTime From, DateTime To, string AlarmGroup)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                // Both bounds are written as text in the shared database format. The where clause
                // includes both ends, so a whole day needs To set to its last moment.
                string f = From.ToString(Common.DateFormatConst.DBDateTimeFormat);
                string t = To.ToString(Common.DateFormatConst.DBDateTimeFormat);
                // Outside integrated mode the local alarm table is used. In integrated mode the
                // shared table is narrowed to this site (BU_Code) and machine.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sb.AppendFormat(@"
                                        select AlarmGroup,AlarmCode,Notes,AlarmMsg,CONVERT(varchar(19),AlarmTime,120) AlarmTime from t_SYS_AlarmLog
                                        where AlarmTime >= '{0}' and AlarmTime <= '{1}'
                                    ", f, t);
                }
                else
                {
                    sb.AppendFormat(@"
                                    select AlarmGroup,AlarmCode,Notes,AlarmMsg,CONVERT(varchar(19),AlarmTime,120) AlarmTime from [PMS].[dbo].[t_SYS_ZAlarmLog]
                                    where Corp='{2}' and MachineID={3} and AlarmTime >= '{0}' and AlarmTime <= '{1}'
                                ", f, t, Common.Mtd.BU_Code, Common.Mtd.MachineID);
                }

                // The group filter is appended after the where clause already built above, so it
                // narrows either branch. A blank group returns all groups.
                if (!string.IsNullOrWhiteSpace(AlarmGroup))
                {
                    sb.AppendFormat(" and AlarmGroup='{0}'", _EscapeQuote(AlarmGroup));
                }

                return _db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetWorkOrderForExport_Alarm(string WorkOrderNo)
        {
            try
            {
                //取本地化的多語言文案
                DataTable dtWordBank = Common.Mtd.dtMultiLanguageWordBank;
                // The word bank is needed here because stored alarm messages hold word codes, not
                // display text.
                if (dtWordBank == null)
                {
                    _ReadXmlToDtMultiWordBank(Common.Mtd.filePathWordBank, ref dtWordBank);
                }

                StringBuilder sb = new StringBuilder();

                if (!Common.Mtd.IntegratedDbMode)
                {
                    // Alarms are matched by the work order number appearing anywhere in Notes, so
                    // "WO1" also matches notes that mention "WO12".
                    sb.AppendFormat(@"
                                    select AlarmGroup,AlarmCode,Notes,AlarmMsg,CONVERT(varchar(19),AlarmTime,120) AlarmTime from t_SYS_AlarmLog
                                    where Notes like '%{0}%'
                                ", _EscapeQuote(WorkOrderNo));
                }
                else
                {
                    // The format places the order number at {0}, MachineID at {1} and BU_Code at
                    // {2}, which differs from the argument order in GetAlarmLog.
                    sb.AppendFormat(@"
                                    select AlarmGroup,AlarmCode,Notes,AlarmMsg,CONVERT(varchar(19),AlarmTime,120) AlarmTime from [PMS].[dbo].[t_SYS_ZAlarmLog]
                                    where Corp='{2}' and MachineID={1} and Notes like '%{0}%'
                                ", _EscapeQuote(WorkOrderNo), Common.Mtd.MachineID, Common.Mtd.BU_Code);
                }

                //轉成多語言
                var query = (from a in _db.ExecuteDataTable(sb.ToString()).AsEnumerable()
                             join w in dtWordBank.AsEnumerable()
                            on a.Field<string>("AlarmMsg").Trim() equals w.Field<string>("WordCode").Trim()
                            into aw
                             // An alarm with no text in this language keeps its raw message.
                             from b in aw.Where(w => w.Field<string>("LanguageCode").Trim() == Common.Mtd.Language.Trim()).DefaultIfEmpty()
                             orderby a.Field<string>("AlarmTime") descending
                             select new
                             {
                                 AlarmGroup = a.Field<string>("AlarmGroup"),
                                 AlarmTime = a.Field<string>("AlarmTime"),
                                 AlarmCode = a.Field<string>("AlarmCode"),
                                 AlarmMsg = b == null || b.Field<string>("LanguageText") == null ? a.Field<string>("AlarmMsg") : b.Field<string>("LanguageText"),
                                 Notes = a.Field<string>("Notes"),
                             });

                // Only time and message reach the caller. Group, code and notes are projected
                // above but not copied into this table.
                DataTable dtRetval = new DataTable();
                dtRetval.Columns.Add("AlarmTime");
                dtRetval.Columns.Add("AlarmMessage");
                query.ToList().ForEach(q =>
               {
                   dtRetval.Rows.Add(q.AlarmTime, q.AlarmMsg);
               });

                return dtRetval;
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetConfigItems(string IOGroup)
        {
            try
            {
                //取本地化的多語言文案
                DataTable dtWordBank = Common.Mtd.dtMultiLanguageWordBank;
                if (dtWordBank == null)
                {
                    _ReadXmlToDtMultiWordBank(Common.Mtd.filePathWordBank, ref dtWordBank);
                }

                string strValue = string.Empty;
                string strDecimals = string.Empty;
                // Group "1" holds decimal IO values. Its IOValue placeholder is 0.0 and it gets a
                // DecimalDigits column that turns the scale factor into digits: 1→0, 10→1, 100→2,
                // and any other factor gives NULL. Every other group gets an integer 0 placeholder
                // and no DecimalDigits column.
                if (IOGroup == "1")
                {
                    strValue = "0.0 AS IOValue";
                    strDecimals = @",CASE IODecimal WHEN 1 THEN 0 WHEN 10 THEN 1 WHEN 100 THEN 2 END DecimalDigits";
                }                
                else
                    strValue = "0 AS IOValue";
                StringBuilder sb = new StringBuilder();
                // IOName starts as the zh-CN column, so each row keeps that text unless the loop
                // below finds a translation.
                sb.Append(@"select IOGroup2,IOGroup3,"+strValue+",IOAddress,cast(IOLength as varchar(20)) IOLength,cast(IODecimal as varchar(20)) IODecimal,LanguageWordCode ,[zh-CN] IOName");
                if (!string.IsNullOrWhiteSpace(strDecimals))
                    sb.Append(strDecimals);
                sb.Append(" from t_SYS_IOConfig");
                sb.AppendFormat(" where IOGroup1='{0}'", _EscapeQuote(IOGroup));

                DataTable dt = _db.ExecuteDataTable(sb.ToString());

                // Each row is translated separately. The first word bank row matching the row's
                // LanguageWordCode and the current language replaces IOName.
                foreach (DataRow dr in dt.Rows)
                {
                    // The word code and language are inserted into the Select filter as they are,
                    // without escaping.
                    DataRow[] dr1 = dtWordBank.Select(string.Format("WordCode='{0}' and LanguageCode='{1}'", dr["LanguageWordCode"].ToString(), Common.Mtd.Language));
                    dr["IOName"] = dr1.Length > 0 ? dr1[0]["LanguageText"].ToString() : dr["IOName"].ToString();
                }

                return dt;
            }
            catch
            {
                throw;
            }
        }      

        public DataTable GetProcessConfig()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // The ConfigName column holds the LanguageWordCode itself and not translated text,
                // so callers must look it up, for example with GetLanguageTextByWordCode.
                sb.AppendLine(@"
    select id ,ConfigGroup,ConfigSN ,ConfigCode,LanguageWordCode as[ConfigName] from t_MFG_ProcessConfig
");

                return _db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetProcessWordCode(string id)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // id is compared as a quoted literal, so SQL Server converts it to the id column's
                // type. Text that does not convert makes the query fail.
                sb.AppendLine(string.Format(@"
    select LanguageWordCode from t_MFG_ProcessConfig where id='{0}'
", _EscapeQuote(id)));

                return _db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        #region 判斷使用xml檔中多語言文案

        /// <summary>
        /// 判斷使用xml檔中多語言文案
        /// </summary>
        /// <returns></returns>
        public bool IfUseXmlWordBank()
        {
            if (Common.Mtd.MultiLanguageUseXml)
            {
                File.Exists(Common.Mtd.filePathWordBank);
                return true;
            }
            return true;
        }
        #endregion

        #region 取得所有的xml檔中多語言文案，返回WorkCodeModel列表

        /// <summary>
        /// 取得所有的xml檔中多語言文案，返回WorkCodeModel列表
        /// </summary>
        /// <returns></returns>
        public List<WordCodeModel> GetWordCodeDetail()
        {
            List<WordCodeModel> result = new List<WordCodeModel>();

            try
            {
                // Reads the word bank from a fixed path under the application base folder, not
                // from Common.Mtd.filePathWordBank.
                XmlDocument xmlDoc = new XmlDocument();
                XmlReaderSettings xmlSettings = new XmlReaderSettings();
                // Comment nodes are dropped while reading. This matters because every child below
                // is cast straight to XmlElement, and a comment would make that cast throw.
                xmlSettings.IgnoreComments = true;

                using (XmlReader xmlFile = XmlReader.Create(AppDomain.CurrentDomain.BaseDirectory + @"\MultiLanguageXml\MultiLanguageWordBank.xml", xmlSettings))
                {
                    xmlDoc.Load(xmlFile);
                }
                foreach (XmlNode xmlNodeWordCode in xmlDoc.DocumentElement.GetElementsByTagName("WordCode"))
                {
                    XmlElement tmpXmlElementWordCode = (XmlElement)xmlNodeWordCode;

                    // 每个 Wordcode节点 的属性Code
                    if (tmpXmlElementWordCode.GetAttributeNode("Code") != null)
                    {
                        // 取每个 Wordcode节点中的子节点
                        XmlNodeList xmlNodeList = xmlNodeWordCode.ChildNodes;

                        if (xmlNodeList.Count > 0)
                        {
                            // 读取子节点们属性和值
                            foreach (XmlNode xmlNodeLanguage in xmlNodeList)
                            {
                                // One model per language child, each repeating the parent's Code.
                                // Attributes that are missing leave LanguageCode or LanguageText
                                // at the model's default value.
                                XmlElement tmpXmlElement = (XmlElement)xmlNodeLanguage;

                                WordCodeModel wordCodeModel = new WordCodeModel();

                                wordCodeModel.Code = tmpXmlElementWordCode.GetAttribute("Code");
                                if (tmpXmlElement.GetAttributeNode("LanguageCode") != null)
                                {
                                    wordCodeModel.LanguageCode = tmpXmlElement.GetAttribute("LanguageCode");
                                }
                                if (tmpXmlElement.GetAttributeNode("LanguageText") != null)
                                {
                                    wordCodeModel.LanguageText = tmpXmlElement.GetAttribute("LanguageText");
                                }

                                result.Add(wordCodeModel);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }
        #endregion

        #region 取得每个窗体相关的xml中的多语言文案，返回WordCodeGroupModel列表

        /// <summary>
        /// 取得每个窗体相关的xml中的多语言文案，返回WordCodeGroupModel列表
        /// </summary>
        /// <returns></returns>
        public List<WordCodeGroupModel> GetWordCodeGroupDetail()
        {
            List<WordCodeGroupModel> result = new List<WordCodeGroupModel>();

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlReaderSettings xmlSettings = new XmlReaderSettings();
                xmlSettings.IgnoreComments = true;
                // Reads the form mapping from a fixed path under the application base folder, not
                // from Common.Mtd.filePathMapping.
                using (XmlReader xmlFile = XmlReader.Create(AppDomain.CurrentDomain.BaseDirectory + @"\MultiLanguageXml\MultiLanguageFormWordMapping.xml", xmlSettings))
                {
                    xmlDoc.Load(xmlFile);
                }

                XmlNodeList xmlNodeListForm = xmlDoc.DocumentElement.GetElementsByTagName("Form");
                if (xmlNodeListForm != null && xmlNodeListForm.Count > 0)
                {
                    foreach (XmlNode xmlNodeForm in xmlNodeListForm)
                    {
                        // One group per Form element, even a Form with no children, which then has
                        // an empty ListWordCodeModels.
                        WordCodeGroupModel wordCodeGroupModel = new WordCodeGroupModel();
                        wordCodeGroupModel.ListWordCodeModels = new List<WordCodeModel>();
                        // A Form without a Name attribute still produces a group, with GroupName
                        // left at its default.
                        if (xmlNodeForm.Attributes["Name"] != null)
                        {
                            wordCodeGroupModel.GroupName = xmlNodeForm.Attributes["Name"].Value;
                        }

                        // 读取子节点们属性和值
                        foreach (XmlNode xmlNodeControl in xmlNodeForm.ChildNodes)
                        {
                            // Each control becomes a model whose Code holds the mapped WordCode.
                            // No language text is filled in here.
                            WordCodeModel wordCodeModel = new WordCodeModel();
                            if (xmlNodeControl.Attributes["ControlName"] != null)
                            {
                                wordCodeModel.ControlName = xmlNodeControl.Attributes["ControlName"].Value;
                            }
                            if (xmlNodeControl.Attributes["WordCode"] != null)
                            {
                                wordCodeModel.Code = xmlNodeControl.Attributes["WordCode"].Value;
                            }

                            wordCodeGroupModel.ListWordCodeModels.Add(wordCodeModel);
                        }

                        result.Add(wordCodeGroupModel);
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }
        #endregion

        #region 通过wordcode 取多语言化文本

        /// <summary>
        /// 通过wordcode 取多语言化文本
        /// </summary>
        /// <returns></returns>
        public string GetLanguageTextByWordCode(string pWordCode)
        {
            try
            {
                // A blank language or code returns an empty string, the same result as "not
                // found", so callers cannot tell the two apart.
                if (string.IsNullOrWhiteSpace(Common.Mtd.Language) || string.IsNullOrWhiteSpace(pWordCode))
                {
                    return "";
                }

                DataTable dtWordBank = Common.Mtd.dtMultiLanguageWordBank;
                if (dtWordBank == null)
                {
                    _ReadXmlToDtMultiWordBank(Common.Mtd.filePathWordBank, ref dtWordBank);
                }

                // The filter string is built with the escaped code and the raw language. The
                // DataView matches rows exactly and is case-insensitive by default.
                var newDT = new DataView(dtWordBank)
                {
                    RowFilter = string.Format("WordCode = '{0}' AND LanguageCode = '{1}'", _EscapeQuote(pWordCode), Common.Mtd.Language)
                };

                // Only the first matching row's text is returned. Further rows with the same code
                // and language are ignored.
                DataTable dt = newDT.ToTable();
                if (dt != null && dt.Rows.Count > 0)
                    return dt.Rows[0]["LanguageText"].ToString();

                return "";
            }
            catch { throw; }
        }
        #endregion
       
        #region 通过语言文本 取 wordcode 
        public string GetWordCodeByLanguageText(string LanguageText)
        {
            string WordCode = string.Empty;

            try
            {
                if (!(string.IsNullOrWhiteSpace(Common.Mtd.Language)) || !(string.IsNullOrWhiteSpace(LanguageText)))
                {
                    DataTable dtWordBank = Common.Mtd.dtMultiLanguageWordBank;
                    if (dtWordBank == null)
                    _ReadXmlToDtMultiWordBank(Common.Mtd.filePathWordBank, ref dtWordBank);

                    DataView dtview = new DataView(dtWordBank);

                    // The reverse lookup needs an exact text match in the current language. When
                    // several codes share the same text, the first in table order wins.
                    dtview.RowFilter = string.Format("LanguageText = '{0}' AND LanguageCode = '{1}'", _EscapeQuote(LanguageText), Common.Mtd.Language);

                    if (dtview.Count > 0)
                    {
                        WordCode = dtview[0]["WordCode"].ToString();
                    }                
                  
                }
            }
            catch (Exception)
            {
                throw;
            }

            // An empty string means no row matched.
            return WordCode;

        }
        #endregion
    }
}
