/*
 * Provides the configuration and maintenance queries behind a weighing and scaling system's
 * settings screens, built as SQL text on the fly and run through two helper objects created in the
 * constructors. The read methods return DataTables, and the save methods hand an empty-result
 * select template plus edited data to a grid-aware save call. ClearDatabase and
 * ClearRemoteDatabase reset tables from XML seed files under the assembly's XML folder, and behave
 * differently when Mtd.IntegratedDbMode is set. In that mode, rows are deleted only for the
 * current Mtd.MachineID and Mtd.BU_Code rather than whole tables being truncated. The remaining
 * methods keep an IO address XML file in step with a DataGridView, switching between IOAddress and
 * ClientHandle keys on Mtd.CommType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Common;
using System.Xml;
using System.Windows.Forms;
using System.IO;

namespace AutoScale.DAL.AWS
{
    /// <summary>
    /// Holds no state beyond the two helper instances, and reads the rest of its context (machine,
    /// business unit, modes, paths) from static Mtd members at each call, so a change to those
    /// values takes effect on the next call.
    /// </summary>
    public class D_Config
    {
        /// <summary>
        /// Nearly every statement in this class goes through _db. The XML-driven table loads go
        /// through _dm instead, and one truncate goes through a separate dbHelper.DBLocal instance.
        /// </summary>
        dbHelper.DB _db;
        AutoScale.DAL.D_MainForm _dm;
        /// <summary>
        /// Builds both helpers with their own parameterless constructors, so the target they reach
        /// is whatever those defaults resolve to.
        /// </summary>
        public D_Config()
        {
            _db = new dbHelper.DB();
            _dm = new AutoScale.DAL.D_MainForm();
        }

        /// <summary>
        /// Passes the same connection string and IP to both helpers, so the direct queries and the
        /// XML table loads are both pointed at the supplied target.
        /// </summary>
        public D_Config(string connStr, string dbIp)
        {
            _db = new dbHelper.DB(connStr, dbIp);
            _dm = new AutoScale.DAL.D_MainForm(connStr, dbIp);
        }
         /// <summary>
        /// get config items
        /// </summary>
        public DataTable GetConfigItems(string IOGroup)
        {
            // Returns the IO configuration rows whose IOGroup1 equals the given group, with the
            // display name taken from the zh-CN column and aliased as IOName.
            try
            {
                StringBuilder sb = new StringBuilder();
                string strIOValue = string.Empty;
                string strDecimalDigits = string.Empty;
                // Group "1" gets a decimal placeholder value and a computed DecimalDigits column;
                // every other group gets an integer placeholder and no DecimalDigits column, so
                // callers must not expect that column for other groups.
                if (IOGroup == "1")
                {
                    strIOValue = "0.0 AS IOValue";
                    // Maps the scale factor to a digit count: IODecimal 100 gives DecimalDigits 2,
                    // 10 gives 1 and 1 gives 0. Any other IODecimal falls outside the CASE and
                    // yields NULL.
                    strDecimalDigits = @",CASE IODecimal WHEN 1 THEN 0 WHEN 10 THEN 1 WHEN 100 THEN 2 END DecimalDigits";
                }
                else
                {
                    strIOValue = "0 AS IOValue";
                }
                sb.AppendFormat(@"
   select IOGroup2,IOGroup3,[zh-CN] IOName,
	{0}
,IOAddress,IOLength,IODecimal ", strIOValue);
                // The DecimalDigits fragment has to sit before the FROM clause, so the two
                // branches write the tail of the query in full rather than appending the filter
                // separately. For group "2", the query ends with 0 AS IOValue followed by the IO
                // columns and where IOGroup1='2'.
                if (!string.IsNullOrWhiteSpace(strDecimalDigits))
                {
                    sb.AppendFormat(@"
    {0}
 from t_SYS_IOConfig
 where IOGroup1='{1}'
", strDecimalDigits, IOGroup);
                }
                else
                {
                    sb.AppendFormat(@"
 from t_SYS_IOConfig
 where IOGroup1='{0}'
", IOGroup);
                }
                return _db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// get adjust roles
        /// </summary>
        public DataTable GetRoles()
        {
            // Lists only the roles at or below the current user's level, in ascending LevelID
            // order. For example, Mtd.UserLevel 3 yields the rows with LevelID 1 to 3.
            try
            {
                StringBuilder sb = new StringBuilder("select id,LevelName from t_SYS_Encryption");
                sb.AppendFormat(" where LevelID<={0}", Mtd.UserLevel);
                sb.Append(" Order by LevelID");
                return _db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// update password
        /// </summary>
        public void UpdatePassword(string LevelID, string Password)
        {
            try
            {
                // Stores the result of Mtd.MD5 for the password, never the plain text. The
                // parameter named LevelID is matched against the id column, and its single quotes
                // are doubled so the value stays inside the SQL string literal.
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(@"update t_SYS_Encryption set Password='{0}' where id='{1}'", new Mtd().MD5(Password), LevelID.Replace("'", "''"));
                _db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// GET LEVELS
        /// </summary>
        public DataTable GetLevels()
        {
            try
            {
                // Unlike GetRoles, returns every level regardless of the current user's level, and
                // also includes the LevelID column.
                return _db.ExecuteDataTable("select id,LevelID,LevelName from t_SYS_Encryption Order by LevelID");
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// USER LOGIN IN
        /// </summary>
        public bool UserLogin(string LevelID, string strPassword)
        {
            try
            {
                // Counts rows whose id and stored hash both match, and returns true when the count
                // is above zero. The password is hashed with the same Mtd.MD5 call that
                // UpdatePassword uses, so a change to one must be matched in the other. The scalar
                // result is converted through ToString and Int32.Parse.
                return Int32.Parse(_db.ExecuteScalar("select COUNT(id) from t_SYS_Encryption where id='" + LevelID.Replace("'", "''") + "' and Password='" + new Mtd().MD5(strPassword) + "'").ToString()) > 0;
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// 清空数据库
        /// </summary>
        public void ClearDatabase(List<string> ltTables)
        {
            try
            {
                // Resets each table group named in ltTables. Names that match no case are ignored,
                // and the groups are handled in list order. Seed data is loaded and saved at once
                // as each group is reached, while truncate and delete statements are collected in
                // transactionSql and run together once the loop ends.
                XmlDocument xmlDoc = new XmlDocument();
                Mtd aMtd = new Mtd();
                StringBuilder sb = new StringBuilder();
                List<string> transactionSql = new List<string>();
                // Without integrated mode, the database is treated as belonging to this machine
                // alone, so whole tables are truncated. In integrated mode, the other branch
                // deletes only rows tagged with this machine and business unit.
                if (!Mtd.IntegratedDbMode)
                {
                    foreach (string ss in ltTables)
                    {
                        switch (ss)
                        {
                            case "MachineParameter":
                                #region t_BAS_MachineParameter
                                // Reloads the seed file from the XML folder next to the assembly.
                                // The first table of the converted DataSet is then stamped with
                                // the current machine and business unit by UptMachineID before
                                // being passed on.
                                xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\MachineParameter.xml");
                                _dm.SaveDataTableToDB("t_BAS_MachineParameter", UptMachineID(aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), string.Empty, false);
                                #endregion
                                break;
                            case "ProcessConfig":
                                #region t_MFG_ProcessConfig
                                xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\ProcessConfig.xml");
                                // Process, IO and word bank seed tables are passed on as read from
                                // XML, without the MachineID and Corp stamping applied to machine
                                // parameters.
                                _dm.SaveDataTableToDB("t_MFG_ProcessConfig", aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], string.Empty, false);
                                #endregion
                                break;
                            case "IOConfig":
                                #region t_SYS_IOConfig
                                xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\IOConfig.xml");
                                _dm.SaveDataTableToDB("t_SYS_IOConfig", aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], string.Empty, false);
                                #endregion
                                break;
                            case "WordBank":
                                #region t_SYS_WordBank
                                xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\WordBank.xml");
                                _dm.SaveDataTableToDB("t_SYS_WordBank", aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], string.Empty, false);
                                #endregion
                                break;
                            case "Other":
                                #region Other
                                // The same StringBuilder is reused for every statement, so each
                                // Append is followed by adding the text to the batch and then
                                // Clear. Dropping a Clear would merge the next statement into this
                                // one.
                                sb.Append("truncate table t_BAS_MultiTankChoice");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.Append("truncate table t_MFG_Formula");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.Append("truncate table t_MFG_FormulaBlowdownRouting");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.Append("truncate table t_MFG_FormulaEntry");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.Append("truncate table t_MFG_FormulaProcess");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.Append("truncate table t_MFG_ProcessTypeRecord");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.Append("truncate table t_MFG_WorkingTimeRecord");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.Append("truncate table t_MFG_WeighingRecord");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.Append("truncate table t_MFG_WeighingRecordBarcode");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.Append("truncate table t_MFG_WeighingRecheckRecord");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.Append("truncate table t_MFG_WorkOrder");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.Append("truncate table t_MFG_WorkOrderBlowdownRouting");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.Append("truncate table t_MFG_WorkOrderCompletionBarcode");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.Append("truncate table t_MFG_WorkOrderProcess");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.Append("truncate table t_MFG_WorkOrderFormula");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.Append("truncate table t_SYS_AlarmLog");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.Append("truncate table t_SYS_OperationLog");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                // Optional tables are checked in dbo.SysObjects through object_id
                                // first. Only tables that exist get a truncate queued, so a
                                // database without one of them does not break the whole batch.
                                if (Int32.Parse(_db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_MFG_DataCollection]')").ToString()) > 0)
                                {
                                    sb.Append("truncate table t_MFG_DataCollection");
                                    transactionSql.Add(sb.ToString());
                                    sb.Clear();
                                }
                                if (Int32.Parse(_db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_FormulaGroup]')").ToString()) > 0)
                                {
                                    sb.Append("truncate table t_SYS_FormulaGroup");
                                    transactionSql.Add(sb.ToString());
                                    sb.Clear();
                                }
                                if (Int32.Parse(_db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_MFG_WorkingDataCollection]')").ToString()) > 0)
                                {
                                    sb.Append("truncate table t_MFG_WorkingDataCollection");
                                    transactionSql.Add(sb.ToString());
                                    sb.Clear();
                                }
                                if (Int32.Parse(_db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_MFG_WorkOrderPackingList]')").ToString()) > 0)
                                {
                                    sb.Append("truncate table t_MFG_WorkOrderPackingList");
                                    transactionSql.Add(sb.ToString());
                                    sb.Clear();
                                }
                                if (Int32.Parse(_db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_ProcErrorLog]')").ToString()) > 0)
                                {
                                    sb.Append("truncate table t_SYS_ProcErrorLog");
                                    transactionSql.Add(sb.ToString());
                                    sb.Clear();
                                }
                                if (Int32.Parse(_db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_UploadTasks]')").ToString()) > 0)
                                {
                                    sb.Append("truncate table t_SYS_UploadTasks");
                                    transactionSql.Add(sb.ToString());
                                    sb.Clear();
                                }
                                // Unlike the queued truncates, the Groups and Shifts seed loads
                                // run right here, before the collected statements in
                                // transactionSql are executed, and they are not part of that
                                // batch.
                                if (Int32.Parse(_db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_BAS_Groups]')").ToString()) > 0)
                                {
                                    xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\Groups.xml");
                                    // The third argument is a select template whose WHERE 1=0
                                    // returns no rows, so only its column list (here GroupNo)
                                    // matters to the save call.
                                    _dm.SaveDataTableToDB("t_BAS_Groups", UptMachineID(aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), @"select [GroupNo] from t_BAS_Groups where 1=0", false);
                                }
                                if (Int32.Parse(_db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_BAS_Shifts]')").ToString()) > 0)
                                {
                                    xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\Shifts.xml");
                                    _dm.SaveDataTableToDB("t_BAS_Shifts", UptMachineID(aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), @"select [Guid],ShiftNo,IsDefault,IsEffect from t_BAS_Shifts where 1=0", false);
                                    // Each save gets its own freshly loaded and converted table,
                                    // so the Shifts and ShiftsHistory saves, and likewise the
                                    // entry and entry history saves, start from identical seed
                                    // rows.
                                    xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\Shifts.xml");
                                    _dm.SaveDataTableToDB("t_BAS_ShiftsHistory", UptMachineID(aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), @"select [Guid],ShiftNo,IsDefault,IsEffect from t_BAS_ShiftsHistory where 1=0", false);
                                    xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\ShiftsEntry.xml");
                                    _dm.SaveDataTableToDB("t_BAS_ShiftsEntry", UptMachineID(aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), @"select [ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo] from t_BAS_ShiftsEntry where 1=0", false);
                                    xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\ShiftsEntry.xml");
                                    _dm.SaveDataTableToDB("t_BAS_ShiftsEntryHistory", UptMachineID(aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), @"select [ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo] from t_BAS_ShiftsEntryHistory where 1=0", false);
                                }
                                #endregion
                                break;
                            case "Process":
                                #region t_MFG_ProcessDataCollection
                                // Process data collection is cleared only when automatic or high
                                // mixer control is on. The table name is qualified with
                                // Mtd.DbName, so the truncate reaches that database whatever the
                                // connection's default is.
                                if (Mtd.UseAutomaticControl || Mtd.UseHighMixerControl)
                                {
                                    sb.Append("truncate table " + Mtd.DbName + ".dbo.t_MFG_ProcessDataCollection");
                                    transactionSql.Add(sb.ToString());
                                    sb.Clear();
                                }
                                #endregion
                                break;
                        }
                    }
                }
                else
                {
                    foreach (string ss in ltTables)
                    {
                        switch (ss)
                        {
                            case "MachineParameter":
                                #region t_BAS_MachineParameter
                                xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\MachineParameter.xml");
                                // In integrated mode the machine parameter save passes true as its
                                // last argument, where the non-integrated branch passes false. It
                                // is the only save call in this method that differs between the
                                // two modes.
                                _dm.SaveDataTableToDB("t_BAS_MachineParameter", UptMachineID(aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), string.Empty, true);
                                #endregion
                                break;
                            case "ProcessConfig":
                                #region t_MFG_ProcessConfig
                                xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\ProcessConfig.xml");
                                _dm.SaveDataTableToDB("t_MFG_ProcessConfig", aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], string.Empty, false);
                                #endregion
                                break;
                            case "IOConfig":
                                #region t_SYS_IOConfig
                                xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\IOConfig.xml");
                                _dm.SaveDataTableToDB("t_SYS_IOConfig", aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], string.Empty, false);
                                #endregion
                                break;
                            case "WordBank":
                                #region t_SYS_WordBank
                                xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\WordBank.xml");
                                _dm.SaveDataTableToDB("t_SYS_WordBank", aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], string.Empty, false);
                                #endregion
                                break;
                            case "Other":
                                #region Other
                                // Only the multi-tank choice table is truncated outright in
                                // integrated mode. Every other formula and work order table below
                                // is cleared with a delete scoped to this machine and business
                                // unit.
                                sb.Append("truncate table t_BAS_MultiTankChoice");
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                // Child rows are deleted by joining to t_MFG_Formula on
                                // MFormulaGUID and filtering on the parent's MachineCode and Corp.
                                // These child deletes must be queued before the delete of
                                // t_MFG_Formula itself, because once the parent rows are gone the
                                // joins find nothing.
                                sb.AppendLine(" delete t_MFG_FormulaBlowdownRouting from t_MFG_Formula t1 where t_MFG_FormulaBlowdownRouting.MFormulaGUID=t1.GUID ");
                                sb.AppendFormat(" and t1.MachineCode={0} ", Mtd.MachineID);
                                sb.AppendLine(string.Format(" and t1.Corp='{0}'", Mtd.BU_Code));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.AppendLine(" delete t_MFG_FormulaEntry from t_MFG_Formula t1 where t_MFG_FormulaEntry.MFormulaGUID=t1.GUID");
                                sb.AppendFormat(" and t1.MachineCode={0} ", Mtd.MachineID);
                                sb.AppendLine(string.Format(" and t1.Corp='{0}'", Mtd.BU_Code));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.AppendLine(" delete t_MFG_FormulaProcess from t_MFG_Formula t1 where t_MFG_FormulaProcess.MFormulaGUID=t1.GUID");
                                sb.AppendFormat(" and t1.MachineCode={0} ", Mtd.MachineID);
                                sb.AppendLine(string.Format(" and t1.Corp='{0}'", Mtd.BU_Code));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.AppendFormat("delete t_MFG_Formula where MachineCode={0} ", Mtd.MachineID);
                                sb.AppendLine(string.Format(" and Corp='{0}'", Mtd.BU_Code));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                // AND binds tighter than OR here. The statement removes this
                                // machine's groups plus every group whose Corp or MachineID is
                                // null, whichever machine created it.
                                sb.AppendLine("delete from t_SYS_FormulaGroup");
                                sb.AppendLine(string.Format(" where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Mtd.BU_Code, Mtd.MachineID));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                // With MES present, process data rows for this line are deleted
                                // from the PMS_DC database as part of the batch. Otherwise the
                                // local table is truncated immediately through a separate
                                // dbHelper.DBLocal instance, outside the batch.
                                if (Mtd.MESExist)
                                {
                                    sb.AppendFormat("delete PMS_DC.dbo.t_MFG_ProcessDataCollection where LineID={0}", Mtd.MachineID);
                                    sb.AppendLine(string.Format(" and Corp='{0}'", Mtd.BU_Code));
                                    transactionSql.Add(sb.ToString());
                                    sb.Clear();
                                }
                                else
                                {
                                    sb.Clear();
                                    sb.AppendLine("truncate table t_MFG_ProcessDataCollection");
                                    new dbHelper.DBLocal().ExecuteNonQuery(sb.ToString());
                                    sb.Clear();
                                }
                                // Several of these deletes name the PMS database explicitly, so
                                // they affect that database regardless of which one the connection
                                // opens by default.
                                sb.AppendFormat("delete PMS.dbo.t_MFG_ProcessTypeRecord where MachineID={0}", Mtd.MachineID);
                                sb.AppendLine(string.Format(" and Corp='{0}'", Mtd.BU_Code));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.AppendFormat("delete t_MFG_WorkingTimeRecord where MachineID={0}", Mtd.MachineID);
                                sb.AppendLine(string.Format(" and Corp='{0}'", Mtd.BU_Code));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.AppendFormat("delete [PMS].[dbo].[t_MFG_ZWeighingRecord] where MachineID={0}", Mtd.MachineID);
                                sb.AppendLine(string.Format(" and Corp='{0}'", Mtd.BU_Code));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.AppendFormat("delete [PMS].[dbo].[t_MFG_ZWeighingRecordBarcode] where MachineID={0}", Mtd.MachineID);
                                sb.AppendLine(string.Format(" and Corp='{0}'", Mtd.BU_Code));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.AppendFormat("delete PMS.dbo.t_MFG_WeighingRecheckRecord where MachineID={0}", Mtd.MachineID);
                                sb.AppendLine(string.Format(" and Corp='{0}'", Mtd.BU_Code));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.AppendFormat("delete [PMS].[dbo].[t_MFG_ZWorkOrderCompletionBarcode] where MachineID={0}", Mtd.MachineID);
                                sb.AppendLine(string.Format(" and Corp='{0}'", Mtd.BU_Code));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                // The work order children are matched to t_MFG_WorkOrder by
                                // WorkOrderNo and filtered by its MachineID and BU_Code. They are
                                // queued ahead of the t_MFG_WorkOrder delete for the same reason
                                // as the formula children, and these tables use a BU_Code column
                                // where the others use Corp.
                                sb.AppendFormat("delete t_MFG_WorkOrderBlowdownRouting from t_MFG_WorkOrder t1 where t_MFG_WorkOrderBlowdownRouting.WorkOrderNo=t1.WorkOrderNo and t1.MachineID={0}", Mtd.MachineID);
                                sb.AppendLine(string.Format(" and t1.BU_Code='{0}'", Mtd.BU_Code));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.AppendFormat("delete t_MFG_WorkOrderProcess from t_MFG_WorkOrder t1 where t_MFG_WorkOrderProcess.WorkOrderNo=t1.WorkOrderNo and t1.MachineID={0}", Mtd.MachineID);
                                sb.AppendLine(string.Format(" and t1.BU_Code='{0}'", Mtd.BU_Code));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.AppendFormat("delete t_MFG_WorkOrderFormula from t_MFG_WorkOrder t1 where t_MFG_WorkOrderFormula.WorkOrderNo=t1.WorkOrderNo and t1.MachineID={0}", Mtd.MachineID);
                                sb.AppendLine(string.Format(" and t1.BU_Code='{0}'", Mtd.BU_Code));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.AppendFormat("delete t_MFG_WorkOrder where MachineID={0}", Mtd.MachineID);
                                sb.AppendLine(string.Format(" and BU_Code='{0}'", Mtd.BU_Code));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                sb.AppendFormat("delete [PMS].[dbo].[t_SYS_ZAlarmLog] where MachineID={0}", Mtd.MachineID);
                                sb.AppendLine(string.Format(" and Corp='{0}'", Mtd.BU_Code));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                // Only the working data collection table is existence-checked in
                                // this branch. The packing list delete that follows is queued
                                // without a check.
                                if (Int32.Parse(_db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_MFG_WorkingDataCollection]')").ToString()) > 0)
                                {
                                    sb.AppendFormat("delete t_MFG_WorkingDataCollection where MachineID={0}", Mtd.MachineID);
                                    sb.AppendLine(string.Format(" and Corp='{0}'", Mtd.BU_Code));
                                    transactionSql.Add(sb.ToString());
                                    sb.Clear();
                                }
                                sb.AppendFormat("delete PMS.dbo.t_MFG_WorkOrderPackingList where MachineID={0}", Mtd.MachineID);
                                sb.AppendLine(string.Format(" and Corp='{0}'", Mtd.BU_Code));
                                transactionSql.Add(sb.ToString());
                                sb.Clear();
                                if (Int32.Parse(_db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_ProcErrorLog]')").ToString()) > 0)
                                {
                                    sb.Append("truncate table t_SYS_ProcErrorLog");
                                    transactionSql.Add(sb.ToString());
                                    sb.Clear();
                                }
                                if (Int32.Parse(_db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_UploadTasks]')").ToString()) > 0)
                                {
                                    sb.Append("truncate table t_SYS_UploadTasks");
                                    transactionSql.Add(sb.ToString());
                                    sb.Clear();
                                }
                                if (Int32.Parse(_db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_BAS_Groups]')").ToString()) > 0)
                                {
                                    xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\Groups.xml");
                                    // In integrated mode the save template includes Corp and
                                    // MachineID, so the stamped values from UptMachineID reach the
                                    // table; the non-integrated template lists only GroupNo.
                                    _dm.SaveDataTableToDB("t_BAS_Groups", UptMachineID(aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]), @"select Corp,MachineID,[GroupNo] from t_BAS_Groups where 1=0", false);
                                }
                                if (Int32.Parse(_db.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_BAS_Shifts]')").ToString()) > 0)
                                {
                                    // Shift entries and entry history are removed at once, not
                                    // queued, for every shift owned by this machine or lacking a
                                    // Corp or MachineID. This follows the same AND/OR precedence
                                    // as the formula group delete.
                                    sb.Clear();
                                    sb.AppendLine(" delete from t_BAS_ShiftsEntry");
                                    sb.AppendLine(" where ShiftGuid in ");
                                    sb.AppendLine(string.Format(" (select [Guid] from t_BAS_Shifts where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null))", Mtd.BU_Code, Mtd.MachineID));
                                    _db.ExecuteNonQuery(sb.ToString());
                                    sb.Clear();
                                    sb.AppendLine(" delete from t_BAS_ShiftsEntryHistory");
                                    sb.AppendLine(" where ShiftGuid in ");
                                    sb.AppendLine(string.Format(" (select [Guid] from t_BAS_ShiftsHistory where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null))", Mtd.BU_Code, Mtd.MachineID));
                                    _db.ExecuteNonQuery(sb.ToString());

                                    xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\ShiftsEntry.xml");
                                    DataTable dt = UptMachineID(aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]);
                                    // Every entry row is given the same ShiftGuid, built from the
                                    // machine number and the first seed row's guid. For example,
                                    // MachineID 5 and a first ShiftGuid of "abc" give "5abc" on
                                    // all rows. A seed file with no rows fails at Rows[0].
                                    string ShiftGuid = Mtd.MachineID.ToString() + dt.Rows[0]["ShiftGuid"].ToString();
                                    foreach (DataRow row in dt.Rows)
                                    {
                                        row["ShiftGuid"] = ShiftGuid;
                                    }
                                    // The new entries are saved through _db with a select
                                    // template, and then copied row for row into the history table
                                    // by matching the generated ShiftGuid.
                                    _db.SaveDataTableToDB(@"select [ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo] from t_BAS_ShiftsEntry where 1=0", dt);
                                    sb.Clear();
                                    sb.AppendLine(" insert t_BAS_ShiftsEntryHistory ([ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo])");
                                    sb.AppendLine(" select [ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo]");
                                    sb.AppendLine(" from t_BAS_ShiftsEntry ");
                                    sb.AppendLine(string.Format(" where ShiftGuid='{0}'", ShiftGuid));
                                    _db.ExecuteNonQuery(sb.ToString());

                                    xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\Shifts.xml");
                                    DataTable dt1 = UptMachineID(aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0]);
                                    // Only the first shift row gets its Guid rewritten, with the
                                    // same machine prefix. The entries saved above point at this
                                    // shift only when ShiftsEntry.xml's first ShiftGuid equals
                                    // Shifts.xml's first Guid.
                                    ShiftGuid = Mtd.MachineID + dt1.Rows[0]["Guid"].ToString();
                                    dt1.Rows[0]["Guid"] = ShiftGuid;
                                    _dm.SaveDataTableToDB("t_BAS_Shifts", dt1, @"select Corp,MachineID,[Guid],ShiftNo,IsDefault,IsEffect from t_BAS_Shifts where 1=0", false);
                                    sb.Clear();
                                    sb.AppendLine(" insert t_BAS_ShiftsHistory (Corp,MachineID,[Guid],ShiftNo,IsDefault,IsEffect)");
                                    sb.AppendLine(" select Corp,MachineID,[Guid],ShiftNo,IsDefault,IsEffect");
                                    sb.AppendLine(" from t_BAS_Shifts ");
                                    sb.AppendLine(string.Format(" where [Guid]='{0}'", ShiftGuid));
                                    _db.ExecuteNonQuery(sb.ToString());
                                }
                                #endregion
                                break;
                        }
                    }
                }
                // The collected statements are handed to ExecuteSqlTran in a single call, and only
                // when at least one was queued. A list that held only seed-load groups therefore
                // issues no batch call.
                if (transactionSql.Count > 0)
                {
                    _db.ExecuteSqlTran(transactionSql);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Overwrites MachineID and Corp on every row with Mtd.MachineID and Mtd.BU_Code, but only
        /// where those columns exist. The table is changed in place and the same instance is
        /// returned, so a null table comes back as null.
        /// </summary>
        public DataTable UptMachineID(DataTable dt)
        {
            try
            {
                if (dt != null && dt.Columns.Contains("MachineID"))
                {
                    foreach (DataRow newr in dt.Rows)
                    {
                        newr["MachineID"] = Mtd.MachineID;
                    }
                }
                // The Corp column is stamped from Mtd.BU_Code, the same value that the
                // integrated-mode deletes filter on, so stamped seed rows fall within this
                // machine's scope when the tables are next cleared.
                if (dt != null && dt.Columns.Contains("Corp"))
                {
                    foreach (DataRow newr in dt.Rows)
                    {
                        newr["Corp"] = Mtd.BU_Code;
                    }
                }
                return dt;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 清空数据库,装秤机数据表
        /// </summary>
        public void ClearRemoteDatabase(List<string> ltTables)
        {
            // Unlike ClearDatabase, every statement here runs on its own as soon as it is reached,
            // so nothing is batched. A failure part-way leaves the earlier deletes in place.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                Common.Mtd aMtd = new Common.Mtd();
                foreach (string ss in ltTables)
                {
                    switch (ss)
                    {
                        case "MachineChannelsTemp":
                            #region t_BAS_MachineChannelsTemp
                            xmlDoc.Load(Mtd.AssemblyDirectory + "\\XML\\MachineChannelsTemp.xml");
                            _dm.SaveDataTableToDB("t_BAS_MachineChannelsTemp", aMtd.ConvertXMLToDataSet(xmlDoc.InnerXml).Tables[0], string.Empty, false);
                            #endregion
                            break;
                        case "Other":
                            #region Other
                            // Outside integrated mode, all rows are deleted locally and in three
                            // tables addressed with four-part names through the Tanks linked
                            // server's LineInventory database.
                            if (!Mtd.IntegratedDbMode)
                            {
                                _db.ExecuteNonQuery("delete from t_BAS_Buckets");
                                _db.ExecuteNonQuery("delete from t_BAS_MachineChannels");
                                _db.ExecuteNonQuery("delete from t_BAS_Parts");
                                _db.ExecuteNonQuery("delete from Tanks.LineInventory.dbo.t_BAS_BucketStock ");
                                _db.ExecuteNonQuery("delete from Tanks.LineInventory.dbo.t_BAS_BucketStockAdjustment ");
                                _db.ExecuteNonQuery("delete from Tanks.LineInventory.dbo.t_BAS_MaterialBarcode");
                            }
                            else
                            {
                                // In integrated mode the LineInventory database is addressed
                                // directly. Channels are removed for this machine or where Corp or
                                // MachineID is null, and the stock tables lose only rows with
                                // MachineID 0.
                                _db.ExecuteNonQuery("delete from [LineInventory].[dbo].t_BAS_Buckets");
                                _db.ExecuteNonQuery(string.Format(
                                    "delete from [LineInventory].[dbo].t_BAS_MachineChannels where Corp='{0}' and MachineID={1} or (Corp is null or MachineID is null)", Mtd.BU_Code, Mtd.MachineID));
                                _db.ExecuteNonQuery("delete from LineInventory.dbo.t_BAS_BucketStock where MachineID=0 ");
                                _db.ExecuteNonQuery("delete from LineInventory.dbo.t_BAS_BucketStockAdjustment where MachineID=0 ");
                            }
                            #endregion
                            break;
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取默认所有秤参数
        /// </summary>
        public DataTable GetDefaultParameter()
        {
            try
            {
                // In integrated mode only this machine's parameters are returned. Otherwise the
                // table is assumed to hold one machine's rows, and all of them are returned.
                if (!Mtd.IntegratedDbMode)
                {
                    return _db.ExecuteDataTable(@"select id,Corp,MachineID,ScaleNo,Speed2,Speed1,DropDiff,Tolerance,Inch from t_BAS_MachineParameter");
                }
                else
                {
                    return _db.ExecuteDataTable(string.Format(@"select id,Corp,MachineID,ScaleNo,Speed2,Speed1,DropDiff,Tolerance,Inch from t_BAS_MachineParameter where MachineID={0}", Mtd.MachineID));
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取和秤绑定的称重斗参数
        /// </summary>
        public DataTable GetBucketParameter()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Returns parameters only for scales bound to a bucket. The channel's ScaleNo is
                // built as ChannelType, a dash and ChannelNo, so type "A" with number 3 matches a
                // parameter row whose ScaleNo is "A-3".
                sb.AppendLine(@"select id,Corp,MachineID,p.ScaleNo,Speed2,Speed1,DropDiff,Tolerance,Inch from t_BAS_MachineParameter p  ");
                sb.AppendLine(@"inner join ");
                // Only channels of the current machine with BucketID above zero take part, so
                // unbound channels and channels of other machines produce no rows.
                sb.AppendFormat(@"(select concat(ChannelType, '-', ChannelNo) ScaleNo, BucketID from t_BAS_MachineChannels where MachineID='{0}' and BucketID > 0) c ", Mtd.MachineID);
                sb.AppendLine(@"on p.ScaleNo = c.ScaleNo ");
                return _db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存默认秤参数
        /// </summary>
        public void SaveDefaultParameter(DataTable dt, DataGridView dgv)
        {
            try
            {
                // The WHERE 1=0 template returns no rows, so it supplies only the column set that
                // SaveDgvChg writes back from the grid. Outside integrated mode, Corp and
                // MachineID are left out of that set.
                StringBuilder sb = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    sb.AppendLine(@"select id,ScaleNo,Speed2,Speed1,DropDiff,Tolerance,Inch from t_BAS_MachineParameter where 1=0");
                }
                else
                {
                    sb.AppendLine(@"select id,Corp,MachineID,ScaleNo,Speed2,Speed1,DropDiff,Tolerance,Inch from t_BAS_MachineParameter  where 1=0");
                }
                _db.SaveDgvChg(sb.ToString(), dt, dgv);
            }
            catch
            {
                throw;
            }

        }

        public void SaveDataTableToXml(DataTable dt, string xmlFilePath)
        {
            try
            {
                // Returns without touching the disk when the table is null or empty, or when the
                // path is blank. Any existing file at the path is removed before the new one is
                // written.
                if (dt == null || dt.Rows.Count < 1 || string.IsNullOrWhiteSpace(xmlFilePath)) return;
                string pFilePath = xmlFilePath;
                if (File.Exists(pFilePath))
                {
                    File.Delete(pFilePath);
                }
                string dirPath = Path.GetDirectoryName(pFilePath);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                if (Directory.Exists(dirPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlNode node = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                    xmlDoc.AppendChild(node);
                    // Writes a MachineParameter root with one row element per DataRow, and one
                    // child element per column named after it. Values are written with ToString,
                    // so DBNull cells become empty text.
                    XmlNode rootNode = xmlDoc.CreateElement("MachineParameter");
                    xmlDoc.AppendChild(rootNode);
                    foreach (DataRow row in dt.Rows)
                    {
                        XmlNode rowNode = xmlDoc.CreateNode(XmlNodeType.Element, "row", null);
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            XmlNode childNode = xmlDoc.CreateNode(XmlNodeType.Element, dt.Columns[i].ColumnName, null);
                            childNode.InnerText = row[i].ToString();
                            rowNode.AppendChild(childNode);
                        }
                        rootNode.AppendChild(rowNode);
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
        /// 获取日结报表的菜单
        /// </summary>
        public DataTable GetMenuLevels(bool IsAdvanced)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Without advanced mode, menu entries with LevelID 9 or above are hidden.
                if (IsAdvanced)
                {
                    sb.Append("select id,MenuName,MenuHeader,LevelID from t_SYS_MenuLevel");
                }
                else
                {
                    sb.Append("select id,MenuName,MenuHeader,LevelID from t_SYS_MenuLevel where LevelID<9");
                }
                return _db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存日结表菜单
        /// </summary>
        public void SaveMenuLevels(DataTable dt, DataGridView dgv)
        {
            try
            {
                // Uses the same empty-result template pattern as SaveDefaultParameter, so only the
                // four listed columns are saved from the grid.
                _db.SaveDgvChg("select id,MenuName,MenuHeader,LevelID from t_SYS_MenuLevel where 1=0", dt, dgv);
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// 数据库清理
        /// </summary>
        public void DataBaseClean(string sDtf, bool bM, bool bW, bool bF)
        {
            try
            {
                // sDtf is placed inside a quoted SQL literal and compared with the date columns,
                // so only rows strictly earlier than that cutoff are deleted. It must be a date
                // string the server can convert.
                StringBuilder sb = new StringBuilder();
                List<string> sqls = new List<string>();
                // Material cleanup removes invalid bucket stock (Validflag 0), bucket stock work
                // order links, and barcodes already used (BeUsed 1), all in the AWS_V5 database.
                if (bM)
                {
                    sb.AppendFormat(@"delete [AWS_V5].[dbo].[t_BAS_BucketStock] where [Validflag]=0 and [CreateTime]<'{0}'",
                        sDtf);
                    sqls.Add(sb.ToString());
                    sb.Clear();
                    sb.AppendFormat(@"delete [AWS_V5].[dbo].[t_BAS_BucketStockWorkOrder] where [CreateTime]<'{0}'",
                        sDtf);
                    sqls.Add(sb.ToString());
                    sb.Clear();
                    sb.AppendFormat(@"delete [AWS_V5].[dbo].[t_BAS_MaterialBarcode] where [BeUsed]=1 and [CreateTime]<'{0}'",
                        sDtf);
                    sqls.Add(sb.ToString());
                    sb.Clear();
                }
                if (bW)
                {
                    sb.AppendFormat(@"delete [AWS_V5].[dbo].[t_MFG_WeighingRecord] where [WeighTime]<'{0}'",
                        sDtf);
                    sqls.Add(sb.ToString());
                    sb.Clear();
                    sb.AppendFormat(@"delete [AWS_V5].[dbo].[t_MFG_WeighingRecordBarcode] where [CreateTime]<'{0}'",
                        sDtf);
                    sqls.Add(sb.ToString());
                    sb.Clear();
                }
                // The selected deletes are handed to ExecuteSqlTran together. The list is passed
                // even when neither flag is set.
                _db.ExecuteSqlTran(sqls);
                // DBCC SHRINKDATABASE cannot run inside a user transaction, so it follows the
                // committed deletes on its own.
                if (bF)
                {
                    sb.AppendFormat(@"DBCC SHRINKDATABASE({0})",
                        "AWS_V5");
                    _db.ExecuteNonQuery(sb.ToString());
                    sb.Clear();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Performs the same two weighing deletes as the bW part of DataBaseClean, but as two
        /// separate calls rather than one batch.
        /// </summary>
        public void CleanWeighingRecord(string sDtf)
        {
            try
            {
                _db.ExecuteNonQuery(string.Format(@"delete [AWS_V5].[dbo].[t_MFG_WeighingRecord] where [WeighTime]<'{0}'",
                        sDtf));
                _db.ExecuteNonQuery(string.Format(@"delete [AWS_V5].[dbo].[t_MFG_WeighingRecordBarcode] where [CreateTime]<'{0}'",
                        sDtf));
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Removes work order completion barcodes in AWS_V5 created before the cutoff string.
        /// </summary>
        public void CleanFinishWorkorderRecord(string sDtf)
        {
            try
            {
                _db.ExecuteNonQuery(string.Format(@"delete [AWS_V5].[dbo].[t_MFG_WorkOrderCompletionBarcode] where [CreateTime]<'{0}'",
                        sDtf)); 
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// The name is placed unquoted inside DBCC SHRINKDATABASE, so it must be a plain database
        /// name that the command accepts.
        /// </summary>
        public void ShrinkDataBase(string sDataBaseNam)
        {
            try
            {
                _db.ExecuteNonQuery(string.Format(@"DBCC SHRINKDATABASE({0})",
                        sDataBaseNam)); 
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// DataTable to XML
        /// </summary>
        public void WriteDtToXml(string IOGroup, string pFilePath, DataTable pDt, string Description)
        {
            // Picks one of three paths. If the file is missing, CreateFileAndRoot builds it. If
            // the file lacks the named IOGroup, WriteDtToXml2 appends a new group. If the group
            // exists, only rows whose address is not yet in the file are added, each through
            // CreateAddressNode.
            try
            {
                if (File.Exists(pFilePath))
                {
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.Load(pFilePath);
                    List<string> list = new List<string>();
                    foreach (XmlNode xn in xDoc.GetElementsByTagName("IOGroup"))
                    {
                        list.Add(xn.Attributes["Name"].Value);
                    }
                    //文件内存在该组名列表，如配方、出错信息等。
                    if (list.Contains(IOGroup))
                    {
                        //判断地址是否存在，存在则跳过写入
                        List<string> listAddress = new List<string>();
                        // Addresses are gathered from every Address element in the document, not
                        // only the named group. A row whose address already appears under another
                        // group is therefore skipped as well.
                        foreach (XmlNode xnn in xDoc.GetElementsByTagName("Address"))
                        {
                            if (Mtd.CommType == "0")
                            {
                                listAddress.Add(xnn.Attributes["IOAddress"].Value);
                            }
                            else
                            {
                                listAddress.Add(xnn.Attributes["ClientHandle"].Value);
                            }
                        }

                        for (int i = 0; i < pDt.Rows.Count; i++)
                        {
                            string str = string.Empty;
                            // The row key depends on the communication type. In mode "0" it is
                            // column 3, compared with IOAddress; otherwise it is column 2,
                            // compared with ClientHandle. The same pairing is used in
                            // CreateAddressNode.
                            if (Mtd.CommType == "0")
                            {
                                str = pDt.Rows[i][3].ToString();
                            }
                            else
                            {
                                str = pDt.Rows[i][2].ToString();
                            }
                            if (!listAddress.Contains(str))//地址不存在，可以插入进去。
                            {
                                // Each missing address reloads and resaves the file once. The
                                // address list is not refreshed afterwards, so a later row with
                                // the same new address is appended again.
                                CreateAddressNode(IOGroup, pFilePath, pDt, str);
                            }

                        }
                    }
                    else//如果组列表内不存在IOgroup
                    {
                        WriteDtToXml2(IOGroup, pFilePath, pDt, Description);

                    }
                }
                else//文件不存在则创建文件
                {
                    CreateFileAndRoot(IOGroup, pFilePath, pDt, Description);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 不存在文件和根节点，创建根节点
        /// </summary>
        public void CreateFileAndRoot(string IOGroup, string pFilePath, DataTable pDt, string Description)
        {
            try
            {
                // Does nothing for a null or empty table, so no file is created. The directory is
                // created when missing before the document is built.
                if (pDt == null || pDt.Rows.Count < 1) return;
                string dirPath = Path.GetDirectoryName(pFilePath);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                if (Directory.Exists(dirPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlNode node = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                    xmlDoc.AppendChild(node);
                    XmlNode RootNode = xmlDoc.CreateElement("Root");
                    xmlDoc.AppendChild(RootNode);
                    if (Mtd.CommType == "0")
                    {
                        // Field<string> requires IOValue, IOName and IOAddress to be string
                        // columns. The sort runs before grouping and grouping keeps that order, so
                        // among rows sharing an IOName the first is the one whose IOValue sorts
                        // first as text. For example, "10" comes before "9".
                        var query = from w in pDt.AsEnumerable()
                                    orderby w.Field<string>("IOValue")
                                    group w by w.Field<string>("IOName") into g
                                    select g;

                        XmlNode FormNode = xmlDoc.CreateNode(XmlNodeType.Element, "IOGroup", null);
                        ((XmlElement)FormNode).SetAttribute("Name", IOGroup);
                        ((XmlElement)FormNode).SetAttribute("Description", Description);
                        var result = query.ToList();
                        result.ForEach(q =>
                        {
                            XmlNode IOAddressNode = xmlDoc.CreateNode(XmlNodeType.Element, "Address", null);
                            ((XmlElement)IOAddressNode).SetAttribute("IOName", q.First().Field<string>("IOName"));
                            ((XmlElement)IOAddressNode).SetAttribute("IOAddress", q.First().Field<string>("IOAddress"));
                            // A null IOValue is written as 0. Other values go through decimal and
                            // the "0.###" format, so "12.50" becomes "12.5" and "3.14159" becomes
                            // "3.142".
                            decimal dIOValue = 0;
                            if (q.First().Field<string>("IOValue") != null)
                            {
                                dIOValue = Convert.ToDecimal(q.First().Field<string>("IOValue"));
                            }
                            ((XmlElement)IOAddressNode).SetAttribute("IOValue", dIOValue.ToString("0.###"));
                            FormNode.AppendChild(IOAddressNode);
                        });
                        RootNode.AppendChild(FormNode);
                    }
                    else
                    {
                        // In the other mode, rows are grouped by ShowMassage without sorting, so
                        // the first row in table order supplies the ClientHandle and Value.
                        // ShowMassage is written into the IOName attribute.
                        var query2 = from w in pDt.AsEnumerable()
                                     group w by w.Field<string>("ShowMassage") into g
                                     select g;

                        XmlNode FormNode = xmlDoc.CreateNode(XmlNodeType.Element, "IOGroup", null);
                        ((XmlElement)FormNode).SetAttribute("Name", IOGroup);
                        ((XmlElement)FormNode).SetAttribute("Description", Description);
                        var result2 = query2.ToList();
                        result2.ForEach(q =>
                        {
                            XmlNode IOAddressNode2 = xmlDoc.CreateNode(XmlNodeType.Element, "Address", null);
                            ((XmlElement)IOAddressNode2).SetAttribute("IOName", q.First().Field<string>("ShowMassage"));
                            ((XmlElement)IOAddressNode2).SetAttribute("ClientHandle", q.First().Field<string>("ClientHandle"));
                            decimal dIOValue = 0;
                            if (q.First().Field<string>("Value") != null)
                            {
                                dIOValue = Convert.ToDecimal(q.First().Field<string>("Value"));
                            }
                            ((XmlElement)IOAddressNode2).SetAttribute("IOValue", dIOValue.ToString("0.###"));
                            FormNode.AppendChild(IOAddressNode2);

                        });
                        RootNode.AppendChild(FormNode);
                    }
                    // The file is written only from the document built here. Any existing file at
                    // the path is replaced by this single-group document.
                    xmlDoc.Save(pFilePath);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// XML 文件存在问题（有1个或多个的IOGroup节点）
        /// </summary>
        public void WriteDtToXml2(string IOGroup, string pFilePath, DataTable pDt, string Description)
        {
            try
            {
                // Expects the file to exist and have a root element. The new IOGroup is appended
                // after any existing groups, and no check is made that the name is new, since
                // WriteDtToXml has already done that.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(pFilePath);
                XmlElement root = xmlDoc.DocumentElement;//根节点
                XmlNode FormNode = xmlDoc.CreateNode(XmlNodeType.Element, "IOGroup", null);
                ((XmlElement)FormNode).SetAttribute("Name", IOGroup);
                ((XmlElement)FormNode).SetAttribute("Description", Description);

                if (Mtd.CommType == "0")
                {
                    // Builds mode "0" addresses the same way as CreateFileAndRoot: sorted by
                    // IOValue as text, grouped by IOName, first row of each group used. A null
                    // IOValue converts to 0.
                    var query = from w in pDt.AsEnumerable()
                                orderby w.Field<string>("IOValue")
                                group w by w.Field<string>("IOName") into g
                                select g;
                    var result = query.ToList();
                    result.ForEach(q =>
                    {
                        XmlNode IOAddressNode = xmlDoc.CreateNode(XmlNodeType.Element, "Address", null);
                        ((XmlElement)IOAddressNode).SetAttribute("IOName", q.First().Field<string>("IOName"));
                        ((XmlElement)IOAddressNode).SetAttribute("IOAddress", q.First().Field<string>("IOAddress"));
                        ((XmlElement)IOAddressNode).SetAttribute("IOValue", Convert.ToDecimal(q.First().Field<string>("IOValue")).ToString("0.###"));

                        //FormNode 添加地址节点：
                        FormNode.AppendChild(IOAddressNode);
                    });
                }
                else
                {
                    // Unlike CreateFileAndRoot, this mode groups by ClientHandle rather than
                    // ShowMassage. Rows that share a message but have different handles each get
                    // their own Address here.
                    var query = from w in pDt.AsEnumerable()
                                group w by w.Field<string>("ClientHandle") into g
                                select g;
                    var result = query.ToList();
                    result.ForEach(q =>
                    {
                        XmlNode IOAddressNode = xmlDoc.CreateNode(XmlNodeType.Element, "Address", null);
                        ((XmlElement)IOAddressNode).SetAttribute("IOName", q.First().Field<string>("ShowMassage"));
                        ((XmlElement)IOAddressNode).SetAttribute("ClientHandle", q.First().Field<string>("ClientHandle"));
                        ((XmlElement)IOAddressNode).SetAttribute("IOValue", Convert.ToDecimal(q.First().Field<string>("Value")).ToString("0.###"));
                        FormNode.AppendChild(IOAddressNode);
                    });
                }
                // An empty table still appends an IOGroup element with no Address children, since
                // this method has no row-count guard.
                root.AppendChild(FormNode);
                //根节点添加组节点
                xmlDoc.Save(pFilePath);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// xml CreateAddressNode
        /// </summary>
        public void CreateAddressNode(string IOGroup, string pFilePath, DataTable pDt, string address)
        {
            try
            {
                // The group is found with an XPath on its Name attribute, and a single Address
                // element is filled from the table rows whose key column equals the given address.
                XmlDocument doc = new XmlDocument();
                doc.Load(pFilePath);
                XmlElement root = doc.DocumentElement;
                XmlNode nodeGroup = doc.SelectSingleNode("//IOGroup[@Name = '" + IOGroup + "']");
                //新建一个节点
                XmlNode nodeAddress = doc.CreateNode(XmlNodeType.Element, "Address", null);
                // The same element is appended for every matching row. Appending a node that is
                // already in the tree moves it, so one Address at most is added, carrying the last
                // matching row's values. When no row matches, nothing is added, but the file is
                // still saved.
                for (int i = 0; i < pDt.Rows.Count; i++)
                {
                    // The key is the column WriteDtToXml looked the address up by: IOAddress
                    // (column 3) in comm mode 0, else ClientHandle (column 2).
                    if (Mtd.CommType == "0" && pDt.Rows[i][3].ToString() == address)
                    {
                        ((XmlElement)nodeAddress).SetAttribute("IOName", pDt.Rows[i]["IOName"].ToString());
                        ((XmlElement)nodeAddress).SetAttribute("IOAddress", pDt.Rows[i][3].ToString());
                        ((XmlElement)nodeAddress).SetAttribute("IOValue", pDt.Rows[i][2].ToString());
                        // In mode "0", IOValue is copied from column 2 as raw text, without the
                        // "0.###" formatting used when a whole group is written.
                        nodeGroup.AppendChild(nodeAddress);
                    }
                    else if (Mtd.CommType != "0" && pDt.Rows[i][2].ToString() == address)
                    {
                        ((XmlElement)nodeAddress).SetAttribute("IOName", pDt.Rows[i]["ShowMassage"].ToString());
                        ((XmlElement)nodeAddress).SetAttribute("ClientHandle", pDt.Rows[i][2].ToString());
                        ((XmlElement)nodeAddress).SetAttribute("IOValue", pDt.Rows[i]["Value"].ToString());
                        // In the other mode, IOName comes from ShowMassage and IOValue from the
                        // Value column, both copied as text.
                        nodeGroup.AppendChild(nodeAddress);
                    }
                }
                //保存文件
                doc.Save(pFilePath);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Update Xml via datagridview
        /// </summary>
        public void UpdateXml(string IOGroup, string pFilePath, DataGridView dgv)
        {
            try
            {
                // Copies grid values into the IOValue attribute of each Address under the named
                // group. Each node takes the first grid row with the same key, and the file is
                // saved after every change. Nodes with no matching row keep their old value.
                XmlDocument doc = new XmlDocument();
                doc.Load(pFilePath);

                //依次选择 
                foreach (XmlNode xn in doc.SelectNodes("//IOGroup[@Name = '" + IOGroup + "']/*"))
                {
                    for (int i = 0; i < dgv.Rows.Count; i++)
                    {
                        // Mode "0" matches IOAddress with grid cell 3 and takes the value from
                        // cell 2. The other mode matches ClientHandle with cell 1 and takes the
                        // value from cell 4, so the grid layouts must follow these positions.
                        if (Mtd.CommType == "0")
                        {
                            // object.Equals on two strings compares their text, so the match is
                            // exact and case-sensitive.
                            if (!object.Equals(xn.Attributes["IOAddress"].Value, dgv.Rows[i].Cells[3].Value.ToString()))
                            {
                                continue;
                            }
                            xn.Attributes["IOValue"].Value = dgv.Rows[i].Cells[2].Value.ToString();
                            doc.Save(pFilePath);
                            break;
                        }
                        else
                        {
                            if (!object.Equals(xn.Attributes["ClientHandle"].Value, dgv.Rows[i].Cells[1].Value.ToString()))
                            {
                                continue;
                            }
                            xn.Attributes["IOValue"].Value = dgv.Rows[i].Cells[4].Value.ToString();
                            doc.Save(pFilePath);
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// read address automatically
        /// </summary>
        public void ReadXmlTodgv(string IOGroup, string pFilePath, DataGridView dgv)
        {
            try
            {
                // Works in the opposite direction to UpdateXml, copying each Address's IOValue
                // into the matching grid row with the same cell positions. If the file is missing,
                // the grid is left untouched.
                if (File.Exists(pFilePath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(pFilePath);
                    //依次选择 
                    foreach (XmlNode xn in doc.SelectNodes("//IOGroup[@Name = '" + IOGroup + "']/*"))
                    {
                        // Each XML node updates only the first grid row with its key. When two
                        // nodes in the group share a key, the later one in document order leaves
                        // its value in the grid.
                        for (int i = 0; i < dgv.Rows.Count; i++)
                        {
                            if (Mtd.CommType == "0")
                            {
                                if (!object.Equals(xn.Attributes["IOAddress"].Value, dgv.Rows[i].Cells[3].Value.ToString()))
                                {
                                    continue;
                                }
                                // In mode "0" the XML value goes to cell 2 of the row whose cell 3
                                // holds the same IOAddress.
                                dgv.Rows[i].Cells[2].Value = xn.Attributes["IOValue"].Value;
                                doc.Save(pFilePath);
                                break;
                            }
                            else
                            {
                                if (!object.Equals(xn.Attributes["ClientHandle"].Value, dgv.Rows[i].Cells[1].Value.ToString()))
                                {
                                    continue;
                                }
                                // In the other mode the value goes to cell 4 of the row whose cell
                                // 1 holds the same ClientHandle.
                                dgv.Rows[i].Cells[4].Value = xn.Attributes["IOValue"].Value;
                                doc.Save(pFilePath);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
