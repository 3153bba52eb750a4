/*
 * Builds and runs the report queries for one work order and its batches: a filtered list of work
 * orders with planned and weighed totals, per-batch weighing detail with scale subtotals, alarms,
 * process parameters, batch timing and weight, and whole-order export versions of the weighing,
 * alarm and process data. Every public method escapes its order number with EscapeSqlValue, then
 * chooses between local tables and the shared database by Common.Mtd.IntegratedDbMode, adding Corp
 * and MachineID filters to its main query in the shared case, and hands the SQL text to
 * ExecuteDataTable. The process methods pivot attribute rows into one row per step in C#, then
 * resolve condition codes and append per-step labels. In the alarm and GetProcess paths the
 * word-bank helper decides whether names come back as word codes or as translated text. Apart from
 * the two fields set by the constructors the methods share no state, so they can be called in any
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace AutoScale.DAL.Forms
{

    ///<summary>
    ///工單批次報表
    ///</summary>
    public class D_Rpt_WorkOrderBatch
    {
        private dbHelper.DB db;
        /// <summary>
        /// Supplies two things to the methods below: IfUseXmlWordBank, whose answer chooses the
        /// query shape in GetAlarm and GetProcess, and _ReadXmlToDtMultiWordBank, which the export
        /// methods call to fill a local word table when Common.Mtd.dtMultiLanguageWordBank is null.
        /// </summary>
        private D_WordBank_XML _dwx;

        /// <summary>
        /// Uses the default connection for both the data helper and the word bank.
        /// </summary>
        public D_Rpt_WorkOrderBatch()
        {
            db = new dbHelper.DB();
            _dwx = new D_WordBank_XML();
        }

        /// <summary>
        /// Both the data helper and the word bank use the same given connection, so reports and
        /// translations come from the same server.
        /// </summary>
        public D_Rpt_WorkOrderBatch(string connStr, string dbIp)
        {
            db = new dbHelper.DB(connStr, dbIp);
            _dwx = new D_WordBank_XML(connStr, dbIp);
        }
        ///<summary>
        ///取得工單號
        ///</summary>
        public DataTable GetWorkOrder(string WorkOrderNo, string FormulaCode, string FormulaName, DateTime? From, DateTime? To)
        {
            // The result has one row per distinct order number found in the completion barcode
            // table, with the columns WorkOrderNo, LineID, TargetBatchNum, FinishBatchNum,
            // StartTime, FinishTime, WorkOrderDate, FormulaCode, FormulaName, MaterialTotalWeight
            // and FinishWeight in both modes. An order that has barcode rows but no
            // t_MFG_WorkOrder row still appears, with null header and formula columns, unless a
            // code or name filter is given, because those filters test the formula columns in
            // WHERE.
            try
            {
                // The bound @FormulaName value is built from the name as typed, before the quote
                // doubling below, because a bound parameter needs no escaping; a null name binds
                // as an empty string. The shared-database branch refers to it inside its LIKE
                // pattern, while the local branch splices the escaped copy into the text instead.
                SqlParameter formulaName = new SqlParameter("@FormulaName", FormulaName ?? string.Empty);
                // From here on the three filters hold escaped text, e.g. M'12 becomes M''12, which
                // reads back as M'12 once it sits inside the quoted LIKE literal. A null filter
                // stays null and counts as absent in every IsNullOrWhiteSpace check below, as does
                // a value made only of spaces.
                WorkOrderNo = EscapeSqlValue(WorkOrderNo);
                FormulaCode = EscapeSqlValue(FormulaCode);
                FormulaName = EscapeSqlValue(FormulaName);
                // The statement is assembled piece by piece, and each branch must emit the SELECT
                // list, the FROM subquery, the joins and then at most one WHERE clause, in that
                // order, for the text to parse.
                StringBuilder sb = new StringBuilder();
                #region v1.6 不分本機與整合DB都從站台取工單號
                // Convert.ToDateTime on a null DateTime? gives DateTime.MinValue, so a missing
                // bound becomes the minimum date.
                string strFrom = Convert.ToDateTime(From).ToString(Common.DateFormatConst.DBDateTimeFormat);
                // Both bounds are formatted with DBDateTimeFormat and spliced as quoted literals,
                // so the database compares CreateTime against that text. Since a null To also
                // becomes the minimum date, a call with no To and no text filter asks for
                // CreateTime between the From value and the minimum date.
                string strTo = Convert.ToDateTime(To).ToString(Common.DateFormatConst.DBDateTimeFormat);
                // The flag picks the table set: local tables with no site filter, or the
                // shared-database barcode and weighing tables limited to Common.Mtd.BU_Code and
                // Common.Mtd.MachineID. Both branches return the same column list and apply the
                // text filters the same way, so callers see one shape.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // Each fragment starts with a space, which keeps a keyword from running into
                    // the end of the previous fragment when they are joined into one line of SQL.
                    sb.Append(" select t1.WorkOrderNo,t2.LineID,t2.TargetBatchNum,t2.FinishBatchNum,t2.StartTime,t2.FinishTime,t2.FormDate WorkOrderDate,t3.FormulaCode,t3.FormulaName");
                    // MaterialTotalWeight is the planned total from the order's formula lines, and
                    // FinishWeight is the summed weighing values for the order across all batches.
                    // MaterialTotalWeight comes back null rather than 0 when the order has no
                    // formula rows, since only FinishWeight is wrapped in ISNULL.
                    sb.Append(" ,t5.MaterialTotalWeight,ISNULL(t4.TotalWeight,0) FinishWeight ");
                    // The date range applies only when no text filter is given. Any text filter
                    // searches across all dates.
                    sb.AppendFormat(" from (select distinct WorkOrderNo from t_MFG_WorkOrderCompletionBarcode {0}) t1 ",
                                    (string.IsNullOrWhiteSpace(WorkOrderNo) && string.IsNullOrWhiteSpace(FormulaCode) && string.IsNullOrWhiteSpace(FormulaName))
                                    ? string.Format("where CreateTime >= '{0}' and CreateTime <= '{1}'", Convert.ToDateTime(strFrom).ToString(Common.DateFormatConst.DBDateTimeFormat), Convert.ToDateTime(strTo).ToString(Common.DateFormatConst.DBDateTimeFormat))
                                    : "");
                    // t1 holds each order number once because of DISTINCT, and t4 and t5 are
                    // grouped by order number, so the joins add at most one row each unless
                    // t_MFG_WorkOrder or t_MFG_Formula hold duplicate keys.
                    sb.Append(" left join t_MFG_WorkOrder t2 on t1.WorkOrderNo = t2.WorkOrderNo ");
                    // Formula columns come from the order's FormulaGUID. A formula filter below
                    // tests t3 in WHERE, so an order with no matching formula row drops out
                    // whenever a code or name filter is given.
                    sb.Append(" left join t_MFG_Formula t3 on t2.FormulaGUID=t3.GUID ");
                    // Work orders with no weighing records get a FinishWeight of 0 through the
                    // ISNULL above.
                    sb.Append(" left join (select WorkOrderNo,Sum(isnull(WeighingValue,0)) TotalWeight from t_MFG_WeighingRecord group by WorkOrderNo) t4 on t1.WorkOrderNo = t4.WorkOrderNo ");
                    // t5 totals MaterialWeight over every formula line of each order, one row per
                    // WorkOrderNo, so it joins at most once per order and gives the planned weight
                    // for comparison with FinishWeight.
                    sb.Append(" left join (select sum(MaterialWeight) MaterialTotalWeight,WorkOrderNo from [t_MFG_WorkOrderFormula] ");
                    sb.Append(" group by WorkOrderNo) t5 on t1.WorkOrderNo=t5.WorkOrderNo ");
                    // Only the first present filter opens the WHERE. The rest are added with AND.
                    if (!string.IsNullOrWhiteSpace(WorkOrderNo))
                    {
                        // LIKE with % on both sides matches anywhere in the value; e.g. the filter
                        // 12 matches WO-0123 and 120A. The escaped order number is placed inside
                        // the quotes as text.
                        sb.AppendFormat(" where t1.WorkOrderNo like '%{0}%'", WorkOrderNo);
                        if (!string.IsNullOrWhiteSpace(FormulaCode))
                        {
                            // The code filter is joined with AND to the order-number filter, so
                            // every given filter must match together rather than any one of them.
                            sb.AppendFormat(" and t3.FormulaCode like '%{0}%'", FormulaCode);
                        }
                        if (!string.IsNullOrWhiteSpace(FormulaName))
                        {
                            sb.AppendFormat(" and t3.FormulaName like '%{0}%'", FormulaName);
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(FormulaCode))
                    {
                        // No order number was given, so the code filter opens WHERE, and a name,
                        // when present, narrows it further with AND.
                        sb.AppendFormat(" where t3.FormulaCode like '%{0}%'", FormulaCode);
                        if (!string.IsNullOrWhiteSpace(FormulaName))
                        {
                            sb.AppendFormat(" and t3.FormulaName like '%{0}%'", FormulaName);
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(FormulaName))
                    {
                        // Only a name was given, so it alone forms the WHERE clause. With no
                        // filter at all no WHERE is emitted, and the date range inside t1 is the
                        // only limit on the rows.
                        sb.AppendFormat(" where t3.FormulaName like '%{0}%'", FormulaName);
                    }
                }
                else
                {
                    // AppendLine puts each fragment on its own line here. Barcode and weighing
                    // rows come from the PMS database tables, while the order, formula and
                    // formula-line tables are read unqualified from the current database without
                    // any site filter.
                    sb.AppendLine(" select t1.WorkOrderNo,t2.LineID,t2.TargetBatchNum,t2.FinishBatchNum,t2.StartTime,t2.FinishTime");
                    sb.AppendLine(" ,t2.FormDate WorkOrderDate,t3.FormulaCode,t3.FormulaName");
                    sb.AppendLine(" ,t5.MaterialTotalWeight,ISNULL(t4.TotalWeight,0) FinishWeight ");
                    sb.AppendLine(" from");
                    sb.AppendLine(" (");
                    sb.AppendLine("     select distinct WorkOrderNo ");
                    // The DISTINCT list is built only from this site's barcode rows, so an order
                    // appears only if this Corp and MachineID produced at least one barcode for
                    // it.
                    sb.AppendLine("     from [PMS].[dbo].[t_MFG_ZWorkOrderCompletionBarcode] ");
                    // In the shared database, barcodes and weighings are limited to this site and
                    // machine.
                    sb.AppendLine(string.Format("     where Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    // As above, the date range is skipped whenever an order number, formula code or
                    // formula name is given.
                    if (string.IsNullOrWhiteSpace(WorkOrderNo) && string.IsNullOrWhiteSpace(FormulaCode) && string.IsNullOrWhiteSpace(FormulaName))
                    {
                        // The condition starts with AND because the Corp line above already opened
                        // the WHERE, so the site filter always applies and the dates narrow it
                        // only when no text filter is given.
                        sb.AppendLine(string.Format("   and CreateTime >= '{0}' and CreateTime <= '{1}'", strFrom.ToString(), strTo.ToString()));
                    }
                    sb.AppendLine(" ) t1");
                    // The joins and filter logic below mirror the local branch; only the barcode
                    // and weighing sources and the way the name filter is written differ.
                    sb.AppendLine(" left join t_MFG_WorkOrder t2 on t1.WorkOrderNo = t2.WorkOrderNo ");
                    sb.AppendLine(" left join t_MFG_Formula t3 on t2.FormulaGUID=t3.GUID ");
                    sb.AppendLine(" left join ");
                    sb.AppendLine(" (");
                    sb.AppendLine("     select WorkOrderNo,Sum(isnull(WeighingValue,0)) TotalWeight");
                    sb.AppendLine("     from [PMS].[dbo].[t_MFG_ZWeighingRecord] ");
                    sb.AppendLine(string.Format("   where Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    sb.AppendLine("     group by WorkOrderNo");
                    sb.AppendLine(" ) t4 on t1.WorkOrderNo = t4.WorkOrderNo ");
                    // Planned totals are not site-filtered: t5 sums every formula line of the
                    // order found in the current database.
                    sb.AppendLine(" left join (select sum(MaterialWeight) MaterialTotalWeight,WorkOrderNo from [t_MFG_WorkOrderFormula] ");
                    sb.AppendLine(" group by WorkOrderNo) t5 on t1.WorkOrderNo=t5.WorkOrderNo ");
                    // Only the first present filter opens the WHERE. The rest are added with AND.
                    if (!string.IsNullOrWhiteSpace(WorkOrderNo))
                    {
                        // The order number and formula code are still spliced as escaped text in
                        // this branch; only the name goes through the bound parameter.
                        sb.AppendFormat(" where t1.WorkOrderNo like '%{0}%'", WorkOrderNo);
                        if (!string.IsNullOrWhiteSpace(FormulaCode))
                        {
                            sb.AppendFormat(" and t3.FormulaCode like '%{0}%'", FormulaCode);
                        }
                        if (!string.IsNullOrWhiteSpace(FormulaName))
                        {
                            // The pattern is concatenated on the server from '%', the bound value
                            // and '%', so a name such as A'B is matched as typed without any quote
                            // doubling.
                            sb.Append(" and t3.FormulaName like '%' + @FormulaName + '%'");
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(FormulaCode))
                    {
                        sb.AppendFormat(" where t3.FormulaCode like '%{0}%'", FormulaCode);
                        if (!string.IsNullOrWhiteSpace(FormulaName))
                        {
                            sb.Append(" and t3.FormulaName like '%' + @FormulaName + '%'");
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(FormulaName))
                    {
                        // Same pattern as above, opening the WHERE itself because neither an order
                        // number nor a code was given.
                        sb.Append(" where t3.FormulaName like '%' + @FormulaName + '%'");
                    }
                }
                #endregion
                // The parameter is passed in both modes. The table from ExecuteDataTable is
                // returned to the caller as it comes, with no further shaping in C#.
                return db.ExecuteDataTable(sb.ToString(), formulaName);
            }
            catch
            {
                // Rethrows unchanged and keeps the stack trace. Errors are left to the caller.
                throw;
            }
        }

        ///<summary>
        ///取得指定工單與批次的計量記錄
        ///</summary>
        ///<param name="pWorkOrderNo">指定工單號</param>
        ///<param name="pBatch">指定批次</param>
        public DataTable GetWeighingRecord(string pWorkOrderNo, int pBatch)
        {
            // The result has thirteen columns: StepNo, MaterialNo, PartName, MaterialWeight,
            // WeighingValue, ErrorValue, ErrorRate, op1, WeighTime, StartTime, HighSpeedTime,
            // LowSpeedTime and EndTime. Detail rows carry the recorded StepNo, while subtotal and
            // total rows always have a null StepNo because their SELECT puts null in that column.
            try
            {
                // pBatch is an int and is formatted straight into Batch={1} without quotes; only
                // the order number needs its quotes doubled before it is spliced into the two
                // places that compare WorkOrderNo.
                pWorkOrderNo = EscapeSqlValue(pWorkOrderNo);
                StringBuilder sb = new StringBuilder();
                #region v1.6 不分本機與整合DB都從站台取工單號
                // Both branches build the same statement from one format string. The literal
                // labels passed at the end fill the summary rows: {2} is Sub SUM in MaterialNo,
                // {3} to {6} are Main Scale, Sub Scale, Liquid Scale and Rubber Scale in PartName
                // for scales 1, 2, 3 and 0, and {7} is Total SUM in both columns. A subtotal's
                // ErrorRate is the summed error over the summed target, e.g. targets 10 and 30
                // with errors 0.2 and -0.6 give -0.4 / 40 * 100 = -1.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    #region 查出工單批次計量記錄(t_MFG_WeighingRecord)
                    // The first statement fills #t1 with one row per valid weighing of this batch.
                    // It joins the target weight on order, material and step. ErrorValue is actual
                    // minus target. ErrorRate is that error as a percent of the target, e.g.
                    // target 10, actual 10.2 gives 0.2 and 2. It is null when the target is 0, to
                    // avoid a divide by zero. The second statement lists the scales in the order
                    // 1, 2, 3, 0. Each scale's detail rows are followed by a subtotal row. The
                    // subtotal label sits in the MaterialNo and PartName columns, and the
                    // remaining columns are null. A scale with no rows gets no subtotal, because
                    // of the GROUP BY. The final total row has no GROUP BY, so it is always
                    // returned, with null sums when the batch has no records. EndTime is StartTime
                    // plus the high- and low-speed seconds, e.g. 08:00:00 with 5 and 3 gives
                    // 08:00:08. Null speed times count as 0.
                    sb.AppendFormat(@"
                                select t1.MaterialNo,t3.PartName,t2.MaterialWeight,t1.WeighingValue,
                                (t1.WeighingValue - t2.MaterialWeight) ErrorValue,t1.op1,
                                (case t2.MaterialWeight when 0 then null else ((t1.WeighingValue-t2.MaterialWeight)/t2.MaterialWeight * 100) end) ErrorRate,
                                t1.StepNo ,t1.WeighTime,t1.ScaleNo,t1.StartTime,t1.HighSpeedTime,t1.LowSpeedTime	
                                into #t1
                                from (select * from t_MFG_WeighingRecord	
                                    where WorkOrderNo='{0}' and Batch={1} and IsValid=1	)  t1	
                                left join t_MFG_WorkOrderFormula t2 on t1.WorkOrderNo=t2.WorkOrderNo and t1.MaterialNo=t2.MaterialNo and t1.StepNo=t2.StepNo	
                                left join t_BAS_Parts t3 on t1.MaterialNo=t3.PartNo	
                                where t1.WorkOrderNo='{0}' and t1.Batch={1} and t1.IsValid=1	
                                order by t1.WeighTime,t1.StepNo,t1.MaterialNo

	                            --主磅
	                            select StepNo,MaterialNo,PartName,MaterialWeight,WeighingValue,ErrorValue,ErrorRate,op1,WeighTime,StartTime,HighSpeedTime,LowSpeedTime,dateadd(ss,isnull([HighSpeedTime],0)+isnull([LowSpeedTime],0),[StartTime]) EndTime from #t1 where ScaleNo=1
	                            union all
	                            select null,'{2}','{3}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end),null ,null ,null,null,null,null
	                            from #t1 where ScaleNo=1 group by ScaleNo

	                            --副磅
	                            union all
	                            select StepNo,MaterialNo,PartName,MaterialWeight,WeighingValue,ErrorValue,ErrorRate,op1,WeighTime,StartTime,HighSpeedTime,LowSpeedTime,dateadd(ss,isnull([HighSpeedTime],0)+isnull([LowSpeedTime],0),[StartTime]) EndTime from #t1 where ScaleNo=2
	                            union all
	                            select null,'{2}','{4}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end ),null ,null ,null,null,null,null
	                            from #t1 where ScaleNo=2 group by ScaleNo

                                --液磅
	                            union all
	                            select StepNo,MaterialNo,PartName,MaterialWeight,WeighingValue,ErrorValue,ErrorRate,op1,WeighTime,StartTime,HighSpeedTime,LowSpeedTime,dateadd(ss,isnull([HighSpeedTime],0)+isnull([LowSpeedTime],0),[StartTime]) EndTime from #t1 where ScaleNo=3
	                            union all
	                            select null,'{2}','{5}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end ),null ,null ,null,null,null,null
	                            from #t1 where ScaleNo=3 group by ScaleNo

	                            --胶料秤（胶料、小料包）
	                            union all
	                            select StepNo,MaterialNo,PartName,MaterialWeight,WeighingValue,ErrorValue,ErrorRate,op1,WeighTime,StartTime,HighSpeedTime,LowSpeedTime,dateadd(ss,isnull([HighSpeedTime],0)+isnull([LowSpeedTime],0),[StartTime]) EndTime from #t1 where ScaleNo=0
	                            union all
	                            select null,'{2}','{6}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end ),null ,null ,null,null,null,null
	                            from #t1 where ScaleNo=0 group by ScaleNo

	                            --总计
	                            union all
	                            select null,'{7}','{7}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end ),null ,null ,null,null,null,null
	                            from #t1

	                            truncate table #t1
	                            drop table #t1
                            ", pWorkOrderNo, pBatch, "Sub SUM", "Main Scale", "Sub Scale", "Liquid Scale", "Rubber Scale", "Total SUM");
                    #endregion
                }
                else
                {
                    #region 查出工單批次計量記錄(t_MFG_ZWeighingRecord)
                    // Same layout as the local query, read from the shared table and filtered by
                    // Corp ({9}) and MachineID ({8}). The placeholder numbers follow the argument
                    // order at the end, not the order they appear in the text.
                    sb.AppendFormat(@"
                                select t1.MaterialNo,t3.PartName,t2.MaterialWeight,t1.WeighingValue,
                                (t1.WeighingValue - t2.MaterialWeight) ErrorValue,	t1.op1,
                                (case t2.MaterialWeight when 0 then null else ((t1.WeighingValue-t2.MaterialWeight)/t2.MaterialWeight * 100) end) ErrorRate,
                                t1.StepNo ,t1.WeighTime,t1.ScaleNo,t1.StartTime,t1.HighSpeedTime,t1.LowSpeedTime	
                                into #t1
                                from (select * from [PMS].[dbo].[t_MFG_ZWeighingRecord]	
                                where Corp='{9}' and MachineID={8} and WorkOrderNo='{0}' and Batch={1} and IsValid=1	)  t1	
                                left join t_MFG_WorkOrderFormula t2 on t1.WorkOrderNo=t2.WorkOrderNo and t1.MaterialNo=t2.MaterialNo and t1.StepNo=t2.StepNo	
                                left join LineInventory.dbo.t_BAS_Parts t3 on t1.MaterialNo=t3.PartNo	
                                where t1.WorkOrderNo='{0}' and t1.Batch={1} and t1.IsValid=1	
                                order by t1.WeighTime,t1.StepNo,t1.MaterialNo

	                            --主磅
	                            select StepNo,MaterialNo,PartName,MaterialWeight,WeighingValue,ErrorValue,ErrorRate,op1,WeighTime,StartTime,HighSpeedTime,LowSpeedTime,dateadd(ss,isnull([HighSpeedTime],0)+isnull([LowSpeedTime],0),[StartTime]) EndTime from #t1 where ScaleNo=1
	                            union all
	                            select null,'{2}','{3}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end),null ,null ,null,null,null,null
	                            from #t1 where ScaleNo=1 group by ScaleNo

	                            --副磅
	                            union all
	                            select StepNo,MaterialNo,PartName,MaterialWeight,WeighingValue,ErrorValue,ErrorRate,op1,WeighTime,StartTime,HighSpeedTime,LowSpeedTime,dateadd(ss,isnull([HighSpeedTime],0)+isnull([LowSpeedTime],0),[StartTime]) EndTime from #t1 where ScaleNo=2
	                            union all
	                            select null,'{2}','{4}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end ),null ,null ,null,null,null,null
	                            from #t1 where ScaleNo=2 group by ScaleNo

                                --液磅
	                            union all
	                            select StepNo,MaterialNo,PartName,MaterialWeight,WeighingValue,ErrorValue,ErrorRate,op1,WeighTime,StartTime,HighSpeedTime,LowSpeedTime,dateadd(ss,isnull([HighSpeedTime],0)+isnull([LowSpeedTime],0),[StartTime]) EndTime from #t1 where ScaleNo=3
	                            union all
	                            select null,'{2}','{5}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end ),null ,null ,null,null,null,null
	                            from #t1 where ScaleNo=3 group by ScaleNo

	                            --胶料秤（胶料、小料包）
	                            union all
	                            select StepNo,MaterialNo,PartName,MaterialWeight,WeighingValue,ErrorValue,ErrorRate,op1,WeighTime,StartTime,HighSpeedTime,LowSpeedTime,dateadd(ss,isnull([HighSpeedTime],0)+isnull([LowSpeedTime],0),[StartTime]) EndTime from #t1 where ScaleNo=0
	                            union all
	                            select null,'{2}','{6}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end ),null ,null ,null,null,null,null
	                            from #t1 where ScaleNo=0 group by ScaleNo

	                            --总计
	                            union all
	                            select null,'{7}','{7}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end ),null ,null ,null,null,null,null
	                            from #t1

	                            truncate table #t1
	                            drop table #t1
                            ", pWorkOrderNo, pBatch, "Sub SUM", "Main Scale", "Sub Scale", "Liquid Scale", "Rubber Scale", "Total SUM", Common.Mtd.MachineID, Common.Mtd.BU_Code);
                    #endregion
                }
                #endregion
                // The text creates #t1 with SELECT INTO, reads it through the UNION ALL, then
                // truncates and drops it, so once the statements complete the temporary table is
                // gone and a later query on the same session can create #t1 again. In the shared
                // branch part names come from LineInventory.dbo.t_BAS_Parts instead of the local
                // parts table.
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        ///<summary>
        ///取得工單批次的機台警報記錄
        ///</summary>
        public DataTable GetAlarm(string pWorkOrderNo, int pBatch)
        {
            // Every branch below ends in its own return, so nothing after the if/else runs. The
            // four queries share the column names AlarmTime, AlarmMsg and AlarmGroup, so callers
            // get the same column set in every mode.
            try
            {
                pWorkOrderNo = EscapeSqlValue(pWorkOrderNo);
                StringBuilder sb = new StringBuilder();
                #region v1.6 不分本機與整合DB都從站台取工單號
                // Local tables: alarms come from t_SYS_AlarmLog. The shared branch further down
                // reads PMS.dbo.t_SYS_ZAlarmLog instead and adds the Corp and MachineID
                // conditions.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // With the XML word bank, the alarm group comes back as a word code and the
                    // message is returned as stored. Otherwise both are translated in SQL.
                    if (_dwx.IfUseXmlWordBank())
                    {
                        #region 取得警報記錄(XML詞庫)
                        // Group names are looked up only among word-bank rows whose WordGroup is
                        // AlarmGroup, matched by WordCode. The left join keeps alarms whose group
                        // has no entry, and their AlarmGroup then comes back null. Batch is
                        // spliced unquoted as a number.
                        sb.AppendFormat(@"
                                      select t1.[AlarmTime],t1.[AlarmMsg]     
	                                  ,t2.LanguageWordCode AlarmGroup
                                      FROM [t_SYS_AlarmLog] t1
                                      left join (select * from t_SYS_WordBank where WordGroup='AlarmGroup') t2 on t1.AlarmGroup=t2.WordCode
                                        where t1.WorkOrderNo = '{0}' and t1.Batch = {1} 
                                ", pWorkOrderNo, pBatch);
                        #endregion
                        // Returns straight away with the query's table, so the builder is never
                        // reused in this method.
                        return db.ExecuteDataTable(sb.ToString());
                    }
                    else
                    {
                        #region 取得警報記錄(上一層詞庫)
                        // The LanguageCode conditions sit in WHERE, so alarms whose message or
                        // group has no translation in the current language are left out.
                        sb.AppendFormat(@"
                                    select t1.[AlarmTime] ,t3.LanguageText AlarmMsg  ,t4.LanguageText AlarmGroup
                                    FROM [t_SYS_AlarmLog] t1
                                    left join [t_SYS_WordBank] t2 on t1.AlarmGroup=t2.AlarmGroup
	                                left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t3 on t1.AlarmMsg=t3.WordCode
	                                left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t4 on t2.LanguageWordCode = t4.WordCode
                                    where t1.WorkOrderNo = '{0}' and t1.Batch = {1} and t3.LanguageCode='{2}' and t4.LanguageCode='{2}'
                            ", pWorkOrderNo, pBatch, Common.Mtd.Language);
                        #endregion
                        // In this path the word bank is joined on its AlarmGroup column with no
                        // WordGroup condition, unlike the XML path, which matches WordCode within
                        // the AlarmGroup group. Message and group texts both come from
                        // t_SYS_MultiLanguageWords in the separate language database, filtered by
                        // Common.Mtd.Language.
                        return db.ExecuteDataTable(sb.ToString());
                    }
                }
                else
                {
                    if (_dwx.IfUseXmlWordBank())
                    {
                        #region 取得警報記錄(XML詞庫)
                        // Shared XML path: the argument order puts MachineID at {2} and Corp at
                        // {3}, so Corp is spliced as quoted text and MachineID as a bare value.
                        // The word bank is still read from the current database.
                        sb.AppendFormat(@"
                                      select t1.[AlarmTime],t1.[AlarmMsg]     
	                                  ,t2.LanguageWordCode AlarmGroup
                                      FROM [PMS].[dbo].[t_SYS_ZAlarmLog] t1
                                      left join (select * from t_SYS_WordBank where WordGroup='AlarmGroup') t2 on t1.AlarmGroup=t2.WordCode
                                        where  t1.Corp='{3}' and t1.MachineID={2} and t1.WorkOrderNo = '{0}' and t1.Batch = {1} 
                                ", pWorkOrderNo, pBatch, Common.Mtd.MachineID, Common.Mtd.BU_Code);
                        #endregion
                        return db.ExecuteDataTable(sb.ToString());
                    }
                    else
                    {
                        #region 取得警報記錄(上一層詞庫)
                        // Shared translated path: {2} is the language code used for both the
                        // message and the group, {3} is MachineID and {4} is Corp. Only the alarm
                        // log source and the site filter differ from the local translated query.
                        sb.AppendFormat(@"
                                    select t1.[AlarmTime] ,t3.LanguageText AlarmMsg  ,t4.LanguageText AlarmGroup
                                    FROM [PMS].[dbo].[t_SYS_ZAlarmLog] t1
                                    left join [t_SYS_WordBank] t2 on t1.AlarmGroup=t2.AlarmGroup
	                                left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t3 on t1.AlarmMsg=t3.WordCode
	                                left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t4 on t2.LanguageWordCode = t4.WordCode
                                    where  t1.Corp='{4}' and t1.MachineID={3} and t1.WorkOrderNo = '{0}' and t1.Batch = {1} and t3.LanguageCode='{2}' and t4.LanguageCode='{2}'
                            ", pWorkOrderNo, pBatch, Common.Mtd.Language, Common.Mtd.MachineID, Common.Mtd.BU_Code);
                        #endregion
                        return db.ExecuteDataTable(sb.ToString());
                    }
                }
                #endregion
            }
            catch
            {
                throw;
            }
        }

        ///<summary>
        ///取得工單批次的製程參數列表 v1.4.0.7循環水塔改上一層詞庫
        ///</summary>
        public DataTable GetProcess(string pWorkOrderNo, int pBatch)
        {
            // The XML path runs three queries in order, the attribute rows, the group B condition
            // table and the per-step label list, and returns its own table. The other path runs
            // one query and falls through to the shared return at the end.
            try
            {
                pWorkOrderNo = EscapeSqlValue(pWorkOrderNo);
                // dtRetval stays null until one of the paths assigns it: the XML path fills a
                // table it builds itself, and the other path takes the table from ExecuteDataTable
                // as it is.
                DataTable dtRetval = null;
                StringBuilder sb = new StringBuilder();
                #region v1.6 不分本機與整合DB都從站台取工單號
                // The XML word-bank path builds a pivoted table in code, one row per process step.
                // The other path returns the raw attribute rows, already translated by the
                // database join. Callers get different shapes depending on the setting.
                if (_dwx.IfUseXmlWordBank())
                {
                    #region 詞庫是XML，使用V1.4.0.7目前邏輯
                    // The group letter is spliced into ConfigGroup='{2}', or {4} in the shared
                    // text, so only attribute rows whose ProcessType maps to a group A config row
                    // are read. Because the ConfigGroup test sits in WHERE, rows with no config
                    // match drop out despite the left join.
                    string strProcessType = "A";
                    if (!Common.Mtd.IntegratedDbMode)
                    {
                        // #t1 holds every attribute row of the batch for config group A. The
                        // second SELECT keeps only rows whose AttributeTime equals the latest time
                        // of some (ProcessSN, AttributeGroup, AttributeID) group. This is how
                        // repeated recordings of the same attribute are reduced. Rows come back
                        // ordered by ProcessSN, which the grouping below relies on.
                        sb.AppendFormat(@"
                                      select t1.ProcessType,t2.LanguageWordCode ProcessTypeName
                                          ,[ProcessSN]
                                          ,[AttributeGroup]
                                          ,[AttributeID]
                                          --,[AttributeName]
                                          ,[AttributeValue]
                                          ,[AttributeTime] into #t1
                                      from [t_MFG_ProcessTypeRecord] t1
                                      left join [t_MFG_ProcessConfig] t2 on t1.ProcessType = t2.ConfigSN
                                      where t2.ConfigGroup='{2}'
                                      and WorkOrderNo='{0}' and Batch={1}
                                      order by ProcessSN

                                      select * from #t1 where AttributeTime in (select max(AttributeTime) from #t1 group by ProcessSN,AttributeGroup,AttributeID having count(*)>0) 
                                      -- and AttributeGroup = 'ProcessTime' 
                                      order by ProcessSN

                                      truncate table #t1
                                      drop table #t1
                                    ", pWorkOrderNo, pBatch, strProcessType);
                    }
                    else
                    {
                        // Shared version of the same two statements: Corp is {2}, MachineID {3}
                        // and the group letter {4}. The config table is still read from the
                        // current database.
                        sb.AppendFormat(@"
                                      select t1.ProcessType,t2.LanguageWordCode ProcessTypeName
                                          ,[ProcessSN]
                                          ,[AttributeGroup]
                                          ,[AttributeID]
                                          --,[AttributeName]
                                          ,[AttributeValue]
                                          ,[AttributeTime] into #t1
                                      from PMS.dbo.[t_MFG_ProcessTypeRecord] t1
                                      left join [t_MFG_ProcessConfig] t2 on t1.ProcessType = t2.ConfigSN
                                      where t1.Corp='{2}' and  t1.MachineID={3} and t2.ConfigGroup='{4}'
                                      and WorkOrderNo='{0}' and Batch={1}
                                      order by ProcessSN

                                      select * from #t1 where AttributeTime in (select max(AttributeTime) from #t1 group by ProcessSN,AttributeGroup,AttributeID having count(*)>0) 
                                      -- and AttributeGroup = 'ProcessTime' 
                                      order by ProcessSN

                                      truncate table #t1
                                      drop table #t1
                                    ", pWorkOrderNo, pBatch, Common.Mtd.BU_Code, Common.Mtd.MachineID, strProcessType);
                    }
                    // dtWOProcess holds the latest-time rows for the batch. Its ProcessType,
                    // ProcessSN and AttributeTime cells are read with Field<int> and
                    // Field<DateTime> below, which throw on DBNull, so those columns must be
                    // filled in every row that comes back.
                    DataTable dtWOProcess = db.ExecuteDataTable(sb.ToString());
                    // Columns added by name only default to the string type, so every output
                    // value, including UseTime and ProcessSN, is stored as text.
                    dtRetval = new DataTable();
                    dtRetval.Columns.Add("ProcessType");
                    dtRetval.Columns.Add("ProcessTypeName");
                    dtRetval.Columns.Add("StartTime");
                    dtRetval.Columns.Add("FinishTime");
                    dtRetval.Columns.Add("UseTime");
                    dtRetval.Columns.Add("Current_SetValue");
                    dtRetval.Columns.Add("Current_ActualValue");
                    dtRetval.Columns.Add("Power_SetValue");
                    dtRetval.Columns.Add("Power_ActualValue");
                    dtRetval.Columns.Add("Pressure_SetValue");
                    dtRetval.Columns.Add("Pressure_ActualValue");
                    dtRetval.Columns.Add("Speed_SetValue");
                    dtRetval.Columns.Add("Speed_ActualValue");
                    dtRetval.Columns.Add("Time_SetValue");
                    dtRetval.Columns.Add("Time_ActualValue");
                    dtRetval.Columns.Add("Temperature_SetValue");
                    dtRetval.Columns.Add("Temperature_ActualValue");
                    dtRetval.Columns.Add("TippingBucketTime_SetValue");
                    dtRetval.Columns.Add("TippingBucketTime_ActualValue");
                    dtRetval.Columns.Add("UpTime_SetValue");
                    dtRetval.Columns.Add("UpTime_ActualValue");
                    dtRetval.Columns.Add("DownTime_SetValue");
                    dtRetval.Columns.Add("DownTime_ActualValue");
                    dtRetval.Columns.Add("DischargingTime_Start");
                    dtRetval.Columns.Add("DischargingTime_End");
                    dtRetval.Columns.Add("Condition");
                    // ProcessSN is kept as text so the label pass at the end can compare it with
                    // SN by string, e.g. ProcessSN 4 matches an SN stored as 4.
                    dtRetval.Columns.Add("ProcessSN");
                    // Produces one output row per ProcessSN. Within each attribute group the
                    // ForEach assigns in sequence, so if duplicates survive the SQL filter, the
                    // last row seen wins. An attribute that never appears leaves an empty string,
                    // not null.
                    dtWOProcess.AsEnumerable()
                            .Select(p => new
                            {
                                ProcessType = p.Field<int>("ProcessType"),
                                ProcessTypeName = p.Field<string>("ProcessTypeName"),
                                AttributeGroup = p.Field<string>("AttributeGroup"),
                                AttributeID = p.Field<string>("AttributeID"),
                                AttributeValue = p.Field<string>("AttributeValue"),
                                AttributeTime = p.Field<DateTime>("AttributeTime"),
                                ProcessSN = p.Field<int>("ProcessSN")
                            })
                            .OrderBy(p => p.ProcessSN)
                            .GroupBy(l => l.ProcessSN)
                            .Select(g => g).ToList()
                            .ForEach(q =>
                            {
                                // Splits one step's rows by AttributeGroup; the switch below reads
                                // each group once, and groups it does not name are ignored.
                                var AttributeGroupList = q.GroupBy(p => p.AttributeGroup).Select(g => g);
                                // Every row in a ProcessSN group is taken to share the same
                                // ProcessType and name, so the first row supplies them.
                                string ProcessType = q.First().ProcessType.ToString();
                                string ProcessTypeName = q.First().ProcessTypeName;
                                // Start and end are kept as strings from DateTime.ToString in the
                                // current culture and later parsed back with DateTime.Parse in the
                                // same culture. That default format has no fractional seconds, so
                                // the duration is computed from whole-second times.
                                string startTime = "";
                                string finishTime = "";
                                string useTime = "";
                                string Current_SetValue = "", Current_ActualValue = "";
                                string Power_SetValue = "", Power_ActualValue = "";
                                string Pressure_SetValue = "", Pressure_ActualValue = "";
                                string Speed_SetValue = "", Speed_ActualValue = "";
                                string Time_SetValue = "", Time_ActualValue = "";
                                string Temperature_SetValue = "", Temperature_ActualValue = "";
                                string TippingBucketTime_SetValue = "", TippingBucketTime_ActualValue = "";
                                string UpTime_SetValue = "", UpTime_ActualValue = "";
                                string DownTime_SetValue = "", DownTime_ActualValue = "";
                                string DischargingTime_Start = "", DischargingTime_End = "";
                                string condition = "";
                                // Only the attribute groups named in the switch fill a variable;
                                // every other variable keeps its empty default and reaches the
                                // output row as an empty string.
                                AttributeGroupList.ToList().ForEach(p =>
                                {
                                    switch (p.First().AttributeGroup)
                                    {
                                        case "ProcessTime":
                                            p.ToList().ForEach(pp =>
                                            {
                                                // Start and End take AttributeTime, the time the row
                                                // was recorded, not AttributeValue; any other
                                                // AttributeID in this group is ignored.
                                                if (pp.AttributeID == "Start") startTime = pp.AttributeTime.ToString();
                                                else if (pp.AttributeID == "End") finishTime = pp.AttributeTime.ToString();
                                            });
                                            // A duration is produced only when both Start and End
                                            // were found. Otherwise UseTime stays empty.
                                            if (!string.IsNullOrWhiteSpace(startTime) && !string.IsNullOrWhiteSpace(finishTime))
                                            {
                                                // Days are not part of this formula: a span of 1 day
                                                // and 5 seconds gives 5, whereas GetBatchInfo adds
                                                // 86400 for each day. A finish before the start
                                                // gives a negative count, e.g. -00:00:10 gives -10.
                                                TimeSpan ts = DateTime.Parse(finishTime) - DateTime.Parse(startTime);
                                                // Builds whole seconds from the time part. Example:
                                                // 01:02:03 gives 3600 + 120 + 3 = 3723.
                                                useTime = ((ts.Hours * 3600) + (ts.Minutes * 60) + ts.Seconds).ToString();
                                            }
                                            break;
                                        case "Current":
                                            p.ToList().ForEach(pp =>
                                            {
                                                // Setting fills the set column and Actual the actual
                                                // column, and any other AttributeID in this group is
                                                // ignored. The Power, Pressure, Speed, Time,
                                                // Temperature, TippingBucketTime, UpTime and
                                                // DownTime cases below use the same pairing.
                                                if (pp.AttributeID == "Setting") Current_SetValue = pp.AttributeValue;
                                                else if (pp.AttributeID == "Actual") Current_ActualValue = pp.AttributeValue;
                                            });
                                            break;
                                        case "Power":
                                            p.ToList().ForEach(pp =>
                                            {
                                                if (pp.AttributeID == "Setting") Power_SetValue = pp.AttributeValue;
                                                else if (pp.AttributeID == "Actual") Power_ActualValue = pp.AttributeValue;
                                            });
                                            break;
                                        case "Pressure":
                                            p.ToList().ForEach(pp =>
                                            {
                                                if (pp.AttributeID == "Setting") Pressure_SetValue = pp.AttributeValue;
                                                else if (pp.AttributeID == "Actual") Pressure_ActualValue = pp.AttributeValue;
                                            });
                                            break;
                                        case "Speed":
                                            p.ToList().ForEach(pp =>
                                            {
                                                if (pp.AttributeID == "Setting") Speed_SetValue = pp.AttributeValue;
                                                else if (pp.AttributeID == "Actual") Speed_ActualValue = pp.AttributeValue;
                                            });
                                            break;
                                        case "Time":
                                            p.ToList().ForEach(pp =>
                                            {
                                                if (pp.AttributeID == "Setting") Time_SetValue = pp.AttributeValue;
                                                else if (pp.AttributeID == "Actual") Time_ActualValue = pp.AttributeValue;
                                            });
                                            break;
                                        case "Temperature":
                                            p.ToList().ForEach(pp =>
                                            {
                                                if (pp.AttributeID == "Setting") Temperature_SetValue = pp.AttributeValue;
                                                else if (pp.AttributeID == "Actual") Temperature_ActualValue = pp.AttributeValue;
                                            });
                                            break;
                                        case "TippingBucketTime":
                                            p.ToList().ForEach(pp =>
                                            {
                                                if (pp.AttributeID == "Setting") TippingBucketTime_SetValue = pp.AttributeValue;
                                                else if (pp.AttributeID == "Actual") TippingBucketTime_ActualValue = pp.AttributeValue;
                                            });
                                            break;
                                        case "UpTime":
                                            p.ToList().ForEach(pp =>
                                            {
                                                if (pp.AttributeID == "Setting") UpTime_SetValue = pp.AttributeValue;
                                                else if (pp.AttributeID == "Actual") UpTime_ActualValue = pp.AttributeValue;
                                            });
                                            break;
                                        case "DownTime":
                                            p.ToList().ForEach(pp =>
                                            {
                                                if (pp.AttributeID == "Setting") DownTime_SetValue = pp.AttributeValue;
                                                else if (pp.AttributeID == "Actual") DownTime_ActualValue = pp.AttributeValue;
                                            });
                                            break;
                                        case "DischargingTime":
                                            p.ToList().ForEach(pp =>
                                            {
                                                // DischargingTime uses the Start and End IDs and
                                                // takes AttributeValue, so these columns hold
                                                // whatever text the record stored, not the time the
                                                // row was recorded.
                                                if (pp.AttributeID == "Start") DischargingTime_Start = pp.AttributeValue;
                                                else if (pp.AttributeID == "End") DischargingTime_End = pp.AttributeValue;
                                            });
                                            break;
                                        case "Condition":
                                            p.ToList().ForEach(pp =>
                                            {
                                                // Only the Setting ID is read for a condition. Its
                                                // value is a ConfigSN that is resolved against
                                                // config group B after all output rows are built.
                                                if (pp.AttributeID == "Setting") condition = pp.AttributeValue;
                                            });
                                            // A missing condition becomes "0" so the later filter
                                            // reads ConfigSN=0 and stays a valid DataTable
                                            // expression.
                                            if (string.IsNullOrWhiteSpace(condition)) condition = "0";
                                            break;
                                    }
                                });
                                // Values are added by position, so their order must match the
                                // Columns.Add list above exactly.
                                dtRetval.Rows.Add(ProcessType, ProcessTypeName, startTime, finishTime, useTime,
                                                Current_SetValue, Current_ActualValue, Power_SetValue, Power_ActualValue,
                                                Pressure_SetValue, Pressure_ActualValue, Speed_SetValue, Speed_ActualValue,
                                                Time_SetValue, Time_ActualValue, Temperature_SetValue, Temperature_ActualValue,
                                                TippingBucketTime_SetValue, TippingBucketTime_ActualValue,
                                                UpTime_SetValue, UpTime_ActualValue, DownTime_SetValue, DownTime_ActualValue,
                                                DischargingTime_Start, DischargingTime_End, condition,
                                                 q.First().ProcessSN.ToString());
                            });
                    // Clears the attribute query so the next statement is not appended to it; the
                    // same builder is reused for each later query.
                    sb.Clear();
                    sb.Append(@"
    SELECT [ConfigSN]   ,[LanguageWordCode]
    FROM [t_MFG_ProcessConfig]
    where ConfigGroup='B'
");
                    // The group B table is read once and searched in memory for every output row.
                    // Values are compared as strings, e.g. a Condition of 3 matches a ConfigSN of
                    // 3.
                    DataTable dt_Condition = db.ExecuteDataTable(sb.ToString());
                    foreach (DataRow dr in dtRetval.Rows)
                    {
                        // Condition holds a ConfigSN from config group B. It is replaced by that
                        // row's word code, or blanked when no row matches.
                        DataRow[] rows = dt_Condition.AsEnumerable().Where(c => c["ConfigSN"].ToString() == dr["Condition"].ToString()).ToArray();
                        // When ConfigSN holds the same value more than once, the first row
                        // returned wins. A Condition of "0", set above for steps without one, is
                        // blanked unless a group B row has ConfigSN 0.
                        if (rows.Length > 0)
                        {
                            dr["Condition"] = rows[0]["LanguageWordCode"].ToString();
                        }
                        else dr["Condition"] = ""; //原先是顯示"投粉等待"，後來決議，並非製程的必要attribute，因此不顯示。
                    }
                    #region v1.5.1.0 出入白(去除外添加)
                    //v1.4.0.2 製程表格上方增加三白表
                    sb.Clear();
                    // Fetches per-step extra labels for the whole work order. It is not limited by
                    // batch, and PlatformID 0 means no label.
                    sb.AppendFormat(@"
      select SN,t2.LanguageWordCode from [t_MFG_WorkOrderProcess] t1
        left join [t_MFG_ProcessConfig] t2 
        on t1.PlatformID = t2.id
        where WorkOrderNo='{0}' and PlatformID != 0
", pWorkOrderNo);
                    // Sorted by SN so the first match for a step is the lowest SN entry.
                    var processTexts = db.ExecuteDataTable(sb.ToString()).AsEnumerable()
                        .OrderBy(p => p.Field<int>("SN"))
                        .Select(p => new { SN = p.Field<int>("SN"), LanguageText = p.Field<string>("LanguageWordCode") }); //v1.3.6
                    // The labels are copied into a two-column string table, SN and LanguageText,
                    // which the nested loop reads by column name. In this path LanguageText holds
                    // the word code itself, not translated text.
                    DataTable dtWOProcessText = new DataTable();
                    dtWOProcessText.Columns.Add("SN");
                    dtWOProcessText.Columns.Add("LanguageText");
                    processTexts.ToList().ForEach(q =>
                    {
                        dtWOProcessText.Rows.Add(q.SN, q.LanguageText);
                    });
                    // Each output row scans the whole label table, and the break stops at the
                    // first SN match, so a step gets at most one label appended.
                    foreach (DataRow dr in dtRetval.Rows)
                    {
                        foreach (DataRow drm in dtWOProcessText.Rows)
                        {
                            // Matching is by the text of ProcessSN against SN. Only the first
                            // match is appended, giving for example Name_Text.
                            if (dr["ProcessSN"].ToString() == drm["SN"].ToString())
                            {
                                dr["ProcessTypeName"] = dr["ProcessTypeName"].ToString() + "_" + drm["LanguageText"].ToString();
                                break;
                            }
                        }
                    }
                    #endregion
                    #endregion
                    // Returns the pivot here, so the single-query code after the if/else runs only
                    // for the translated path.
                    return dtRetval;
                }
                else
                {
                    // Translated path: one statement with no temporary table and no latest-time
                    // filter, so every recorded attribute row of the batch comes back, including
                    // repeats. ProcessTypeName here is text from the language table, not a word
                    // code.
                    if (!Common.Mtd.IntegratedDbMode)
                    {
                        // The inner filter on t3.LanguageCode drops any step that has no
                        // translation in the current language.
                        sb.AppendFormat(@"
                                  select t1.ProcessType,t3.LanguageText ProcessTypeName
                                  ,[ProcessSN]
                                  ,[AttributeGroup]
                                  ,[AttributeID]
                                  --,[AttributeName]
                                  ,[AttributeValue]
                                  ,[AttributeTime]
                              from [t_MFG_ProcessTypeRecord] t1
                              left join [t_MFG_ProcessConfig] t2 on t1.ProcessType = t2.ConfigSN
                              left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t3 on t2.LanguageWordCode=t3.WordCode
                              where t2.ConfigGroup='A' and t3.LanguageCode='{0}'
                              and WorkOrderNo='{1}' and Batch={2}
                              order by ProcessSN
                            ", Common.Mtd.Language, pWorkOrderNo, pBatch);
                    }
                    else
                    {
                        // Shared variant: the language is {0}, order {1}, batch {2}, Corp {3} and
                        // MachineID {4}.
                        sb.AppendFormat(@"
                                  select t1.ProcessType,t3.LanguageText ProcessTypeName
                                  ,[ProcessSN]
                                  ,[AttributeGroup]
                                  ,[AttributeID]
                                  --,[AttributeName]
                                  ,[AttributeValue]
                                  ,[AttributeTime]
                              from PMS.dbo.[t_MFG_ProcessTypeRecord] t1
                              left join [t_MFG_ProcessConfig] t2 on t1.ProcessType = t2.ConfigSN
                              left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t3 on t2.LanguageWordCode=t3.WordCode
                              where t1.Corp='{3}' and t1.MachineID={4} and t2.ConfigGroup='A' and t3.LanguageCode='{0}'
                              and WorkOrderNo='{1}' and Batch={2}
                              order by ProcessSN
                            ", Common.Mtd.Language, pWorkOrderNo, pBatch, Common.Mtd.BU_Code, Common.Mtd.MachineID);
                    }
                }
                #endregion
                // Only the translated path reaches here; the columns come straight from the query:
                // ProcessType, ProcessTypeName, ProcessSN, AttributeGroup, AttributeID,
                // AttributeValue and AttributeTime.
                dtRetval = db.ExecuteDataTable(sb.ToString());
                return dtRetval;
            }
            catch
            {
                throw;
            }
        }
        ///<summary>
        ///取得工單批次的高速混煉製程參數列表 v1.4.0.7循環水塔改上一層詞庫
        ///</summary>
        public DataTable GetHighProcess(string pWorkOrderNo, int pBatch)
        {
            // Unlike GetProcess, no word-bank check is made: this method always pivots, always
            // leaves ProcessTypeName as a word code with the label appended, and always runs the
            // same three queries.
            try
            {
                pWorkOrderNo = EscapeSqlValue(pWorkOrderNo);
                DataTable dtRetval = null;
                StringBuilder sb = new StringBuilder();
                #region v1.6 不分本機與整合DB都從站台取工單號
                string strProcessType = "H";
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // Same pivot source as GetProcess, but for config group H, and only process
                    // types below 26.
                    sb.AppendFormat(@"
                                      select t1.ProcessType,t2.LanguageWordCode ProcessTypeName
                                          ,[ProcessSN]
                                          ,[AttributeGroup]
                                          ,[AttributeID]
                                          --,[AttributeName]
                                          ,[AttributeValue]
                                          ,[AttributeTime] into #t1
                                      from [t_MFG_ProcessTypeRecord] t1
                                      left join [t_MFG_ProcessConfig] t2 on t1.ProcessType = t2.ConfigSN
                                      where t2.ConfigGroup='{2}'
                                      and WorkOrderNo='{0}' and Batch={1}
                                      and t1.ProcessType < 26
                                      order by ProcessSN

                                      select * from #t1 where AttributeTime in (select max(AttributeTime) from #t1 group by ProcessSN,AttributeGroup,AttributeID having count(*)>0) 
                                      -- and AttributeGroup = 'ProcessTime' 
                                      order by ProcessSN

                                      truncate table #t1
                                      drop table #t1
                                    ", pWorkOrderNo, pBatch, strProcessType);
                }
                else
                {
                    // Shared variant: Corp {2}, MachineID {3} and the group letter {4}, with the
                    // same ProcessType below 26 limit as the local text.
                    sb.AppendFormat(@"
                                      select t1.ProcessType,t2.LanguageWordCode ProcessTypeName
                                          ,[ProcessSN]
                                          ,[AttributeGroup]
                                          ,[AttributeID]
                                          --,[AttributeName]
                                          ,[AttributeValue]
                                          ,[AttributeTime] into #t1
                                      from PMS.dbo.[t_MFG_ProcessTypeRecord] t1
                                      left join [t_MFG_ProcessConfig] t2 on t1.ProcessType = t2.ConfigSN
                                      where t1.Corp='{2}' and  t1.MachineID={3} and t2.ConfigGroup='{4}'
                                      and WorkOrderNo='{0}' and Batch={1}
                                      and t1.ProcessType < 26
                                      order by ProcessSN

                                      select * from #t1 where AttributeTime in (select max(AttributeTime) from #t1 group by ProcessSN,AttributeGroup,AttributeID having count(*)>0) 
                                      -- and AttributeGroup = 'ProcessTime' 
                                      order by ProcessSN

                                      truncate table #t1
                                      drop table #t1
                                    ", pWorkOrderNo, pBatch, Common.Mtd.BU_Code, Common.Mtd.MachineID, strProcessType);
                }
                // ProcessType, ProcessSN and AttributeTime must be filled here too, because the
                // projection below reads them as int and DateTime.
                DataTable dtWOProcess = db.ExecuteDataTable(sb.ToString());
                // Thirteen columns, all text by default: the five timing columns, three set and
                // actual pairs, Condition and ProcessSN.
                dtRetval = new DataTable();
                dtRetval.Columns.Add("ProcessType");
                dtRetval.Columns.Add("ProcessTypeName");
                dtRetval.Columns.Add("StartTime");
                dtRetval.Columns.Add("FinishTime");
                dtRetval.Columns.Add("UseTime");
                dtRetval.Columns.Add("Current_SetValue");
                dtRetval.Columns.Add("Current_ActualValue");
                dtRetval.Columns.Add("Time_SetValue");
                dtRetval.Columns.Add("Time_ActualValue");
                dtRetval.Columns.Add("Temperature_SetValue");
                dtRetval.Columns.Add("Temperature_ActualValue");
                dtRetval.Columns.Add("Condition");
                dtRetval.Columns.Add("ProcessSN");
                // One output row per ProcessSN, holding only current, time, temperature and
                // condition. Repeated attributes are resolved with the last one winning.
                dtWOProcess.AsEnumerable()
                        .Select(p => new
                        {
                            ProcessType = p.Field<int>("ProcessType"),
                            ProcessTypeName = p.Field<string>("ProcessTypeName"),
                            AttributeGroup = p.Field<string>("AttributeGroup"),
                            AttributeID = p.Field<string>("AttributeID"),
                            AttributeValue = p.Field<string>("AttributeValue"),
                            AttributeTime = p.Field<DateTime>("AttributeTime"),
                            ProcessSN = p.Field<int>("ProcessSN")
                        })
                        .OrderBy(p => p.ProcessSN)
                        .GroupBy(l => l.ProcessSN)
                        .Select(g => g).ToList()
                        .ForEach(q =>
                        {
                            var AttributeGroupList = q.GroupBy(p => p.AttributeGroup).Select(g => g);
                            string ProcessType = q.First().ProcessType.ToString();
                            string ProcessTypeName = q.First().ProcessTypeName;
                            string startTime = "";
                            string finishTime = "";
                            string useTime = "";
                            string Current_SetValue = "", Current_ActualValue = "";
                            string Time_SetValue = "", Time_ActualValue = "";
                            string Temperature_SetValue = "", Temperature_ActualValue = "";
                            // Unlike GetProcess, a step without a Condition setting keeps an empty
                            // string rather than "0". The lookup below then compares that empty
                            // string with each ConfigSN and blanks the column when nothing equals
                            // it.
                            string condition = "";
                            AttributeGroupList.ToList().ForEach(p =>
                            {
                                switch (p.First().AttributeGroup)
                                {
                                    case "ProcessTime":
                                        p.ToList().ForEach(pp =>
                                        {
                                            // Start and End take AttributeTime and round-trip it
                                            // through current-culture text, as in GetProcess, so
                                            // fractional seconds are lost before the duration is
                                            // taken.
                                            if (pp.AttributeID == "Start") startTime = pp.AttributeTime.ToString();
                                            else if (pp.AttributeID == "End") finishTime = pp.AttributeTime.ToString();
                                        });
                                        if (!string.IsNullOrWhiteSpace(startTime) && !string.IsNullOrWhiteSpace(finishTime))
                                        {
                                            // Days are left out as in GetProcess, e.g. 1 day
                                            // 00:00:05 gives 5.
                                            TimeSpan ts = DateTime.Parse(finishTime) - DateTime.Parse(startTime);
                                            // Uses the same seconds formula as GetProcess.
                                            // Example: 00:05:07 gives 307.
                                            useTime = ((ts.Hours * 3600) + (ts.Minutes * 60) + ts.Seconds).ToString();
                                        }
                                        break;
                                    case "Current":
                                        p.ToList().ForEach(pp =>
                                        {
                                            // Only Current, Time, Temperature, ProcessTime and
                                            // Condition have cases here; rows of the Power,
                                            // Pressure, Speed and other GetProcess groups are read
                                            // and then ignored.
                                            if (pp.AttributeID == "Setting") Current_SetValue = pp.AttributeValue;
                                            else if (pp.AttributeID == "Actual") Current_ActualValue = pp.AttributeValue;
                                        });
                                        break;
                                    case "Time":
                                        p.ToList().ForEach(pp =>
                                        {
                                            if (pp.AttributeID == "Setting") Time_SetValue = pp.AttributeValue;
                                            else if (pp.AttributeID == "Actual") Time_ActualValue = pp.AttributeValue;
                                        });
                                        break;
                                    case "Temperature":
                                        p.ToList().ForEach(pp =>
                                        {
                                            if (pp.AttributeID == "Setting") Temperature_SetValue = pp.AttributeValue;
                                            else if (pp.AttributeID == "Actual") Temperature_ActualValue = pp.AttributeValue;
                                        });
                                        break;
                                    case "Condition":
                                        p.ToList().ForEach(pp =>
                                        {
                                            if (pp.AttributeID == "Setting") condition = pp.AttributeValue;
                                        });
                                        break;
                                }
                            });
                            // The positional order must match the column list above.
                            dtRetval.Rows.Add(ProcessType, ProcessTypeName, startTime, finishTime, useTime,
                                             Current_SetValue, Current_ActualValue, Time_SetValue, Time_ActualValue,
                                             Temperature_SetValue, Temperature_ActualValue, condition,
                                             q.First().ProcessSN.ToString());
                        });
                // Reuses the builder for the group B condition lookup.
                sb.Clear();
                sb.Append(@"
    SELECT [ConfigSN]   ,[LanguageWordCode]
    FROM [t_MFG_ProcessConfig]
    where ConfigGroup='B'
");
                // Read once and matched per output row by string comparison of ConfigSN with
                // Condition.
                DataTable dt_Condition = db.ExecuteDataTable(sb.ToString());
                foreach (DataRow dr in dtRetval.Rows)
                {
                    // Condition is looked up as a group B ConfigSN, and unmatched values are
                    // blanked.
                    DataRow[] rows = dt_Condition.AsEnumerable().Where(c => c["ConfigSN"].ToString() == dr["Condition"].ToString()).ToArray();
                    if (rows.Length > 0)
                    {
                        // The first matching config row supplies the word code that replaces the
                        // ConfigSN.
                        dr["Condition"] = rows[0]["LanguageWordCode"].ToString();
                    }
                    else dr["Condition"] = ""; //原先是顯示"投粉等待"，後來決議，並非製程的必要attribute，因此不顯示。
                }
                #region v1.5.1.0 出入白(去除外添加)
                //v1.4.0.2 製程表格上方增加三白表
                sb.Clear();
                // The label query filters only by order number and PlatformID, not by batch, Corp
                // or MachineID, in both database modes.
                sb.AppendFormat(@"
      select SN,t2.LanguageWordCode from [t_MFG_WorkOrderProcess] t1
        left join [t_MFG_ProcessConfig] t2 
        on t1.PlatformID = t2.id
        where WorkOrderNo='{0}' and PlatformID != 0
", pWorkOrderNo);
                // Sorted by SN so that, when one SN has several labels, the loop below appends the
                // one that comes first. The label is the raw LanguageWordCode.
                var processTexts = db.ExecuteDataTable(sb.ToString()).AsEnumerable()
                    .OrderBy(p => p.Field<int>("SN"))
                    .Select(p => new { SN = p.Field<int>("SN"), LanguageText = p.Field<string>("LanguageWordCode") }); //v1.3.6
                DataTable dtWOProcessText = new DataTable();
                dtWOProcessText.Columns.Add("SN");
                dtWOProcessText.Columns.Add("LanguageText");
                processTexts.ToList().ForEach(q =>
                {
                    dtWOProcessText.Rows.Add(q.SN, q.LanguageText);
                });
                // Appends the first label whose SN equals the row's ProcessSN, e.g. step 4 named
                // by code X with label Y becomes X_Y.
                foreach (DataRow dr in dtRetval.Rows)
                {
                    foreach (DataRow drm in dtWOProcessText.Rows)
                    {
                        if (dr["ProcessSN"].ToString() == drm["SN"].ToString())
                        {
                            dr["ProcessTypeName"] = dr["ProcessTypeName"].ToString() + "_" + drm["LanguageText"].ToString();
                            break;
                        }
                    }
                }
                #endregion
                #endregion
                // Every row has been pivoted, its condition resolved and its label appended before
                // it is returned.
                return dtRetval;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns everything through ref parameters. Times are strings in the current culture's
        /// format, and durations are in whole seconds. Each value keeps its reset default when its
        /// query finds nothing.
        /// </summary>
        public void GetBatchInfo(string pWorkOrderNo, int pBatch
            , ref string pStartTime, ref string pFinishTime, ref int pUseTime, ref int pMixTime, ref string pActualTotalWeight)
        {
            // The queries run in sequence: batch start, batch end, mixing start then mixing end,
            // and the total weight. The mixing end query runs only after a mixing start is found.
            try
            {
                pWorkOrderNo = EscapeSqlValue(pWorkOrderNo);
                // Resets all outputs first, so stale caller values never survive a missing record.
                pStartTime = "";
                pFinishTime = "";
                pUseTime = 0;
                pMixTime = 0;
                pActualTotalWeight = "0";
                // These hold the parsed bounds; pUseTime is computed only when both become
                // non-null, so a batch with a start but no end reports its start time and a zero
                // duration.
                DateTime? _startTime = null;
                DateTime? _finishTime = null;
                StringBuilder sb = new StringBuilder();
                #region 查出工單批次何時開始-查t_MFG_BatchInfo
                sb.Clear();
                #region v1.6 不分本機與整合DB都從站台取工單號
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // The base text ends without ORDER BY so the optional ProcessType exclusion
                    // can be appended before it. Appending the ORDER BY first would place the
                    // exclusion after it and the statement would not parse.
                    sb.AppendFormat(@"
                                SELECT top(1) [AttributeTime]
                                FROM [t_MFG_ProcessTypeRecord]
                                where  WorkOrderNo='{0}' and Batch={1}
                                and AttributeGroup='ProcessTime' and AttributeID='Start'                                  
                                ", pWorkOrderNo, pBatch);
                    if (Common.Mtd.UseHighMixerControl)
                    {
                        //不論是否為預定義製程都要排除，因為預定義製程開始結束紀錄流程為：先開結束才開開始，開始時間會先記到預定義製程的開始，
                        //這造成工單查詢的 撈起始時間與結束時間 時發生錯誤
                        sb.AppendLine(" and ProcessType not in (select ConfigSN from t_MFG_ProcessConfig where ConfigGroup='H' and ConfigCode in ('L0','L1'))");
                    }
                    // TOP 1 with this order picks the latest Start of the lowest ProcessSN, which
                    // is the first step of the batch.
                    sb.AppendLine("  order by ProcessSN,AttributeTime desc");
                }
                else
                {
                    // Shared version with Corp and MachineID; the same exclusion and ordering are
                    // appended after it in the same order.
                    sb.AppendFormat(@"
                                SELECT top(1) [AttributeTime]
                                FROM PMS.dbo.[t_MFG_ProcessTypeRecord]
                                where Corp='{2}' and MachineID={3} and  WorkOrderNo='{0}' and Batch={1}
                                and AttributeGroup='ProcessTime' and AttributeID='Start'
                                ", pWorkOrderNo, pBatch, Common.Mtd.BU_Code, Common.Mtd.MachineID);
                    if (Common.Mtd.UseHighMixerControl)
                    {
                        //不論是否為預定義製程都要排除，因為預定義製程開始結束紀錄流程為：先開結束才開開始，開始時間會先記到預定義製程的開始，
                        //這造成工單查詢的 撈起始時間與結束時間 時發生錯誤
                        sb.AppendLine(" and ProcessType not in (select ConfigSN from t_MFG_ProcessConfig where ConfigGroup='H' and ConfigCode in ('L0','L1'))");
                    }
                    sb.AppendLine(" order by ProcessSN,AttributeTime desc");
                }
                #endregion
                // dt is reused for the start, end and mixing-start results.
                DataTable dt = db.ExecuteDataTable(sb.ToString());
                // If no rows come back, pStartTime stays empty and no duration is computed.
                if (dt != null && dt.Rows.Count >= 1)
                {
                    // The cell is turned into text and parsed with DateTime.Parse in the current
                    // culture; pStartTime is then the default ToString of that value, without
                    // fractional seconds.
                    _startTime = DateTime.Parse(dt.Rows[0]["AttributeTime"].ToString());
                    pStartTime = _startTime.Value.ToString();
                }
                #endregion
                #region 查出工單批次結束時間 由下到上找結束(query t_MFG_ProcessTypeRecord t_MFG_WeightingRecord)
                sb.Clear();
                #region v1.6 不分本機與整合DB都從站台取工單號
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // Mirrors the start query but asks for End rows; the exclusion must again come
                    // before ORDER BY.
                    sb.AppendFormat(@"
                                SELECT top(1) [AttributeTime]
                                FROM [t_MFG_ProcessTypeRecord]
                                where  WorkOrderNo='{0}' and Batch={1}
                                and AttributeGroup='ProcessTime' and AttributeID='End'
                                ", pWorkOrderNo, pBatch);
                    if (Common.Mtd.UseHighMixerControl)
                    {
                        //不論是否為預定義製程都要排除，因為預定義製程開始結束紀錄流程為：先開結束才開開始，開始時間會先記到預定義製程的開始，
                        //這造成工單查詢的 撈起始時間與結束時間 時發生錯誤
                        sb.AppendLine(" and ProcessType not in (select ConfigSN from t_MFG_ProcessConfig where ConfigGroup='H' and ConfigCode in ('L0','L1'))");
                    }
                    // Descending ProcessSN picks the End of the last step of the batch.
                    sb.AppendLine(" order by ProcessSN desc,AttributeTime desc");
                }
                else
                {
                    sb.AppendFormat(@"
                                SELECT top(1) [AttributeTime]
                                FROM [PMS].[dbo].[t_MFG_ProcessTypeRecord]
                                where Corp='{2}' and MachineID={3} and WorkOrderNo='{0}' and Batch={1}
                                and AttributeGroup='ProcessTime' and AttributeID='End'                                   
                                ", pWorkOrderNo, pBatch, Common.Mtd.BU_Code, Common.Mtd.MachineID);
                    if (Common.Mtd.UseHighMixerControl)
                    {
                        //不論是否為預定義製程都要排除，因為預定義製程開始結束紀錄流程為：先開結束才開開始，開始時間會先記到預定義製程的開始，
                        //這造成工單查詢的 撈起始時間與結束時間 時發生錯誤
                        sb.AppendLine(" and ProcessType not in (select ConfigSN from t_MFG_ProcessConfig where ConfigGroup='H' and ConfigCode in ('L0','L1'))");
                    }
                    sb.AppendLine(" order by ProcessSN desc,AttributeTime desc");
                }
                #endregion
                dt = db.ExecuteDataTable(sb.ToString());
                if (dt != null && dt.Rows.Count >= 1)
                {
                    // If the end query finds nothing, pFinishTime stays empty and pUseTime stays 0
                    // even when a start was found.
                    _finishTime = DateTime.Parse(dt.Rows[0]["AttributeTime"].ToString());
                    pFinishTime = _finishTime.Value.ToString();
                }
                //計算指定工單批次的總時長(單位:秒)
                if (_startTime != null && _finishTime != null)
                {
                    // A finish earlier than the start gives a negative span, and the formula keeps
                    // the sign, e.g. -00:00:30 gives -30.
                    TimeSpan t = _finishTime.Value - _startTime.Value;
                    // Converts to whole seconds, including whole days. Example: 1 day 02:03:04
                    // gives 86400 + 7200 + 180 + 4 = 93784. Fractions of a second are dropped.
                    pUseTime = (int)(t.Days * 24 * 3600) + (int)(t.Hours * 3600) + (int)(t.Minutes * 60) + t.Seconds;
                }
                #endregion
                #region 查HighMixer最後攪拌時間
                // Mixing time runs from the first mixing step's latest Start to the last mixing
                // step's latest End, both taken from the same ProcessType set.
                sb.Clear();
                #region v1.6 不分本機與整合DB都從站台取工單號
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // Mixing time runs from the Start of the mixing process types to their End. It
                    // is computed only if the Start query returns a row.
                    sb.AppendLine(" SELECT top 1 [AttributeTime] FROM [t_MFG_ProcessTypeRecord] ");
                    // These mixing queries filter on ProcessType and AttributeID only, with no
                    // AttributeGroup condition, unlike the batch start and end queries above.
                    sb.AppendLine(string.Format(" where  WorkOrderNo='{0}' and Batch={1} ", pWorkOrderNo, pBatch));
                    if (Common.Mtd.UseHighMixerControl)
                    {
                        // With high-mixer control the mixing step is type 24. Otherwise it is
                        // types 4, 5 and 6.
                        sb.AppendLine(" and ProcessType in (24)");
                    }
                    else
                    {
                        sb.AppendLine(" and ProcessType in (4,5,6)");
                    }
                    sb.AppendLine(" and AttributeID='Start'");
                    // Ascending ProcessSN with the latest time first picks the earliest mixing
                    // step and, within it, its most recent Start.
                    sb.AppendLine(" order by ProcessSN asc,AttributeTime desc ");
                }
                else
                {
                    sb.AppendLine(" SELECT top 1 [AttributeTime] FROM [PMS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sb.AppendLine(string.Format(" where Corp='{2}' and MachineID={3} and  WorkOrderNo='{0}' and Batch={1} ", pWorkOrderNo, pBatch, Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    if (Common.Mtd.UseHighMixerControl)
                    {
                        sb.AppendLine(" and ProcessType in (24)");
                    }
                    else
                    {
                        sb.AppendLine(" and ProcessType in (4,5,6)");
                    }
                    sb.AppendLine(" and AttributeID='Start'");
                    sb.AppendLine(" order by ProcessSN asc,AttributeTime desc");
                }
                #endregion
                // dt now holds the mixing start and is read again after the end query, so the end
                // result goes into its own table.
                dt = db.ExecuteDataTable(sb.ToString());
                // Without a mixing Start, pMixTime stays 0 and the second query is skipped.
                if (dt != null && dt.Rows.Count >= 1)
                {
                    sb.Clear();
                    #region v1.6 不分本機與整合DB都從站台取工單號
                    if (!Common.Mtd.IntegratedDbMode)
                    {
                        sb.AppendLine(" SELECT top 1 [AttributeTime] FROM [t_MFG_ProcessTypeRecord] ");
                        sb.AppendLine(string.Format(" where  WorkOrderNo='{0}' and Batch={1} ", pWorkOrderNo, pBatch));
                        if (Common.Mtd.UseHighMixerControl)
                        {
                            sb.AppendLine(" and ProcessType in (24)");
                        }
                        else
                        {
                            sb.AppendLine(" and ProcessType in (4,5,6)");
                        }
                        sb.AppendLine(" and AttributeID='End'");
                        // Descending ProcessSN picks the last mixing step and its latest End.
                        sb.AppendLine(" order by ProcessSN desc,AttributeTime desc ");
                    }
                    else
                    {
                        // The shared end query also requires AttributeGroup='ProcessTime', which
                        // the other three mixing queries do not. The type filter is appended after
                        // this text and before the ORDER BY.
                        sb.AppendFormat(@"
                                    SELECT top(1) [AttributeTime]
                                    FROM [PMS].[dbo].[t_MFG_ProcessTypeRecord]
                                    where Corp='{2}' and  MachineID={3} and  WorkOrderNo='{0}' and Batch={1}
                                    and AttributeGroup='ProcessTime' and AttributeID='End'
                                    ", pWorkOrderNo, pBatch, Common.Mtd.BU_Code, Common.Mtd.MachineID);
                        // The mixing steps, as for the start above.
                        if (Common.Mtd.UseHighMixerControl)
                        {
                            sb.AppendLine(" and ProcessType in (24)");
                        }
                        else
                        {
                            sb.AppendLine(" and ProcessType in (4,5,6)");
                        }
                        sb.AppendLine(" order by ProcessSN desc,AttributeTime desc");
                    }
                    #endregion
                    DataTable dtMixTime = db.ExecuteDataTable(sb.ToString());
                    if (dtMixTime != null && dtMixTime.Rows.Count >= 1)
                    {
                        TimeSpan ts = DateTime.Parse(dtMixTime.Rows[0]["AttributeTime"].ToString()) - DateTime.Parse(dt.Rows[0]["AttributeTime"].ToString());
                        // Uses the same whole-second formula as the batch duration. Example:
                        // 00:10:30 gives 630.
                        pMixTime = (int)(ts.Days * 24 * 3600) + (int)(ts.Hours * 3600) + (int)(ts.Minutes * 60) + ts.Seconds;
                    }
                }
                #endregion
                #region 實際總量
                // The total counts only rows with IsValid = 1 for this batch, and null weighing
                // values add as 0.
                sb.Clear();
                #region v1.6 不分本機與整合DB都從站台取工單號
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // The scale of the decimal comes from the configured digit count. SUM over no
                    // rows is null, which ToString turns into an empty string, replacing the "0"
                    // default.
                    sb.AppendFormat(@"
                                  select cast(sum(isnull(WeighingValue,0)) as decimal(18,{2})) ActualTotalWeight from t_MFG_WeighingRecord where IsValid =1
                                  and WorkOrderNo='{0}' and Batch={1}
                                ", pWorkOrderNo, pBatch, Common.Mtd.DecimalDigit_J);
                }
                else
                {
                    // The shared database path rounds to 2 decimals.
                    sb.AppendFormat(@"
                                  select cast(sum(isnull(WeighingValue,0)) as decimal(18,2)) ActualTotalWeight from [PMS].[dbo].[t_MFG_ZWeighingRecord] where Corp='{3}' and MachineID={2} and IsValid =1
                                  and WorkOrderNo='{0}' and Batch={1}
                                ", pWorkOrderNo, pBatch, Common.Mtd.MachineID, Common.Mtd.BU_Code);
                }
                #endregion
                // An aggregate without GROUP BY returns one row even when no weighing matches, so
                // the Count check passes whenever a table comes back. CAST to decimal rounds, e.g.
                // a sum of 12.345 becomes 12.35 with a scale of 2.
                DataTable dtActualTotalWeight = db.ExecuteDataTable(sb.ToString());
                if (dtActualTotalWeight != null && dtActualTotalWeight.Rows.Count > 0)
                {
                    // A null sum becomes "", not "0".
                    pActualTotalWeight = dtActualTotalWeight.Rows[0]["ActualTotalWeight"].ToString();
                }
                #endregion
            }
            catch
            {
                throw;
            }
        }

        ///<summary>
        ///取得指定工單號的計量記錄(報表匯出)
        ///</summary>
        public DataTable GetWeighingRecordExport(string pWorkOrderNo)
        {
            // Output columns: WorkOrderNo, LineID, FormulaCode, FormulaName, Batch, MaterialNo,
            // MaterialName, SettingValue, WeighingValue, ErrorValue, ErrorRate, WeighTime,
            // ScaleNo, StartTime, HighSpeedTime and LowSpeedTime, in that order.
            try
            {
                pWorkOrderNo = EscapeSqlValue(pWorkOrderNo);
                // ErrorRate divides by NULLIF(target, 0), so a zero target yields null instead of
                // a divide error; e.g. setting 20 and actual 19 give ErrorValue -1 and ErrorRate
                // -5.
                StringBuilder sb = new StringBuilder();
                #region 查出指定工單的計量記錄(由站台的[t_MFG_ZWeighingRecord]取資料)
                // A formula line appears once for each valid weighing that matches it, so an order
                // run for three batches gives each weighed line three rows, sorted by batch.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // One row per valid weighing across all batches of the order, sorted by batch.
                    // The t4.IsValid filter in WHERE also removes formula lines that have no
                    // weighing. Weighings are matched on material, scale and step.
                    sb.AppendFormat(@"
                              select t1.WorkOrderNo,t1.LineID,t5.FormulaCode,t5.FormulaName,t4.Batch
	                            ,t2.MaterialNo,t3.PartName MaterialName,t2.MaterialWeight SettingValue,t4.WeighingValue,
	                            (t4.WeighingValue-t2.MaterialWeight) ErrorValue,(t4.WeighingValue-t2.MaterialWeight)/NULLIF(t2.MaterialWeight,0) * 100 ErrorRate,t4.WeighTime
	                            ,t4.ScaleNo,t4.StartTime,t4.HighSpeedTime,t4.LowSpeedTime 
	                            from t_MFG_WorkOrder t1
	                            left join t_MFG_WorkOrderFormula t2
	                            on t1.WorkOrderNo=t2.WorkOrderNo
	                            left join t_BAS_Parts t3 
	                            on t2.MaterialNo=t3.PartNo
	                            left join t_MFG_WeighingRecord t4
	                            on  t1.WorkOrderNo=t4.WorkOrderNo and t2.MaterialNo=t4.MaterialNo and t2.ScaleNo=t4.ScaleNo and t2.StepNo=t4.StepNo
                                left join t_MFG_Formula t5 on t1.FormulaGUID=t5.GUID
	                            where t1.WorkOrderNo='{0}' and t4.IsValid=1
                                order by t4.Batch
                            ", pWorkOrderNo);
                }
                else
                {
                    // Shared version: weighings come from PMS.dbo.t_MFG_ZWeighingRecord and part
                    // names from LineInventory.dbo.t_BAS_Parts. Corp and MachineID are bound as
                    // @Corp and @MachineID parameters, not spliced, while the order number is
                    // still spliced as escaped text.
                    sb.AppendFormat(@"
                              select t1.WorkOrderNo,t1.LineID,t5.FormulaCode,t5.FormulaName,t4.Batch
	                            ,t2.MaterialNo,t3.PartName MaterialName,t2.MaterialWeight SettingValue,t4.WeighingValue,
	                            (t4.WeighingValue-t2.MaterialWeight) ErrorValue,(t4.WeighingValue-t2.MaterialWeight)/NULLIF(t2.MaterialWeight,0) * 100 ErrorRate,t4.WeighTime
	                            ,t4.ScaleNo,t4.StartTime,t4.HighSpeedTime,t4.LowSpeedTime 
	                            from t_MFG_WorkOrder t1
	                            left join t_MFG_WorkOrderFormula t2
	                            on t1.WorkOrderNo=t2.WorkOrderNo
	                            left join  LineInventory.dbo.t_BAS_Parts t3 
	                            on t2.MaterialNo=t3.PartNo
	                            left join [PMS].[dbo].[t_MFG_ZWeighingRecord] t4
	                            on  t1.WorkOrderNo=t4.WorkOrderNo and t2.MaterialNo=t4.MaterialNo and t2.ScaleNo=t4.ScaleNo and t2.StepNo=t4.StepNo
                                left join t_MFG_Formula t5 on t1.FormulaGUID=t5.GUID
	                            where t1.WorkOrderNo='{0}' and t4.IsValid=1 and t4.Corp=@Corp and t4.MachineID=@MachineID
                                order by t4.Batch
                            ", pWorkOrderNo);
                }
                #endregion
                // Both parameters are supplied whichever branch built the text; the shared text
                // refers to them by name.
                return db.ExecuteDataTable(sb.ToString(), new SqlParameter("@Corp", Common.Mtd.BU_Code), new SqlParameter("@MachineID", Common.Mtd.MachineID));
            }
            catch
            {
                throw;
            }
        }

        ///<summary>
        ///取得指定工單號的機台警報記錄(報表匯出)
        ///</summary>
        public DataTable GetAlarmExport(string pWorkOrderNo)
        {
            // Output columns: WorkOrderNo, LineID, FormulaCode, FormulaName, Batch, AlarmTime,
            // AlarmMsg and AlarmGroup, with the last two translated in C# after the query.
            // WorkOrderNo comes from the order header, so it is null for alarms whose order has no
            // t_MFG_WorkOrder row.
            try
            {
                pWorkOrderNo = EscapeSqlValue(pWorkOrderNo);
                StringBuilder sb = new StringBuilder();
                #region 取得警報記錄
                // @wo is varchar(100), so an order number longer than 100 characters is cut to
                // that length when assigned and compared in that shortened form.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // The escaped order number is assigned once to @wo and reused in all three
                    // filters. Alarm messages and groups come back as word codes and are
                    // translated below.
                    sb.AppendFormat(@"
                            declare @wo varchar(100)
	                          set @wo = '{0}'
	                          select t5.WorkOrderNo,t5.LineID,t6.FormulaCode,t6.FormulaName,t1.Batch
	                        ,t1.[AlarmTime] ,t1.AlarmMsg ,t2.LanguageWordCode AlarmGroup
                              FROM (select * from [t_SYS_AlarmLog] where WorkOrderNo=@wo) t1
                              left join (select WordCode,LanguageWordCode from [t_SYS_WordBank] where WordGroup='AlarmGroup')
	                           t2 on t1.AlarmGroup=t2.WordCode
	                          left join (select WorkOrderNo,LineID,FormulaGUID from t_MFG_WorkOrder where WorkOrderNo=@wo
	                          ) t5 on t1.WorkOrderNo=t5.WorkOrderNo
	                          left join t_MFG_Formula t6 on t5.FormulaGUID=t6.GUID
                              where t1.WorkOrderNo = @wo
                        ", pWorkOrderNo);
                }
                else
                {
                    // Shared version: Corp is bound through @Corp while MachineID is spliced at
                    // {1}; order and formula details still come from the current database.
                    sb.AppendFormat(@"
                            declare @wo varchar(100)
	                          set @wo = '{0}'
	                          select t5.WorkOrderNo,t5.LineID,t6.FormulaCode,t6.FormulaName,t1.Batch
	                        ,t1.[AlarmTime] ,t1.AlarmMsg ,t2.LanguageWordCode AlarmGroup
                              FROM (select * from [PMS].[dbo].[t_SYS_ZAlarmLog] where Corp=@Corp and MachineID={1} and WorkOrderNo=@wo) t1
                              left join (select WordCode,LanguageWordCode from [t_SYS_WordBank] where WordGroup='AlarmGroup')
	                           t2 on t1.AlarmGroup=t2.WordCode
	                          left join (select WorkOrderNo,LineID,FormulaGUID from t_MFG_WorkOrder where WorkOrderNo=@wo
	                          ) t5 on t1.WorkOrderNo=t5.WorkOrderNo
	                          left join t_MFG_Formula t6 on t5.FormulaGUID=t6.GUID
                              where t1.WorkOrderNo = @wo
                        ", pWorkOrderNo, Common.Mtd.MachineID);
                }
                #region 訊息內容、警報類型從多國語系詞庫轉出
                // Uses the cached word bank when present. Otherwise it reads the XML file into a
                // local table, which is not stored back into the cache.
                DataTable _dtML = Common.Mtd.dtMultiLanguageWordBank;
                // The word table is obtained before the alarm query runs, because every row's
                // message and group are looked up in it.
                if (_dtML == null)
                    _dwx._ReadXmlToDtMultiWordBank(Common.Mtd.filePathWordBank, ref _dtML);
                // The @Corp parameter is passed in both modes; the shared text uses it in the t1
                // filter.
                DataTable dtAlarmLog = db.ExecuteDataTable(sb.ToString(), new SqlParameter("@Corp", Common.Mtd.BU_Code));
                foreach (DataRow dr in dtAlarmLog.Rows)
                {
                    // When no translation exists for the current language, the original code is
                    // kept.
                    DataRow[] rows = _dtML.Select(string.Format("WordCode='{0}' and LanguageCode='{1}'", dr["AlarmMsg"].ToString(), Common.Mtd.Language));
                    // Example: a message code with a row for the current language becomes that
                    // row's LanguageText, and a code with no such row is written back unchanged.
                    dr["AlarmMsg"] = rows.Length > 0 ? rows[0]["LanguageText"].ToString() : dr["AlarmMsg"].ToString();
                    // The group goes through the same lookup, using the LanguageWordCode from the
                    // query as its WordCode. A null group from an unmatched left join becomes an
                    // empty string in the filter and is written back as empty text.
                    var drr = _dtML.Select(string.Format("WordCode='{0}' and LanguageCode='{1}'", dr["AlarmGroup"].ToString(), Common.Mtd.Language));
                    dr["AlarmGroup"] = drr.Length > 0 ? drr[0]["LanguageText"].ToString() : dr["AlarmGroup"].ToString();
                }
                #endregion
                #endregion
                // The returned table is the query's own table, changed in place by the loop above.
                return dtAlarmLog;
            }
            catch
            {
                throw;
            }
        }


        ///<summary>
        ///取得指定工單號的製程參數列表報表匯出
        ///</summary>
        public DataTable GetProcessExport(string pWorkOrderNo)
        {
            // Runs one attribute query for the whole order, pivots it into one row per batch and
            // step, translates step names and conditions through the word table, appends per-step
            // labels, then drops and renames columns for export.
            try
            {
                pWorkOrderNo = EscapeSqlValue(pWorkOrderNo);
                DataTable dtRetval = null;
                StringBuilder sb = new StringBuilder();
                #region v1.6 不分本機與整合DB都從站台取工單號
                #region enumerable方式的解析
                #region 撈出所有資料
                // Besides the attribute values, each row carries LineID from the work order and
                // the formula code and name, so the pivot can copy them from the first row of each
                // group.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // Like the per-batch query, but across all batches. The latest-time filter is
                    // grouped by Batch as well.
                    sb.AppendFormat(@"
                                 select t1.WorkOrderNo,t3.LineID,t4.FormulaCode,t4.FormulaName,t1.Batch
		                                , t1.ProcessType,t2.LanguageWordCode ProcessTypeName
                                      ,[ProcessSN]
                                      ,[AttributeGroup]
                                      ,[AttributeID]
                                      --,[AttributeName]
                                      ,[AttributeValue]
                                      ,[AttributeTime] into #t1
                                  from [t_MFG_ProcessTypeRecord] t1
                                  left join [t_MFG_ProcessConfig] t2 on t1.ProcessType = t2.ConfigSN
                                  left join t_MFG_WorkOrder t3 on t1.WorkOrderNo=t3.WorkOrderNo
                                  left join t_MFG_Formula t4 on t3.FormulaGUID=t4.GUID
                                  where t2.ConfigGroup='A'
                                  and t1.WorkOrderNo='{0}' 
                                  -- and Batch=1
                                  order by t1.Batch, ProcessSN

                                   select * from #t1 where AttributeTime in (select max(AttributeTime) from #t1 group by Batch,ProcessSN,AttributeGroup,AttributeID having count(*)>0) 
                                 order by Batch,ProcessSN

                                 truncate table #t1
                                 drop table #t1
                                ", pWorkOrderNo);
                }
                else
                {
                    // Shared variant: Corp {1} and MachineID {2}; the work order, formula and
                    // config tables are read from the current database.
                    sb.AppendFormat(@"
                                 select t1.WorkOrderNo,t3.LineID,t4.FormulaCode,t4.FormulaName,t1.Batch
		                                , t1.ProcessType,t2.LanguageWordCode ProcessTypeName
                                      ,[ProcessSN]
                                      ,[AttributeGroup]
                                      ,[AttributeID]
                                      --,[AttributeName]
                                      ,[AttributeValue]
                                      ,[AttributeTime] into #t1
                                  from PMS.dbo.[t_MFG_ProcessTypeRecord] t1
                                  left join [t_MFG_ProcessConfig] t2 on t1.ProcessType = t2.ConfigSN
                                  left join t_MFG_WorkOrder t3 on t1.WorkOrderNo=t3.WorkOrderNo
                                  left join t_MFG_Formula t4 on t3.FormulaGUID=t4.GUID
                                  where t1.Corp='{1}' and t1.MachineID={2} and t2.ConfigGroup='A'
                                  and t1.WorkOrderNo='{0}' 
                                  -- and Batch=1
                                  order by t1.Batch, ProcessSN

                                   select * from #t1 where AttributeTime in (select max(AttributeTime) from #t1 group by Batch,ProcessSN,AttributeGroup,AttributeID having count(*)>0) 
                                 order by Batch,ProcessSN

                                 truncate table #t1
                                 drop table #t1
                                ", pWorkOrderNo, Common.Mtd.BU_Code, Common.Mtd.MachineID);
                }
                // The table is consumed as an enumerable; its Batch, ProcessSN, ProcessType and
                // AttributeTime cells are read as int and DateTime below, which throw on DBNull.
                var dt = db.ExecuteDataTable(sb.ToString()).AsEnumerable();
                #endregion
                // Thirty-two text columns before the export clean-up; three are removed at the
                // end, leaving 29.
                dtRetval = new DataTable();
                dtRetval.Columns.Add("WorkOrderNo");
                dtRetval.Columns.Add("LineID");
                dtRetval.Columns.Add("FormulaCode");
                dtRetval.Columns.Add("FormulaName");
                dtRetval.Columns.Add("Batch");
                dtRetval.Columns.Add("ProcessSN");
                dtRetval.Columns.Add("ProcessType");
                dtRetval.Columns.Add("ProcessTypeName");
                dtRetval.Columns.Add("StartTime");
                dtRetval.Columns.Add("FinishTime");
                // ElapsedTime receives the whole-second duration computed from the ProcessTime
                // group.
                dtRetval.Columns.Add("ElapsedTime");

                dtRetval.Columns.Add("Time_SetValue");
                dtRetval.Columns.Add("Time_ActualValue");
                dtRetval.Columns.Add("Temperature_SetValue");
                dtRetval.Columns.Add("Temperature_ActualValue");
                dtRetval.Columns.Add("Current_SetValue");
                dtRetval.Columns.Add("Current_ActualValue");
                dtRetval.Columns.Add("Power_SetValue");
                dtRetval.Columns.Add("Power_ActualValue");
                dtRetval.Columns.Add("Pressure_SetValue");
                dtRetval.Columns.Add("Pressure_ActualValue");
                dtRetval.Columns.Add("RotateSpeed_SetValue");
                dtRetval.Columns.Add("RotateSpeed_ActualValue");
                dtRetval.Columns.Add("TurnTime_SetValue");
                dtRetval.Columns.Add("TurnTime_ActualValue");
                dtRetval.Columns.Add("RisingTime_SetValue");
                dtRetval.Columns.Add("RisingTime_ActualValue");
                dtRetval.Columns.Add("FallingTime_SetValue");
                dtRetval.Columns.Add("FallingTime_ActualValue");
                dtRetval.Columns.Add("DischargingTime_Start");
                dtRetval.Columns.Add("DischargingTime_End");
                dtRetval.Columns.Add("Condition");

                #region Filter the data
                // Produces one output row per (Batch, ProcessSN), ordered by batch and then step.
                dt.GroupBy(l => new { Batch = l.Field<int>("Batch"), ProcessSN = l.Field<int>("ProcessSN") })
                    .Select(g => g)
                    .OrderBy(q => q.First().Field<int>("Batch"))
                    .ThenBy(q => q.First().Field<int>("ProcessSN"))
                    .ToList()
                    .ForEach(q =>
                    {
                        // Within one (Batch, ProcessSN) group, rows are split by AttributeGroup
                        // and each known group is read once.
                        var AttributeGroupList = q.GroupBy(p => p.Field<string>("AttributeGroup")).Select(g => g);
                        // The first row of the group supplies ProcessType, ProcessTypeName and the
                        // order, line and formula columns.
                        string ProcessType = q.First().Field<int>("ProcessType").ToString();
                        string ProcessTypeName = q.First().Field<string>("ProcessTypeName");
                        string startTime = "";
                        string finishTime = "";
                        string useTime = "";
                        string Current_SetValue = "", Current_ActualValue = "";
                        string Power_SetValue = "", Power_ActualValue = "";
                        string Pressure_SetValue = "", Pressure_ActualValue = "";
                        string Speed_SetValue = "", Speed_ActualValue = "";
                        string Time_SetValue = "", Time_ActualValue = "";
                        string Temperature_SetValue = "", Temperature_ActualValue = "";
                        string TippingBucketTime_SetValue = "", TippingBucketTime_ActualValue = "";
                        string UpTime_SetValue = "", UpTime_ActualValue = "";
                        string DownTime_SetValue = "", DownTime_ActualValue = "";
                        string DischargingTime_Start = "", DischargingTime_End = "";
                        // A step without a Condition setting keeps an empty string here; unlike
                        // GetProcess it is not turned into "0".
                        string condition = "";
                        AttributeGroupList.ToList().ForEach(p =>
                            {
                                switch (p.First().Field<string>("AttributeGroup"))
                                {
                                    case "ProcessTime":
                                        p.ToList().ForEach(pp =>
                                        {
                                            if (pp.Field<string>("AttributeID") == "Start") startTime = pp.Field<DateTime>("AttributeTime").ToString();
                                            else if (pp.Field<string>("AttributeID") == "End") finishTime = pp.Field<DateTime>("AttributeTime").ToString();
                                        });
                                        if (!string.IsNullOrWhiteSpace(startTime) && !string.IsNullOrWhiteSpace(finishTime))
                                        {
                                            // Days are not counted, e.g. 1 day 00:00:45 gives 45,
                                            // and an end before the start gives a negative count.
                                            TimeSpan ts = DateTime.Parse(finishTime) - DateTime.Parse(startTime);
                                            // Uses the same seconds formula. Example: 00:00:45
                                            // gives 45.
                                            useTime = ((ts.Hours * 3600) + (ts.Minutes * 60) + ts.Seconds).ToString();
                                        }
                                        break;
                                    case "Current":
                                        p.ToList().ForEach(pp =>
                                        {
                                            // Setting and Actual map to the set and actual columns
                                            // in this and every value group below.
                                            if (pp.Field<string>("AttributeID") == "Setting") Current_SetValue = pp.Field<string>("AttributeValue");
                                            else if (pp.Field<string>("AttributeID") == "Actual") Current_ActualValue = pp.Field<string>("AttributeValue");
                                        });
                                        break;
                                    case "Power":
                                        p.ToList().ForEach(pp =>
                                        {
                                            if (pp.Field<string>("AttributeID") == "Setting") Power_SetValue = pp.Field<string>("AttributeValue");
                                            else if (pp.Field<string>("AttributeID") == "Actual") Power_ActualValue = pp.Field<string>("AttributeValue");
                                        });
                                        break;
                                    case "Pressure":
                                        p.ToList().ForEach(pp =>
                                        {
                                            if (pp.Field<string>("AttributeID") == "Setting") Pressure_SetValue = pp.Field<string>("AttributeValue");
                                            else if (pp.Field<string>("AttributeID") == "Actual") Pressure_ActualValue = pp.Field<string>("AttributeValue");
                                        });
                                        break;
                                    case "Speed":
                                        p.ToList().ForEach(pp =>
                                        {
                                            if (pp.Field<string>("AttributeID") == "Setting") Speed_SetValue = pp.Field<string>("AttributeValue");
                                            else if (pp.Field<string>("AttributeID") == "Actual") Speed_ActualValue = pp.Field<string>("AttributeValue");
                                        });
                                        break;
                                    case "Time":
                                        p.ToList().ForEach(pp =>
                                        {
                                            if (pp.Field<string>("AttributeID") == "Setting") Time_SetValue = pp.Field<string>("AttributeValue");
                                            else if (pp.Field<string>("AttributeID") == "Actual") Time_ActualValue = pp.Field<string>("AttributeValue");
                                        });
                                        break;
                                    case "Temperature":
                                        p.ToList().ForEach(pp =>
                                        {
                                            if (pp.Field<string>("AttributeID") == "Setting") Temperature_SetValue = pp.Field<string>("AttributeValue");
                                            else if (pp.Field<string>("AttributeID") == "Actual") Temperature_ActualValue = pp.Field<string>("AttributeValue");
                                        });
                                        break;
                                    case "TippingBucketTime":
                                        p.ToList().ForEach(pp =>
                                        {
                                            if (pp.Field<string>("AttributeID") == "Setting") TippingBucketTime_SetValue = pp.Field<string>("AttributeValue");
                                            else if (pp.Field<string>("AttributeID") == "Actual") TippingBucketTime_ActualValue = pp.Field<string>("AttributeValue");
                                        });
                                        break;
                                    case "UpTime":
                                        p.ToList().ForEach(pp =>
                                        {
                                            if (pp.Field<string>("AttributeID") == "Setting") UpTime_SetValue = pp.Field<string>("AttributeValue");
                                            else if (pp.Field<string>("AttributeID") == "Actual") UpTime_ActualValue = pp.Field<string>("AttributeValue");
                                        });
                                        break;
                                    case "DownTime":
                                        p.ToList().ForEach(pp =>
                                        {
                                            if (pp.Field<string>("AttributeID") == "Setting") DownTime_SetValue = pp.Field<string>("AttributeValue");
                                            else if (pp.Field<string>("AttributeID") == "Actual") DownTime_ActualValue = pp.Field<string>("AttributeValue");
                                        });
                                        break;
                                    case "DischargingTime":
                                        p.ToList().ForEach(pp =>
                                        {
                                            // Here the discharge columns take AttributeTime, not
                                            // AttributeValue as in GetProcess.
                                            if (pp.Field<string>("AttributeID") == "Start") DischargingTime_Start = pp.Field<DateTime>("AttributeTime").ToString();
                                            else if (pp.Field<string>("AttributeID") == "End") DischargingTime_End = pp.Field<DateTime>("AttributeTime").ToString();
                                        });
                                        break;
                                    case "Condition":
                                        p.ToList().ForEach(pp =>
                                        {
                                            if (pp.Field<string>("AttributeID") == "Setting") condition = pp.Field<string>("AttributeValue");
                                        });
                                        break;
                                }
                            });
                        // Values are added by position. Speed, TippingBucketTime, UpTime and
                        // DownTime land in the RotateSpeed, TurnTime, RisingTime and FallingTime
                        // columns, so this order must follow the column list.
                        dtRetval.Rows.Add(
                            q.First().Field<string>("WorkOrderNo"),
                            q.First().Field<string>("LineID"),
                            q.First().Field<string>("FormulaCode"),
                            q.First().Field<string>("FormulaName"),
                            q.First().Field<int>("Batch").ToString(),
                            q.First().Field<int>("ProcessSN").ToString(),
                            ProcessType,
                            ProcessTypeName,
                            startTime,
                            finishTime,
                            useTime,
                            Time_SetValue,
                            Time_ActualValue,
                            Temperature_SetValue,
                            Temperature_ActualValue,
                            Current_SetValue,
                            Current_ActualValue,
                            Power_SetValue,
                            Power_ActualValue,
                            Pressure_SetValue,
                            Pressure_ActualValue,
                            Speed_SetValue,
                            Speed_ActualValue,
                            TippingBucketTime_SetValue,
                            TippingBucketTime_ActualValue,
                            UpTime_SetValue,
                            UpTime_ActualValue,
                            DownTime_SetValue,
                            DownTime_ActualValue,
                            DischargingTime_Start,
                            DischargingTime_End,
                            condition
                        );
                    });
                #endregion
                #region v1.5.1.0 詞庫實作傳統版(引用XML詞庫，忽略[t_SYS_Message])
                // Uses the cached word table if there is one, otherwise reads the XML file into a
                // local table on each call.
                DataTable _dtML = Common.Mtd.dtMultiLanguageWordBank;
                if (_dtML == null)
                    _dwx._ReadXmlToDtMultiWordBank(Common.Mtd.filePathWordBank, ref _dtML);
                // Names are translated before the labels are appended; in the other order a name
                // such as X_Y would no longer equal any WordCode and would stay untranslated.
                foreach (DataRow dr in dtRetval.Rows)
                {
                    // Step names are word codes and are translated here. Unmatched codes stay as
                    // they are.
                    DataRow[] rows = _dtML.Select(string.Format("WordCode='{0}' and LanguageCode='{1}'", dr["ProcessTypeName"].ToString(), Common.Mtd.Language));
                    dr["ProcessTypeName"] = rows.Length > 0 ? rows[0]["LanguageText"].ToString() : dr["ProcessTypeName"].ToString();
                }
                #endregion
                sb.Clear();
                sb.Append(@"
    SELECT [ConfigSN]   ,[LanguageWordCode]
    FROM [t_MFG_ProcessConfig]
    where ConfigGroup='B'
");
                // Group B config rows, used to turn each Condition ConfigSN into a word code
                // before its text is looked up.
                DataTable dt_Condition = db.ExecuteDataTable(sb.ToString());
                foreach (DataRow dr in dtRetval.Rows)
                {
                    // Condition takes two lookups: ConfigSN to word code, then word code to text.
                    // Anything unmatched becomes empty.
                    DataRow[] rows = dt_Condition.AsEnumerable().Where(c => c["ConfigSN"].ToString() == dr["Condition"].ToString()).ToArray();
                    if (rows.Length > 0)
                    {
                        // Example: Condition 3, a ConfigSN 3 row with word code W, and a W row for
                        // the current language give that row's text; a missing W row gives an
                        // empty string.
                        DataRow[] conditionTexts = _dtML.Select(string.Format("WordCode='{0}' and LanguageCode='{1}'", rows[0]["LanguageWordCode"].ToString(), Common.Mtd.Language));
                        dr["Condition"] = conditionTexts.Length > 0 ? conditionTexts[0]["LanguageText"].ToString() : "";
                    }
                    else dr["Condition"] = ""; //原先是顯示"投粉等待"，後來決議，並非製程的必要attribute，因此不顯示。
                }
                #region v1.5.1.0 出入白(去除外添加)
                //v1.4.0.2 製程表格上方增加三白表
                sb.Clear();
                // Same label query as GetProcess; the join below turns each label's word code into
                // text.
                sb.AppendFormat(@"
      select SN,t2.LanguageWordCode from [t_MFG_WorkOrderProcess] t1
        left join [t_MFG_ProcessConfig] t2 
        on t1.PlatformID = t2.id
        where WorkOrderNo='{0}' and PlatformID != 0
", pWorkOrderNo);
                // The inner join on trimmed codes drops any extra label that lacks a translation
                // in the current language.
                var processTexts = db.ExecuteDataTable(sb.ToString()).AsEnumerable()
                       .Join(_dtML.AsEnumerable(),
                             p => p.Field<string>("LanguageWordCode").Trim(),
                             w => w.Field<string>("WordCode"),
                             (p, w) => new { p, w })
                       .Where(a => a.w.Field<string>("LanguageCode") == Common.Mtd.Language)
                       .OrderBy(a => a.p.Field<int>("SN"))
                       .Select(a => new { SN = a.p.Field<int>("SN"), LanguageText = a.w.Field<string>("LanguageText") });
                // Unlike GetProcess, LanguageText here is translated text, so labels without a
                // translation do not appear. The left key is trimmed before matching, while the
                // word-table side is compared as stored.
                DataTable dtWOProcessText = new DataTable();
                dtWOProcessText.Columns.Add("SN");
                dtWOProcessText.Columns.Add("LanguageText");
                processTexts.ToList().ForEach(q =>
                {
                    dtWOProcessText.Rows.Add(q.SN, q.LanguageText);
                });
                // Appends the first translated label for the row's ProcessSN, e.g. Heat and Low
                // give Heat_Low.
                foreach (DataRow dr in dtRetval.Rows)
                {
                    foreach (DataRow drm in dtWOProcessText.Rows)
                    {
                        // The label is appended to the already translated step name, first match
                        // only.
                        if (dr["ProcessSN"].ToString() == drm["SN"].ToString())
                        {
                            dr["ProcessTypeName"] = dr["ProcessTypeName"].ToString() + "_" + drm["LanguageText"].ToString();
                            break;
                        }
                    }
                }
                #endregion
                // Removes internal columns and renames the rest for export. The renames must come
                // after all lookups, which still use the old names.
                dtRetval.Columns.Remove("ProcessType");
                // The discharge columns are removed here, so the returned table carries no
                // discharge times even though they were filled above.
                dtRetval.Columns.Remove("DischargingTime_Start");
                dtRetval.Columns.Remove("DischargingTime_End");
                // After the renames the returned table names these columns StepSequenceName,
                // StepSequence and CompletionCondition instead of the internal names.
                dtRetval.Columns["ProcessTypeName"].ColumnName = "StepSequenceName";
                dtRetval.Columns["ProcessSN"].ColumnName = "StepSequence";
                dtRetval.Columns["Condition"].ColumnName = "CompletionCondition";
                #endregion
                #endregion
                // Returns 29 columns in the order they were added, minus ProcessType and the two
                // discharge columns.
                return dtRetval;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. AB'C
        /// becomes AB''C. A null input returns null and an empty string stays empty. Only quotes
        /// are changed, so every string parameter must pass through here before it is formatted
        /// into SQL.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Callers splice the result with string.Format, which prints a null argument as
            // nothing, so a null order number ends up as an empty literal such as WorkOrderNo=''.
            return value == null ? null : value.Replace("'", "''");
        }
    }

}
