/*
 * Reads and edits mixing-process master rows and their step entries, reads the process lines of
 * work orders joined with configuration and formula data, and writes run-time quality and TRS
 * records. Each method builds its SQL as text and creates a new helper (DB, DBLocal or
 * MysqlHelper) for that one call, so the class keeps no state between calls. Text values embedded
 * in SQL Server statements go through SqlText. On the MySQL path, MysqlCommand turns each row's
 * text values into command parameters. Writes of several statements are collected in a list and
 * handed to a transaction method of the helper. For the quality-record writes, the target database
 * and table are chosen at call time from Common.Mtd.IntegratedDbMode and Common.Mtd.MESExist.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using AutoScale.Model;
using AutoScale.Model.AWS;
using dbHelper;
using MySqlConnector;

namespace AutoScale.DAL.AWS{
    /// <summary>
    /// The class has no fields. Callers can create an instance per use or share one, because every
    /// method works only from its arguments and the static Common.Mtd settings.
    /// </summary>
    public class D_Process{
        /// <summary>
        /// 查询工艺数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetProcess(){
            try{
                // Every process is returned, sorted by code. ProcNum is the step count that
                // AddProcessEntryNo keeps in line with the number of t_MFG_ProcessEntry rows.
                return new DB().ExecuteDataTable("select id,ProcCode,ProcNum,IsValid,EditTime from t_MFG_Process order by ProcCode");
            }
            catch { throw; }
        }

        /// <summary>
        /// 校验工艺编号是否已经存在
        /// </summary>
        /// <param name="pm"></param>
        /// <returns></returns>
        public bool IsProcessCodeExisting(ProcessModel pm){
            try{
                // The code is compared as a quoted literal after its quotes are doubled. A null
                // ProcCode becomes '' and so tests for an empty code. Any count above zero,
                // including duplicates already stored, gives true.
                return Int32.Parse(new DB().ExecuteScalar("select COUNT(id) from t_MFG_Process where ProcCode='" + SqlText(pm.ProcCode) + "'").ToString()) > 0;
            }
            catch { throw; }
        }

        /// <summary>
        /// 增加工艺数据
        /// </summary>
        /// <param name="pm"></param>
        public void AddProcess(ProcessModel pm){
            try{
                // Only ProcCode is written, so id, ProcNum, IsValid and EditTime come from the
                // table's defaults. No duplicate check happens here; IsProcessCodeExisting is the
                // separate query for that.
                new DB().ExecuteNonQuery("insert into t_MFG_Process(ProcCode) values('" + SqlText(pm.ProcCode) + "')");
            }
            catch { throw; }
        }

        /// <summary>
        /// 校验工艺编号是否可删除
        /// </summary>
        /// <param name="pm"></param>
        /// <returns></returns>
        public bool CanDeleteProcess(ProcessModel pm){
            try{
                // The result is true only when no t_MFG_Formula row carries this code. A process
                // that one or more formulas reference gives false. Entries in t_MFG_ProcessEntry
                // are not counted here.
                return Int32.Parse(new DB().ExecuteScalar("select COUNT(id) from t_MFG_Formula where ProcCode='" + SqlText(pm.ProcCode) + "'").ToString()) <= 0;
            }
            catch { throw; }
        }

        /// <summary>
        /// 删除工艺数据
        /// </summary>
        /// <param name="pm"></param>
        public void DeleteProcess(ProcessModel pm){
            try{
                // The two deletes are keyed by pm.id, not by ProcCode. The model passed in must
                // therefore hold the row id, even though CanDeleteProcess checks by code.
                StringBuilder sb = new StringBuilder();
                System.Collections.Generic.List<string> li = new System.Collections.Generic.List<string>();

                // Both deletes run in one transaction, so the process row is never removed while
                // the delete of its step rows in t_MFG_ProcessEntry fails, or the other way round.
                sb.AppendFormat("delete from t_MFG_Process where id={0}", pm.id);
                li.Add(sb.ToString());
                sb.Clear();

                sb.AppendFormat("delete from t_MFG_ProcessEntry where ProcID={0}", pm.id);
                li.Add(sb.ToString());
                sb.Clear();

                // The list order is the execution order: the process row first, then its entries.
                new DB().ExecuteSqlTran(li);
            }
            catch { throw; }
        }

        /// <summary>
        /// 查询工艺参数设置数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetProcessConfig(){
            try{
                StringBuilder sb = new StringBuilder();

                // The first select adds a fixed row (id 0, group 'C', name '-', SN 0) ahead of the
                // real configuration rows. This gives lists bound to the result an empty choice.
                // The name column is picked by Common.Mtd.Language. With Language "zh-CN", for
                // example, the text becomes [zh-CN] ConfigName. The sort is on ConfigSN, so the
                // added row comes first only when every real ConfigSN is above 0.
                sb.AppendFormat("select 0 id,'C' ConfigGroup,'-' ConfigName,0 ConfigSN " +
                                "union all " +
                                "select id,ConfigGroup,[{0}] ConfigName,ConfigSN from t_MFG_ProcessConfig " +
                                "order by ConfigSN", Common.Mtd.Language);

                return new DB().ExecuteDataTable(sb.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 查询工艺线明细数据
        /// </summary>
        /// <param name="pem"></param>
        /// <returns></returns>
        public DataTable GetProcessEntry(ProcessEntryModel pem){
            try{
                // Only the entries of one process are returned, and ProcID is placed in the SQL as
                // a bare number. The query has no order by, so row order is whatever the database
                // returns, not ProcNo order.
                return new DB().ExecuteDataTable("select id,ProcID,ProcNo,ActionID,MixingTime,MixingTemp,RotateSpeed,Pressure,PlatformID,ClosingConditionID,TurningTimes,RisingTime,FallingTime " +
                                                 "from t_MFG_ProcessEntry where ProcID=" + pem.ProcID);
            }
            catch { throw; }
        }

        /// <summary>
        /// 增加工艺线明细条目
        /// </summary>
        /// <param name="pem"></param>
        public void AddProcessEntryNo(ProcessEntryModel pem){
            try{
                DB db = new DB();
                // The process's current step count is read, with a NULL ProcNum treated as 0. This
                // read is a separate statement and runs before the transaction below.
                Int32 iNo = Int32.Parse(db.ExecuteScalar("select isnull(ProcNum,0) from t_MFG_Process where id=" + pem.ProcID).ToString());
                StringBuilder sb = new StringBuilder();
                System.Collections.Generic.List<string> li = new System.Collections.Generic.List<string>();

                // The new entry gets only its process id and the next step number. Example:
                // ProcNum 3 gives ProcNo 4. Every other column stays empty until the grid is saved
                // through SaveProcessEntry.
                sb.AppendFormat("insert into t_MFG_ProcessEntry(ProcID,ProcNo) values({0},{1})", pem.ProcID, iNo + 1);
                li.Add(sb.ToString());
                sb.Clear();
                // ProcNum is recounted from the entry rows rather than incremented. It therefore
                // equals the real row count after the insert. Example: 3 existing rows plus the
                // new one set ProcNum to 4.
                sb.AppendFormat("update t_MFG_Process set ProcNum=qty from (select count(id) qty from t_MFG_ProcessEntry where ProcID={0}) t where id={1}", pem.ProcID, pem.ProcID);
                li.Add(sb.ToString());
                sb.Clear();
                // The insert and the recount are sent together in one transaction, in that order,
                // so the recount sees the new row.
                db.ExecuteSqlTran(li);
            }
            catch { throw; }
        }

        /// <summary>
        /// 保存工艺线明细数据
        /// </summary>
        /// <param name="dt"></param>
        public void SaveProcessEntry(DataTable dt, DataGridView dgv){
            try{
                // The where 1=0 select returns no rows. It gives SaveDgvChg only the table name
                // and column layout, which should match the columns of dt.
                new DB().SaveDgvChg("select id,ProcID,ProcNo,ActionID,MixingTime,MixingTemp,RotateSpeed,Pressure,PlatformID,ClosingConditionID,TurningTimes,RisingTime,FallingTime " +
                                    "from t_MFG_ProcessEntry where 1=0", dt, dgv);
            }
            catch { throw; }
        }

        /// <summary>
        /// 获取当前工艺线
        /// </summary>
        /// <param name="strWOrkOrderNo">当前工单编号（可以多个）</param>
        /// <returns></returns>

        public DataSet GetWorkOrderMixerProcess(string[] strWOrkOrderNo){
            try{
                StringBuilder sb = new StringBuilder();
                
                // This overload takes only the array. A call with one argument binds here rather
                // than to the overload with LanguageCode, because C# prefers a candidate that
                // fills in no default value. That overload is reached only when a language code is
                // passed.
                sb.AppendLine(" SELECT l.[WorkOrderNo]  ");
                sb.AppendLine(" ,cast(l.[SN] as int) as [SN]      ");
                sb.AppendLine(" ,cast(ISNULL(l.[StepNo],0) as int) as [StepNo]   ");
                sb.AppendLine(" ,l.[ConfigCode]   ");
                // Type is the ConfigSN of the step's action in t_MFG_ProcessConfig. It becomes 0
                // when the step has no action or the id matches no configuration row.
                sb.AppendLine(" ,cast(ISNULL(r.ConfigSN,0) as int) as [Type]   ");              
                sb.AppendLine(" ,cast(ISNULL(l.[MixingTime],0) as decimal) as [MixingTime]   ");
                sb.AppendLine(" ,cast(ISNULL(l.MixingTemp,0) as decimal) as Temperature   ");
                sb.AppendLine(" ,cast(ISNULL(l.RotateSpeed,0) as decimal) as Speed   ");
                sb.AppendLine(" ,cast(ISNULL(l.Pressure,0) as decimal)as Pressure   ");
                // Condition is the ConfigSN of the closing-condition configuration row. As with
                // Type, a missing match gives 0.
                sb.AppendLine(" ,cast(ISNULL(r1.ConfigSN,0) as int) as Condition   ");
                sb.AppendLine(" ,cast(ISNULL(l.[TurningTimes],0) as int) as TippingBucketTime   ");
                sb.AppendLine(" ,cast(ISNULL(l.[FallingTime],0) as decimal) as DownTime   ");
                sb.AppendLine(" ,cast(ISNULL(l.[RisingTime],0) as decimal) as UpTime   ");
                // In this overload ProcessMassage is always empty. The LanguageCode overload fills
                // it with translated text instead.
                sb.AppendLine(" ,'' as ProcessMassage ");
                // The action's word code, joined by a comma to the platform's word code when there
                // is one. Example: action "A" and platform "B" give "A,B"; no platform gives "A".
                // If the action has no word code, SQL Server's + gives NULL for the whole value.
                sb.AppendLine(" ,r.LanguageWordCode+(case when r2.LanguageWordCode is null then '' else ','+r2.LanguageWordCode end ) as WordCode ");
                // DischargeScale is the platform configuration's ConfigCode, or the string '0'
                // when the step has no matching platform.
                sb.AppendLine(" ,ISNULL(r2.ConfigCode,'0') as  DischargeScale  ");
                // P, I, D and the rotating-speed limits come from the formula of the step's work
                // order. They are reached through t_MFG_WorkOrder.FormulaGUID and fall back to 0
                // when either join finds nothing.
                sb.AppendLine(" ,ISNULL(r4.[P],0) as P ");
                sb.AppendLine(" ,ISNULL(r4.[I],0) as I ");
                sb.AppendLine(" ,ISNULL(r4.[D],0) as D ");
                sb.AppendLine(" ,ISNULL(r4.[MinRotatingSpeed],0) as MinRotatingSpeed ");
                sb.AppendLine(" ,ISNULL(r4.[MaxRotatingSpeed],0) as MaxRotatingSpeed ");
                sb.AppendLine(" ,l.IsLowMixer");
                // HighLowSpeed is the ConfigSN of the configuration row named by HighLowSpeedID,
                // with 0 when there is none.
                sb.AppendLine(" ,isnull(r5.ConfigSN,0) HighLowSpeed");
                sb.AppendLine(" FROM [dbo].[t_MFG_WorkOrderProcess] l    ");
                // t_MFG_ProcessConfig is joined under four aliases: r for the action, r1 for the
                // closing condition, r2 for the platform and r5 for high/low speed. Each lookup is
                // therefore independent, and a left join keeps the step when any of them is
                // missing.
                sb.AppendLine(" left join [dbo].[t_MFG_ProcessConfig] r   ");
                sb.AppendLine(" on l.ActionID=r.id    ");
                sb.AppendLine(" left join [dbo].[t_MFG_ProcessConfig] r1    ");
                sb.AppendLine(" on l.ClosingConditionID=r1.id   ");
                sb.AppendLine(" left join [dbo].[t_MFG_ProcessConfig] r2    ");
                sb.AppendLine(" on l.PlatformID=r2.id    ");
                sb.AppendLine(" left join [dbo].[t_MFG_WorkOrder] r3 ");
                sb.AppendLine(" on l.WorkOrderNo=r3.WorkOrderNo ");
                sb.AppendLine(" left join [dbo].[t_MFG_Formula] r4 ");
                sb.AppendLine(" on r3.FormulaGUID=r4.[GUID] ");
                sb.AppendLine(" left join [dbo].[t_MFG_ProcessConfig] r5 ");
                sb.AppendLine(" on l.HighLowSpeedID=r5.id");
                // Each number has its quotes doubled and is joined with ',' inside one pair of
                // quotes. For example, {"W1","W2"} becomes in ('W1','W2'). An empty array gives in
                // (''), which matches only an empty work order number. A null array makes
                // Array.ConvertAll throw ArgumentNullException.
                sb.AppendLine(string.Format("   where l.WorkOrderNo in ('{0}') ", string.Join("','", Array.ConvertAll(strWOrkOrderNo, no => SqlText(no)))));
                // Rows are sorted by SN alone. When several work orders are passed, their steps
                // are interleaved by SN rather than grouped by order.
                sb.AppendLine(" order by SN    ");

                return new DB().Query(sb.ToString());
            }
            catch (Exception ex){
                throw ex;
            }
        }

        /// <summary>
        /// 获取当前工艺线
        /// </summary>
        /// <param name="strWOrkOrderNo"></param>
        /// <returns></returns>
        public DataSet GetWorkOrderMixerProcess(string[] strWOrkOrderNo, string LanguageCode = "zh-CN"){
            try{
                StringBuilder sb = new StringBuilder();
                // The CTE pairs each configuration row with its text from t_SYS_MultiLanguageWords
                // in the AMMWS_Language database, so the main query can join on text in one
                // language.
                sb.AppendLine(" with ProcessConfig as   ");
                sb.AppendLine(" (SELECT l.[id]  ");
                sb.AppendLine(" ,l.[ConfigSN]  ");
                sb.AppendLine(" ,l.[ConfigGroup]  ");
                sb.AppendLine(" ,l.[ConfigCode]  ");
                sb.AppendLine(" ,r.LanguageText  ");
                sb.AppendLine(" FROM  [dbo].[t_MFG_ProcessConfig] l    ");
                sb.AppendLine(" left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] r  ");
                sb.AppendLine(" on l.LanguageWordCode=r.WordCode  ");
                // The language test is in the where clause, not the join. A configuration row with
                // no word in this language is therefore dropped from the CTE. Steps pointing to it
                // then get Type or Condition 0 and a NULL ProcessMassage part.
                sb.AppendLine(string.Format("   where r.LanguageCode='{0}') ", SqlText(LanguageCode)));

                sb.AppendLine(" SELECT l.[WorkOrderNo] ");
                sb.AppendLine(" ,cast(l.[SN] as int) as [SN]     ");
                sb.AppendLine(" ,cast(ISNULL(l.[StepNo],0) as int) as [StepNo]  ");
                sb.AppendLine(" ,l.[ConfigCode]  ");
                sb.AppendLine(" ,cast(ISNULL(r.ConfigSN,0) as int) as [Type]  ");
                sb.AppendLine(" ,cast(ISNULL(l.[MixingTime],0) as decimal) as [MixingTime]  ");
                sb.AppendLine(" ,cast(ISNULL(l.MixingTemp,0) as decimal) as Temperature  ");
                sb.AppendLine(" ,cast(ISNULL(l.RotateSpeed,0) as decimal) as Speed  ");
                sb.AppendLine(" ,cast(ISNULL(l.Pressure,0) as decimal)as Pressure  ");
                sb.AppendLine(" ,cast(ISNULL(r1.ConfigSN,0) as int) as Condition  ");
                sb.AppendLine(" ,cast(ISNULL(l.[TurningTimes],0) as int) as TippingBucketTime  ");
                sb.AppendLine(" ,cast(ISNULL(l.[FallingTime],0) as decimal) as DownTime  ");
                sb.AppendLine(" ,cast(ISNULL(l.[RisingTime],0) as decimal) as UpTime  ");
                // ProcessMassage is the action text, followed by an underscore and the platform
                // text when a platform matched. Example: "Mix" and "Tank1" give "Mix_Tank1".
                sb.AppendLine(" ,r.LanguageText+(case when r2.LanguageText is null then '' else '_'+r2.LanguageText end ) as ProcessMassage  ");               
                sb.AppendLine(" FROM [dbo].[t_MFG_WorkOrderProcess] l   ");
                sb.AppendLine(" left join ProcessConfig r  ");
                sb.AppendLine(" on l.ActionID=r.id   ");
                sb.AppendLine(" left join ProcessConfig r1   ");
                sb.AppendLine(" on l.ClosingConditionID=r1.id  ");
                sb.AppendLine(" left join ProcessConfig r2   ");
                sb.AppendLine(" on l.PlatformID=r2.id   ");
                // WorkOrderNo is left unqualified and resolves to l, since the CTE exposes no
                // column of that name. The list is built as in the other overload.
                sb.AppendLine(string.Format("   where WorkOrderNo in ('{0}') ", string.Join("','", Array.ConvertAll(strWOrkOrderNo, no => SqlText(no)))));
                sb.AppendLine(" order by SN    ");
                return new DB().Query(sb.ToString());
            }
            catch (Exception ex){
                throw ex;
            }
        }

        /// <summary>
        /// 保存数据到质量分析模块【t_MFG_ProcessDataCollection】
        /// </summary>
        /// <param name="ListprocessDataCollectionModels"></param>
        /// <param name="isuserMysql"></param>
        /// <returns></returns>
        public bool AddProcessDataCollection(System.Collections.Generic.List<ProcessDataCollectionModel> ListprocessDataCollectionModels, bool isuserMysql = false){
            try{
                // The list holds MySqlCommand objects on the MySQL path and SQL strings on the SQL
                // Server paths. Each path then hands it to the helper that expects that kind of
                // item.
                System.Collections.ArrayList hashList = new System.Collections.ArrayList();
                StringBuilder sb = new StringBuilder();
                // The isuserMysql argument alone picks MySQL. The IntegratedDbMode and MESExist
                // settings are read only when it is false.
                if (isuserMysql){
                    foreach (ProcessDataCollectionModel pdc in ListprocessDataCollectionModels){
                        sb = new StringBuilder();
                        sb.AppendLine(" INSERT INTO t_MFG_ProcessDataCollection ");
                        sb.AppendLine("            (WorkOrderNo ");
                        sb.AppendLine("            ,LineID ");
                        sb.AppendLine("            ,Batch ");
                        sb.AppendLine("            ,ProcessType ");
                        sb.AppendLine("            ,MachineType ");
                        sb.AppendLine("            ,AttributeID ");
                        sb.AppendLine("            ,AttributeName ");
                        sb.AppendLine("            ,AttributeValue ");
                        sb.AppendLine("            ,CreateTime) ");
                        sb.AppendLine("      VALUES ");
                        sb.AppendLine("            (@WorkOrderNo ");
                        // LineID is the configured machine id, the same for every row. Batch,
                        // ProcessType and MachineType are written as bare numbers, and only the
                        // four text fields become parameters.
                        sb.AppendLine(string.Format("            ,{0} ", Common.Mtd.MachineID));                       
                        sb.AppendLine(string.Format("            ,{0} ", pdc.Batch));
                        sb.AppendLine(string.Format("            ,{0} ", pdc.ProcessType));
                        sb.AppendLine(string.Format("            ,{0} ", pdc.MachineType));
                        sb.AppendLine("            ,@AttributeID ");
                        sb.AppendLine("            ,@AttributeName ");
                        sb.AppendLine("            ,@AttributeValue ");
                        sb.AppendLine("            ,now()) ");
                        // One command per model, created with its own parameter set. A list of n
                        // models gives n inserts in the transaction.
                        hashList.Add(MysqlCommand(sb, pdc.WorkOrderNo, pdc.AttributeID, pdc.AttributeName, pdc.AttributeValue));
                    }
                    new MysqlHelper().ExecuteSqlTran(hashList);
                    // True is returned once ExecuteSqlTran returns. A failure surfaces as the
                    // exception passed on by the catch below.
                    return true;
                }
                else{
                    if (!Common.Mtd.IntegratedDbMode){
                        // The time is taken once before the loop. Every row of this call therefore
                        // gets the same CreateTime, formatted by DBDateTimeFormat and written as a
                        // quoted literal.
                        DateTime now = DateTime.Now;
                        string sNow = now.ToString(Common.DateFormatConst.DBDateTimeFormat);
                        foreach (ProcessDataCollectionModel pdc in ListprocessDataCollectionModels){
                            sb = new StringBuilder();
                            // The database name from Common.Mtd.DbName is placed into the
                            // statement as it stands, before .dbo.
                            sb.AppendLine(" INSERT INTO " + Common.Mtd.DbName + ".dbo.[t_MFG_ProcessDataCollection] ");
                            sb.AppendLine("            (WorkOrderNo ");
                            sb.AppendLine("            ,LineID ");
                            sb.AppendLine("            ,Batch ");
                            sb.AppendLine("            ,ProcessType ");
                            sb.AppendLine("            ,MachineType ");
                            sb.AppendLine("            ,AttributeID ");
                            sb.AppendLine("            ,AttributeName ");
                            sb.AppendLine("            ,AttributeValue ");
                            sb.AppendLine("            ,CreateTime) ");
                            sb.AppendLine("      VALUES ");
                            sb.AppendLine(string.Format("            ('{0}' ", SqlText(pdc.WorkOrderNo)));
                            sb.AppendLine(string.Format("            ,{0} ", Common.Mtd.MachineID));
                            sb.AppendLine(string.Format("            ,{0} ", pdc.Batch));
                            sb.AppendLine(string.Format("            ,{0} ", pdc.ProcessType));
                            sb.AppendLine(string.Format("            ,{0} ", pdc.MachineType));
                            sb.AppendLine(string.Format("            ,'{0}' ", SqlText(pdc.AttributeID)));
                            sb.AppendLine(string.Format("            ,'{0}' ", SqlText(pdc.AttributeName)));
                            sb.AppendLine(string.Format("            ,'{0}' ", SqlText(pdc.AttributeValue)));
                            sb.AppendLine(string.Format("            ,'{0}') ", sNow));
                            hashList.Add(sb.ToString());
                        }
                        // This path and the next return whatever ExecuteSqlTran_1 reports for the
                        // batch, not a fixed true.
                        return new DB().ExecuteSqlTran_1(hashList);
                    }
                    else{
                        string dbName = string.Empty;
                        if (Common.Mtd.MESExist){
                            // With MES present, rows go to the PMS_DC database and also carry
                            // Corp, filled from Common.Mtd.BU_Code.
                            dbName = "[PMS_DC].[dbo].[t_MFG_ProcessDataCollection]";
                            foreach (ProcessDataCollectionModel pdc in ListprocessDataCollectionModels){
                                sb = new StringBuilder();
                                sb.AppendLine(string.Format(" INSERT INTO {0} ", dbName));
                                sb.AppendLine("            (Corp ");
                                sb.AppendLine("            ,WorkOrderNo ");
                                sb.AppendLine("            ,LineID ");
                                sb.AppendLine("            ,Batch ");
                                sb.AppendLine("            ,ProcessType ");
                                sb.AppendLine("            ,MachineType ");
                                sb.AppendLine("            ,AttributeID ");
                                sb.AppendLine("            ,AttributeName ");
                                sb.AppendLine("            ,AttributeValue ");
                                sb.AppendLine("            ,CreateTime) ");
                                sb.AppendLine("      VALUES ");
                                sb.AppendLine(string.Format("            ('{0}' ", SqlText(Common.Mtd.BU_Code)));
                                sb.AppendLine(string.Format("            ,'{0}' ", SqlText(pdc.WorkOrderNo)));
                                sb.AppendLine(string.Format("            ,{0} ", Common.Mtd.MachineID));
                                sb.AppendLine(string.Format("            ,{0} ", pdc.Batch));
                                sb.AppendLine(string.Format("            ,{0} ", pdc.ProcessType));
                                sb.AppendLine(string.Format("            ,{0} ", pdc.MachineType));
                                sb.AppendLine(string.Format("            ,'{0}' ", SqlText(pdc.AttributeID)));
                                sb.AppendLine(string.Format("            ,'{0}' ", SqlText(pdc.AttributeName)));
                                sb.AppendLine(string.Format("            ,'{0}' ", SqlText(pdc.AttributeValue)));
                                // Here getdate() is evaluated per statement, so rows in one batch
                                // can differ in CreateTime, unlike the non-integrated path.
                                sb.AppendLine("            ,getdate()) ");
                                hashList.Add(sb.ToString());
                            }
                            return new DB().ExecuteSqlTran_1(hashList);
                        }
                        else{
                            // Without MES, rows go to the AMMWS database through DBLocal instead
                            // of DB. The columns are those of the non-integrated path, without
                            // Corp.
                            dbName = "[AMMWS].[dbo].[t_MFG_ProcessDataCollection]";
                            foreach (ProcessDataCollectionModel pdc in ListprocessDataCollectionModels){
                                sb = new StringBuilder();
                                sb.AppendLine(string.Format(" INSERT INTO {0} ", dbName));
                                sb.AppendLine("            (WorkOrderNo ");
                                sb.AppendLine("            ,LineID ");
                                sb.AppendLine("            ,Batch ");
                                sb.AppendLine("            ,ProcessType ");
                                sb.AppendLine("            ,MachineType ");
                                sb.AppendLine("            ,AttributeID ");
                                sb.AppendLine("            ,AttributeName ");
                                sb.AppendLine("            ,AttributeValue ");
                                sb.AppendLine("            ,CreateTime) ");
                                sb.AppendLine("      VALUES ");
                                sb.AppendLine(string.Format("            ('{0}' ", SqlText(pdc.WorkOrderNo)));
                                sb.AppendLine(string.Format("            ,{0} ", Common.Mtd.MachineID));
                                sb.AppendLine(string.Format("            ,{0} ", pdc.Batch));
                                sb.AppendLine(string.Format("            ,{0} ", pdc.ProcessType));
                                sb.AppendLine(string.Format("            ,{0} ", pdc.MachineType));
                                sb.AppendLine(string.Format("            ,'{0}' ", SqlText(pdc.AttributeID)));
                                sb.AppendLine(string.Format("            ,'{0}' ", SqlText(pdc.AttributeName)));
                                sb.AppendLine(string.Format("            ,'{0}' ", SqlText(pdc.AttributeValue)));
                                sb.AppendLine("            ,getdate()) ");
                                hashList.Add(sb.ToString());
                            }
                            return new DBLocal().ExecuteSqlTran_1(hashList);
                        }
                    }
                }
            }
            catch (Exception ex){
                throw ex;
            }
        }

        /// <summary>
        /// 保存数据到质量分析模块【t_MFG_ProcessTypeRecord】
        /// </summary>
        /// <param name="ListProcessTypeRecordModels"></param>
        /// <param name="isuserMysql"></param>
        /// <returns></returns>
        public bool AddProcessTypeRecord(System.Collections.Generic.List<ProcessTypeRecordModel> ListProcessTypeRecordModels, bool isuserMysql = false){
            try{
                System.Collections.ArrayList hashList = new System.Collections.ArrayList();
                StringBuilder sb = new StringBuilder();
                // The MySQL path mirrors AddProcessDataCollection. Here AttributeGroup is a fifth
                // parameter, and AttributeTime and CreateTime both take now().
                if (isuserMysql){
                    foreach (ProcessTypeRecordModel ptr in ListProcessTypeRecordModels){
                        sb = new StringBuilder();
                        sb.AppendLine(" INSERT INTO t_MFG_ProcessTypeRecord (  ");
                        sb.AppendLine(" WorkOrderNo , ");
                        sb.AppendLine(" Batch , ");
                        sb.AppendLine(" ProcessType , ");
                        sb.AppendLine(" ProcessSN , ");
                        sb.AppendLine(" AttributeGroup , ");
                        sb.AppendLine(" AttributeID , ");
                        sb.AppendLine(" AttributeName , ");
                        sb.AppendLine(" AttributeValue,  ");
                        sb.AppendLine(" AttributeTime,  ");
                        sb.AppendLine(" CreateTime) ");
                        sb.AppendLine(" VALUES ( ");
                        sb.AppendLine(" @WorkOrderNo ");
                        sb.AppendLine(string.Format(" ,{0} ", ptr.Batch));
                        sb.AppendLine(string.Format(" ,{0} ", ptr.ProcessType));
                        sb.AppendLine(string.Format(" ,{0} ", ptr.ProcessSN));
                        sb.AppendLine(" ,@AttributeGroup ");
                        sb.AppendLine(" ,@AttributeID ");
                        sb.AppendLine(" ,@AttributeName ");
                        sb.AppendLine(" ,@AttributeValue ");
                        sb.AppendLine("            ,now() ");
                        sb.AppendLine("            ,now()) ");
                        // The same five-parameter helper builds the command, this time with
                        // AttributeGroup supplied.
                        hashList.Add(MysqlCommand(sb, ptr.WorkOrderNo, ptr.AttributeID, ptr.AttributeName, ptr.AttributeValue, ptr.AttributeGroup));
                    }
                    new MysqlHelper().ExecuteSqlTran(hashList);
                    return true;
                }
                else{
                    // On SQL Server the mode flag is checked for each record inside the loop. The
                    // statements still all join one list and one transaction.
                    foreach (ProcessTypeRecordModel ptr in ListProcessTypeRecordModels){
                        sb = new StringBuilder();

                        if (!Common.Mtd.IntegratedDbMode){
                            // In non-integrated mode the table name has no database prefix, so it
                            // resolves in the database that DB connects to.
                            sb.AppendLine(" INSERT INTO t_MFG_ProcessTypeRecord (  ");
                            sb.AppendLine(" WorkOrderNo , ");
                            sb.AppendLine(" Batch , ");
                            sb.AppendLine(" ProcessType , ");
                            sb.AppendLine(" ProcessSN , ");
                            sb.AppendLine(" AttributeGroup , ");
                            sb.AppendLine(" AttributeID , ");
                            sb.AppendLine(" AttributeName , ");
                            sb.AppendLine(" AttributeValue,  ");
                            sb.AppendLine(" AttributeTime,  ");
                            sb.AppendLine(" CreateTime) ");
                            sb.AppendLine(" VALUES ( ");
                            sb.AppendLine(string.Format(" '{0}' ", SqlText(ptr.WorkOrderNo)));
                            sb.AppendLine(string.Format(" ,{0} ", ptr.Batch));
                            sb.AppendLine(string.Format(" ,{0} ", ptr.ProcessType));
                            sb.AppendLine(string.Format(" ,{0} ", ptr.ProcessSN));
                            sb.AppendLine(string.Format(" ,'{0}' ", SqlText(ptr.AttributeGroup)));
                            sb.AppendLine(string.Format(" ,'{0}' ", SqlText(ptr.AttributeID)));
                            sb.AppendLine(string.Format(" ,'{0}' ", SqlText(ptr.AttributeName)));
                            sb.AppendLine(string.Format(" ,'{0}' ", SqlText(ptr.AttributeValue)));
                            sb.AppendLine("            ,getdate() ");
                            sb.AppendLine("            ,getdate()) ");
                            hashList.Add(sb.ToString());
                        }
                        else{
                            // In integrated mode rows go to the PMS database and also carry Corp
                            // and MachineID, with Corp from BU_Code and MachineID written as a
                            // bare number.
                            sb.AppendLine(" INSERT INTO [PMS].[dbo].[t_MFG_ProcessTypeRecord] (  ");
                            sb.AppendLine(" Corp, MachineID , ");
                            sb.AppendLine(" WorkOrderNo , ");
                            sb.AppendLine(" Batch , ");
                            sb.AppendLine(" ProcessType , ");
                            sb.AppendLine(" ProcessSN , ");
                            sb.AppendLine(" AttributeGroup , ");
                            sb.AppendLine(" AttributeID , ");
                            sb.AppendLine(" AttributeName , ");
                            sb.AppendLine(" AttributeValue,  ");
                            sb.AppendLine(" AttributeTime,  ");
                            sb.AppendLine(" CreateTime) ");
                            sb.AppendLine(" VALUES ( ");
                            sb.AppendLine(string.Format(" '{0}' ", SqlText(Common.Mtd.BU_Code)));
                            sb.AppendLine(string.Format(" ,{0} ", Common.Mtd.MachineID));
                            sb.AppendLine(string.Format(" ,'{0}' ", SqlText(ptr.WorkOrderNo)));
                            sb.AppendLine(string.Format(" ,{0} ", ptr.Batch));
                            sb.AppendLine(string.Format(" ,{0} ", ptr.ProcessType));
                            sb.AppendLine(string.Format(" ,{0} ", ptr.ProcessSN));
                            sb.AppendLine(string.Format(" ,'{0}' ", SqlText(ptr.AttributeGroup)));
                            sb.AppendLine(string.Format(" ,'{0}' ", SqlText(ptr.AttributeID)));
                            sb.AppendLine(string.Format(" ,'{0}' ", SqlText(ptr.AttributeName)));
                            sb.AppendLine(string.Format(" ,'{0}' ", SqlText(ptr.AttributeValue)));
                            sb.AppendLine("            ,getdate() ");
                            sb.AppendLine("            ,getdate()) ");
                            hashList.Add(sb.ToString());
                        }
                    }
                    // All statements, of either form, are sent as one transaction, and its result
                    // is returned.
                    return new DB().ExecuteSqlTran_1(hashList);
                }
            }
            catch (Exception ex){
                throw ex;
            }
        }

        /// <summary>
        /// 获取当前工艺线
        /// </summary>
        /// <param name="strWOrkOrderNo">当前工单编号（可以多个）</param>
        /// <returns></returns>

        public DataSet GetWorkOrderProcess(string[] strWOrkOrderNo, string LanguageCode = "zh-CN"){
            try{
                StringBuilder sb = new StringBuilder();

                // The columns are kept unconverted here: SN and StepNo are not cast and only
                // MixingTime gets an ISNULL default.
                sb.AppendLine(" SELECT l.[WorkOrderNo]  ");
                sb.AppendLine(" ,l.[SN]  ");
                sb.AppendLine(" ,l.[StepNo]  ");
                sb.AppendLine(" ,l.[ConfigCode]        ");
                sb.AppendLine(" ,ISNULL(l.[MixingTime],0) as [MixingTime]  ");
                // The text always comes from the [zh-CN] column, whatever LanguageCode holds.
                sb.AppendLine(" ,r.[zh-CN] as ProcessMassage ");
                sb.AppendLine(" FROM [dbo].[t_MFG_WorkOrderProcess] l ");
                sb.AppendLine(" left join [dbo].[t_MFG_ProcessConfig] r ");
                sb.AppendLine(" on l.ActionID=r.id ");
                // The order numbers are listed the same way as in GetWorkOrderMixerProcess, so an
                // empty array matches only ''.
                sb.AppendLine(string.Format("   where WorkOrderNo in ('{0}') ", string.Join("','", Array.ConvertAll(strWOrkOrderNo, no => SqlText(no)))));
                sb.AppendLine(" order by SN  ");

                return new DB().Query(sb.ToString());
            }
            catch (Exception ex){
                throw ex;
            }
        }

        /// <summary>
        /// 添加混合机TRS运行参数
        /// </summary>
        /// <param name="TRS_Param"></param>
        public void AddTRS_Parameter(TRS_Parameter TRS_Param){
            try{
                StringBuilder sb = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode){
                    // Values follow the column list by position. Only the work order number is
                    // quoted; the nine numeric fields are written by string.Format as they format.
                    sb.AppendLine(" INSERT INTO [AMMWS].[dbo].[t_MFG_TRSParameter]([WorkOrderNo],[Batch],[LowSpeed],[LowTime],[HighSpeed],[HighTime],[IntervalTime],[RotateSpeedChangeRange],[C],[Gn]) ");
                    sb.AppendLine(" VALUES ");
                    sb.AppendLine(string.Format("            ('{0}' ", SqlText(TRS_Param.TRS_WorkOrderNo)));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_Param.TRS_Batch));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_Param.TRS_LowSpeed));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_Param.TRS_LowTime));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_Param.TRS_HighSpeed));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_Param.TRS_HighTime));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_Param.TRS_IntervalTime));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_Param.TRS_RotateSpeedChangeRange));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_Param.TRS_C));
                    sb.AppendLine(string.Format("            ,{0}) ", TRS_Param.TRS_Gn));

                    // One statement goes through ExecuteNonQuery, with no transaction list.
                    DB db = new DB();
                    db.ExecuteNonQuery(sb.ToString());
                }
                else{
                    sb.AppendLine(" INSERT INTO [AMMWS].[dbo].[t_MFG_TRSParameter]([WorkOrderNo],[Batch],[LowSpeed],[LowTime],[HighSpeed],[HighTime],[IntervalTime],[RotateSpeedChangeRange],[C],[Gn]) ");
                    sb.AppendLine(" VALUES ");
                    sb.AppendLine(string.Format("            ('{0}' ", SqlText(TRS_Param.TRS_WorkOrderNo)));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_Param.TRS_Batch));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_Param.TRS_LowSpeed));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_Param.TRS_LowTime));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_Param.TRS_HighSpeed));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_Param.TRS_HighTime));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_Param.TRS_IntervalTime));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_Param.TRS_RotateSpeedChangeRange));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_Param.TRS_C));
                    sb.AppendLine(string.Format("            ,{0}) ", TRS_Param.TRS_Gn));

                    DB db = new DB();
                    db.ExecuteNonQuery(sb.ToString());
                }
            }
            catch (Exception ex){
                throw ex;
            }
        }

        /// <summary>
        /// 添加混合机TRS单批工单信息
        /// </summary>
        /// <param name="TRS_D"></param>
        public void AddTRS_DataCollection(TRS_DataCollection TRS_D){
            try{
                StringBuilder sb = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode){
                    // The mapping is by position, and the model's names differ from the columns.
                    // TRS_Time goes to CurrentTime, TRS_Sn to CurrentTemperature, TRS_CurrentRPM
                    // to CurrentRotatingSpeed, TRS_tin, TRS_tisn and TRS_tipn to ti, tis and tip,
                    // and TRS_Gen, TRS_Gan and TRS_Gon to Ge, Ga and Go.
                    sb.AppendLine(" INSERT INTO [AMMWS].[dbo].[t_MFG_TRSDataCollection]([WorkOrderNo],[Batch],[SetTime],[SetTemperature],[TargetSpeed],[CurrentTime],[CurrentTemperature],[CurrentRotatingSpeed],[ti],[tis],[tip],[Ge],[Ga],[Go]) ");
                    sb.AppendLine(" VALUES ");
                    sb.AppendLine(string.Format("            ('{0}' ", SqlText(TRS_D.TRS_WorkOrderNo)));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_Batch));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_SetTime));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_SetTemperature));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_TargetSpeed));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_Time));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_Sn));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_CurrentRPM));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_tin));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_tisn));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_tipn));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_Gen));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_Gan));
                    sb.AppendLine(string.Format("            ,{0}) ", TRS_D.TRS_Gon));

                    // One insert is written per call through ExecuteNonQuery.
                    DB db = new DB();
                    db.ExecuteNonQuery(sb.ToString());
                }
                else{
                    sb.AppendLine(" INSERT INTO [AMMWS].[dbo].[t_MFG_TRSDataCollection]([WorkOrderNo],[Batch],[SetTime],[SetTemperature],[TargetSpeed],[CurrentTime],[CurrentTemperature],[CurrentRotatingSpeed],[ti],[tis],[tip],[Ge],[Ga],[Go]) ");
                    sb.AppendLine(" VALUES ");
                    sb.AppendLine(string.Format("            ('{0}' ", SqlText(TRS_D.TRS_WorkOrderNo)));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_Batch));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_SetTime));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_SetTemperature));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_TargetSpeed));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_Time));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_Sn));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_CurrentRPM));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_tin));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_tisn));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_tipn));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_Gen));
                    sb.AppendLine(string.Format("            ,{0} ", TRS_D.TRS_Gan));
                    sb.AppendLine(string.Format("            ,{0}) ", TRS_D.TRS_Gon));

                    DB db = new DB();
                    db.ExecuteNonQuery(sb.ToString());
                }
            }
            catch (Exception ex){
                throw ex;
            }
        }

        /// <summary>
        /// 写入混合机TRS单步数据
        /// </summary>
        /// <param name="sd"></param>
        public void AddTRS_StepData(TRS_StepData sd){
            try{
                StringBuilder sb = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode){
                    // The column list spans three appended lines. Its order must match the fifteen
                    // values below one for one, with WorkOrderNo quoted and the rest bare numbers.
                    sb.AppendLine(" INSERT INTO [AMMWS].[dbo].[t_MFG_TRSStepData]([WorkOrderNo],[Batch],[SetTime],[SetTemperature],[CurrentTime],[CurrentRotateSpeed],[CurrentTemperature] ");
                    sb.AppendLine(" ,[TheoreticalRotateSpeed],[TheoreticalTemperature],[TheoreticalTemperatureRiseSpeed],[TemperatureDeviation] ");
                    sb.AppendLine(" ,[TemperatureRiseSpeed],[TemperatureRiseSpeedDeviation],[RotateSpeedAdd],[OutPutRotateSpeed]) ");
                    sb.AppendLine(" VALUES ");
                    sb.AppendLine(string.Format("            ('{0}' ", SqlText(sd.WorkOrderNo)));
                    sb.AppendLine(string.Format("            ,{0} ", sd.Batch));
                    sb.AppendLine(string.Format("            ,{0} ", sd.SetTime));
                    sb.AppendLine(string.Format("            ,{0} ", sd.SetTemperature));
                    sb.AppendLine(string.Format("            ,{0} ", sd.CurrentTime));
                    sb.AppendLine(string.Format("            ,{0} ", sd.CurrentRotateSpeed));
                    sb.AppendLine(string.Format("            ,{0} ", sd.CurrentTemperature));
                    sb.AppendLine(string.Format("            ,{0} ", sd.TheoreticalRotateSpeed));
                    sb.AppendLine(string.Format("            ,{0} ", sd.TheoreticalTemperature));
                    sb.AppendLine(string.Format("            ,{0} ", sd.TheoreticalTemperatureRiseSpeed));
                    sb.AppendLine(string.Format("            ,{0} ", sd.TemperatureDeviation));
                    sb.AppendLine(string.Format("            ,{0} ", sd.TemperatureRiseSpeed));
                    sb.AppendLine(string.Format("            ,{0} ", sd.TemperatureRiseSpeedDeviation));
                    sb.AppendLine(string.Format("            ,{0} ", sd.RotateSpeedAdd));
                    sb.AppendLine(string.Format("            ,{0}) ", sd.OutPutRotateSpeed));

                    // One insert is written per call, with no transaction.
                    DB db = new DB();
                    db.ExecuteNonQuery(sb.ToString());
                }
                else{
                    sb.AppendLine(" INSERT INTO [AMMWS].[dbo].[t_MFG_TRSStepData]([WorkOrderNo],[Batch],[SetTime],[SetTemperature],[CurrentTime],[CurrentRotateSpeed],[CurrentTemperature] ");
                    sb.AppendLine(" ,[TheoreticalRotateSpeed],[TheoreticalTemperature],[TheoreticalTemperatureRiseSpeed],[TemperatureDeviation] ");
                    sb.AppendLine(" ,[TemperatureRiseSpeed],[TemperatureRiseSpeedDeviation],[RotateSpeedAdd],[OutPutRotateSpeed]) ");
                    sb.AppendLine(" VALUES ");
                    sb.AppendLine(string.Format("            ('{0}' ", SqlText(sd.WorkOrderNo)));
                    sb.AppendLine(string.Format("            ,{0} ", sd.Batch));
                    sb.AppendLine(string.Format("            ,{0} ", sd.SetTime));
                    sb.AppendLine(string.Format("            ,{0} ", sd.SetTemperature));
                    sb.AppendLine(string.Format("            ,{0} ", sd.CurrentTime));
                    sb.AppendLine(string.Format("            ,{0} ", sd.CurrentRotateSpeed));
                    sb.AppendLine(string.Format("            ,{0} ", sd.CurrentTemperature));
                    sb.AppendLine(string.Format("            ,{0} ", sd.TheoreticalRotateSpeed));
                    sb.AppendLine(string.Format("            ,{0} ", sd.TheoreticalTemperature));
                    sb.AppendLine(string.Format("            ,{0} ", sd.TheoreticalTemperatureRiseSpeed));
                    sb.AppendLine(string.Format("            ,{0} ", sd.TemperatureDeviation));
                    sb.AppendLine(string.Format("            ,{0} ", sd.TemperatureRiseSpeed));
                    sb.AppendLine(string.Format("            ,{0} ", sd.TemperatureRiseSpeedDeviation));
                    sb.AppendLine(string.Format("            ,{0} ", sd.RotateSpeedAdd));
                    sb.AppendLine(string.Format("            ,{0}) ", sd.OutPutRotateSpeed));

                    DB db = new DB();
                    db.ExecuteNonQuery(sb.ToString());
                }
            }
            catch (Exception ex){
                throw ex;
            }
        }

        /// <summary>
        /// 删除工艺残留数据
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="Batch"></param>
        public void DeletePossibleProcessRemains(string WorkOrderNo, int Batch){
            try{
                // This list is never filled. Both deletes are appended to one StringBuilder and
                // run as a single two-statement batch.
                System.Collections.ArrayList hashList = new System.Collections.ArrayList();
                StringBuilder sb = new StringBuilder();

                // The data-collection table is chosen by the same flags as in
                // AddProcessDataCollection: Common.Mtd.DbName, PMS_DC with MES, or AMMWS without
                // MES. Both deletes match on work order number and batch, so every row of that
                // batch is removed, and nothing happens when no row matches.
                if (!Common.Mtd.IntegratedDbMode){
                    sb.AppendLine(string.Format(" delete from [AMMWS].[dbo].[t_MFG_ProcessTypeRecord]  where WorkOrderNo='{0}' and  Batch={1} ", SqlText(WorkOrderNo), Batch));
                    sb.AppendLine(string.Format(" delete from {0}.dbo.[t_MFG_ProcessDataCollection]  where WorkOrderNo='{1}' and  Batch={2} ", Common.Mtd.DbName, SqlText(WorkOrderNo), Batch));
                }
                else{
                    if (Common.Mtd.MESExist){
                        // In integrated mode the type records are deleted from PMS whether or not
                        // MES is present. Only the data-collection table differs between the two
                        // branches.
                        sb.AppendLine(string.Format(" delete from [PMS].[dbo].[t_MFG_ProcessTypeRecord]  where WorkOrderNo='{0}' and  Batch={1} ", SqlText(WorkOrderNo), Batch));
                        sb.AppendLine(string.Format(" delete from [PMS_DC].[dbo].[t_MFG_ProcessDataCollection]  where WorkOrderNo='{0}' and  Batch={1} ", SqlText(WorkOrderNo), Batch));
                    }
                    else{
                        sb.AppendLine(string.Format(" delete from [PMS].[dbo].[t_MFG_ProcessTypeRecord]  where WorkOrderNo='{0}' and  Batch={1} ", SqlText(WorkOrderNo), Batch));
                        sb.AppendLine(string.Format(" delete from [AMMWS].[dbo].[t_MFG_ProcessDataCollection]  where WorkOrderNo='{0}' and  Batch={1} ", SqlText(WorkOrderNo), Batch));
                    }
                }
                DB db = new DB();
                // The combined batch is sent in one ExecuteNonQuery call, not through
                // ExecuteSqlTran.
                db.ExecuteNonQuery(sb.ToString());
            }
            catch (Exception ex){
                throw ex;
            }
        }

        /// <summary>
        /// The MySQL insert with its text values as parameters @WorkOrderNo, @AttributeID,
        /// @AttributeName, @AttributeValue and (for process type records) @AttributeGroup; a null
        /// value is written as '', as SqlText writes it.
        /// </summary>
        private static MySqlCommand MysqlCommand(StringBuilder sql, string workOrderNo, string attributeID, string attributeName, string attributeValue, string attributeGroup = null){
            // The SQL text is taken as it stands, and no connection is set here, so the command is
            // left for MysqlHelper.ExecuteSqlTran to run.
            MySqlCommand cmd = new MySqlCommand(sql.ToString());
            cmd.Parameters.AddWithValue("@WorkOrderNo", Convert.ToString(workOrderNo));
            cmd.Parameters.AddWithValue("@AttributeID", Convert.ToString(attributeID));
            cmd.Parameters.AddWithValue("@AttributeName", Convert.ToString(attributeName));
            cmd.Parameters.AddWithValue("@AttributeValue", Convert.ToString(attributeValue));
            // @AttributeGroup is added even for data-collection inserts, whose text has no such
            // placeholder. The same helper therefore serves both insert forms.
            cmd.Parameters.AddWithValue("@AttributeGroup", Convert.ToString(attributeGroup));
            return cmd;
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(object value){
            // Convert.ToString(object) turns null into an empty string, so a null value gives ''.
            // Each single quote is doubled so the value stays within its quoted literal. Example:
            // O'Brien becomes O''Brien.
            return Convert.ToString(value).Replace("'", "''");
        }

    }
}
