/*
 * Reads process records for reports: the work orders and batches on record, a work order's
 * formula, one attribute's readings over a batch as chart points, and the timing and setting of
 * process type 12. Each public method reads the static Mtd settings, mainly IntegratedDbMode and
 * MESExist, on every call to choose the database names in its SQL and whether the query goes to db
 * or dbl, then returns a DataTable. Text arguments pass through EscapeSql and batch values through
 * SqlNumber before being pasted into SQL text; only the MySQL branch of GetCurveValues binds
 * parameters, and only for work order and attribute. The work orders and batches that GetWorkOrder
 * and GetBatch list are the keys the other methods take, and the helpers built in the constructor
 * are the only state kept between calls.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using dbHelper;
using Common;
using MySqlConnector;

namespace AutoScale.DAL.Forms
{
	public class D_Rpt_DataCollection
	{
		/// <summary>
		/// Query helpers held for the object's lifetime; the branch taken picks one, and dbo is
		/// used only on the MySQL path of GetCurveValues.
		/// </summary>
		DB db;
        DBLocal dbl;
        MysqlHelper dbo;

        /// <summary>
        /// Asked through IfUseXmlWordBank whether process names come back as word codes rather than
        /// translated text, and used to load the word bank table when Mtd.dtMultiLanguageWordBank
        /// is null.
        /// </summary>
        D_WordBank_XML d_WordBank_XML;
        /// <summary>
        /// Builds every helper with its parameterless constructor.
        /// </summary>
        public D_Rpt_DataCollection()
		{
			db = new DB();
            dbl = new DBLocal();
            dbo = new MysqlHelper();
            d_WordBank_XML = new D_WordBank_XML();
        }
		/// <summary>
		/// Passes the same connStr and dbIp to all four helpers, so they share one connection
		/// setting.
		/// </summary>
		public D_Rpt_DataCollection(string connStr, string dbIp)
		{          
			db = new DB(connStr, dbIp);
            dbl = new DBLocal(connStr, dbIp);
            dbo = new MysqlHelper(connStr, dbIp);
            d_WordBank_XML = new D_WordBank_XML(connStr, dbIp);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal, e.g. A'1 becomes
        /// A''1. Null stays null, and string.Format or concatenation then renders it as an empty
        /// string, so the query compares against ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Normalises a batch value for unquoted use in SQL: it parses with NumberStyles.Number
        /// under the invariant culture and prints it back, e.g. " 1,003 " becomes 1003 and 3.50
        /// stays 3.50. Null throws ArgumentNullException and non-numeric text throws
        /// FormatException, before any query runs.
        /// </summary>
        private static string SqlNumber(string value)
        {
            return decimal.Parse(value, NumberStyles.Number, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

		/// <summary>
		/// Lists distinct work order numbers in ascending order from one of three sources picked by
		/// the Mtd flags.
		/// </summary>
		public DataTable GetWorkOrder()
		{
			try
			{
                // Outside integrated mode the AMMWS table is read through db.
                if (!Mtd.IntegratedDbMode)
                {
                    return db.ExecuteDataTable("select distinct [WorkOrderNo] from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] order by [WorkOrderNo]");
                }
                else if (Mtd.MESExist)
                {
                    // Integrated with MES: the PMS_DC table holds several corps and lines, so rows
                    // are narrowed to Mtd.BU_Code and Mtd.MachineID; BU_Code is quoted and
                    // MachineID is inserted as a bare number.
                    return db.ExecuteDataTable(
                    string.Format("select distinct [WorkOrderNo] from [PMS_DC].[dbo].[t_MFG_ProcessDataCollection] where Corp='{0}' and LineID={1} order by [WorkOrderNo]", Mtd.BU_Code, Mtd.MachineID)
                    );
                }
                else
                {
                    // Integrated without MES reads the same AMMWS query as the first branch, but
                    // through dbl.
                    return dbl.ExecuteDataTable("select distinct [WorkOrderNo] from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] order by [WorkOrderNo]");
                }
			}
			catch
			{
				// Bare throw keeps the original stack trace; nothing is handled here.
				throw;
			}
		}

		/// <summary>
		/// Returns code and name of the formula whose GUID equals the work order's FormulaGUID; the
		/// Mtd flags are not consulted, so AMMWS is always read through db. An unknown work order
		/// gives an empty table.
		/// </summary>
		public DataTable GetFormulaNoAndName(string sWorkOrderNo)
		{
			try
			{
                // Escaped before formatting because the value lands inside quotes.
                sWorkOrderNo = EscapeSql(sWorkOrderNo);
				return db.ExecuteDataTable(
					string.Format("select t1.[FormulaCode],t1.[FormulaName] from [AMMWS].[dbo].[t_MFG_Formula] t1 left join [AMMWS].[dbo].[t_MFG_WorkOrder] t2 on t1.GUID=t2.FormulaGUID where t2.WorkOrderNo='{0}'", sWorkOrderNo)
				);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Lists the distinct batches of one work order, using the same three-way source choice as
		/// GetWorkOrder.
		/// </summary>
		public DataTable GetBatch(string sWorkOrderNo)
		{
			try
			{
                // Escaped once before the branch so all three queries use the escaped value.
                sWorkOrderNo = EscapeSql(sWorkOrderNo);
                if (!Mtd.IntegratedDbMode)
                {
                    return db.ExecuteDataTable(
                    string.Format("select distinct [Batch] from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] where [WorkOrderNo]='{0}' order by [Batch]", sWorkOrderNo)
                    );
                }
                else if (Mtd.MESExist)
                {
                    // Same Corp and LineID narrowing as GetWorkOrder, with the work order as the
                    // third format argument.
                    return db.ExecuteDataTable(
                    string.Format("select distinct [Batch] from [PMS_DC].[dbo].[t_MFG_ProcessDataCollection] where Corp='{0}' and LineID={1} and [WorkOrderNo]='{2}' order by [Batch]", Mtd.BU_Code, Mtd.MachineID, sWorkOrderNo)
                    );
                }
                else
                {
                    return dbl.ExecuteDataTable(
                    string.Format("select distinct [Batch] from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] where [WorkOrderNo]='{0}' order by [Batch]", sWorkOrderNo)
                    );
                }	
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Returns the readings of one attribute for a work order and batch as chart rows (XValues,
		/// YValues, XTimes, ProcessName). With isuserMysql the rows come from MySQL and are named
		/// in code; otherwise one SQL Server script per mode and word bank setting computes the
		/// offsets and names on the server.
		/// </summary>
		public DataTable GetCurveValues(string sAttributeID, string WorkOrderNo, string Batch, bool isuserMysql = false)
		{
			try
			{
                // Runs first, so a bad batch value throws on every path, the MySQL one included,
                // where Batch is still inlined rather than bound.
                Batch = SqlNumber(Batch);
                // confGrp and confFilt feed only the non-integrated word bank branch; with high
                // mixer control it joins configs whose group is empty and drops process types 26
                // and 27, while every other branch joins group 'A' and keeps all types.
                string confGrp = "A";
                string confFilt = "";
                if (Mtd.UseHighMixerControl)
                {
                    confGrp ="";
                    confFilt = " and ProcessType not in ('26','27')";
                }
                string langcode = Mtd.Language;
                StringBuilder sbsql = new StringBuilder();

                // MySQL path: raw readings are fetched with bound parameters, process names are
                // resolved separately, and the two are joined in memory.
                if (isuserMysql)
                {
                    sbsql.Append("select ProcessType,AttributeValue,CreateTime from mixerdatacollection.t_mfg_processdatacollection ");
                    sbsql.AppendFormat(" WHERE WorkOrderNo=@WorkOrderNo and Batch={0} and AttributeID=@AttributeID ", Batch);
                    DataTable dt1 = dbo.Query( sbsql.ToString(), new MySqlParameter("@WorkOrderNo", WorkOrderNo), new MySqlParameter("@AttributeID", sAttributeID)).Tables[0];

                    // Cleared so the name query below does not start with the reading query's
                    // text.
                    sbsql.Clear();
                    DataTable dt2 = null;
                    // Builds dt2, a ConfigSN to display-name map for config group A, from either
                    // the word bank or the SQL language table.
                    if (d_WordBank_XML.IfUseXmlWordBank())
                    
                    {
                        // No database prefix here, so the table is resolved in db's current
                        // database.
                        sbsql.AppendLine(" select ConfigSN,LanguageWordCode from t_MFG_ProcessConfig where ConfigGroup='A'");
                        DataTable dt3 = db.ExecuteDataTable(sbsql.ToString());
                       
                        DataTable dt4 = Mtd.dtMultiLanguageWordBank;
                        // Falls back to reading the word bank file when no table is cached in Mtd.
                        if (dt4 == null)
                        {
                            d_WordBank_XML._ReadXmlToDtMultiWordBank(Mtd.filePathWordBank, ref dt4);
                        }
                        // Inner join: configs whose word code has no entry for the trimmed current
                        // language get no row, so their readings are dropped below.
                        var res = (
                        from p in dt3.AsEnumerable()
                        join w in dt4.AsEnumerable() on p.Field<string>("LanguageWordCode") equals w.Field<string>("WordCode")
                        where w.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim()

                        select new
                        {
                            ConfigSN = p.Field<int>("ConfigSN"),
                            LanguageText = w.Field<string>("LanguageText")
                        }).ToList();
                        dt2 = new DataTable();
                        dt2.Columns.Add("ConfigSN", typeof(int));
                        dt2.Columns.Add("LanguageText");
                        res.ForEach(q =>
                        {
                            dt2.Rows.Add(q.ConfigSN, q.LanguageText);
                        });

                    }
                    else
                    {
                        // Left join keeps every group A config; those without a translation in
                        // langcode get a null LanguageText.
                        sbsql.Append("select t1.ConfigSN,t2.LanguageText from [AMMWS].[dbo].[t_MFG_ProcessConfig] t1 ");
                        sbsql.AppendFormat("left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t2 on t1.LanguageWordCode=t2.WordCode and t2.LanguageCode='{0}' ", langcode);
                        sbsql.Append("where t1.ConfigGroup='A'");
                        dt2 = db.ExecuteDataTable(sbsql.ToString());

                    }

                    // Inner join on ProcessType = ConfigSN drops readings whose process type has
                    // no row in dt2; Field<int> requires both columns to hold int values. Output
                    // follows dt1's row order.
                    var v = (from L in dt1.AsEnumerable()
                        join R in dt2.AsEnumerable()
                        on L.Field<int>("ProcessType")
                     equals R.Field<int>("ConfigSN")
                        select new
                        {
                            AttributeValue = L.Field<string>("AttributeValue"),
                            CreateTime = L.Field<DateTime>("CreateTime"),
                            ProcessName = R.Field<string>("LanguageText"),
                        }
                        ).ToList();
                    // Same column names as the SQL Server paths, but with no ValueIndex or
                    // ProcessType column.
                    var rest = new DataTable();
                    rest.Columns.Add("XValues", typeof(int));
                    rest.Columns.Add("YValues", typeof(decimal));
                    rest.Columns.Add("XTimes", typeof(DateTime));
                    rest.Columns.Add("ProcessName", typeof(string));
                    // With no joined rows the table is returned empty but still carries its four
                    // columns.
                    if (v.ToList().Count > 0)
                    {
                        int i = 0;
                        foreach (var R in v.ToList())
                        {
                            DataRow dr = rest.NewRow();

                            // Here XValues is a running position, not seconds: three joined
                            // readings get 0, 1 and 2 whatever their CreateTime.
                            dr["XValues"] = i;
                            // Throws FormatException if a stored value is not numeric, and the
                            // whole call fails.
                            dr["YValues"] = decimal.Parse(R.AttributeValue);
                            dr["XTimes"] = R.CreateTime;
                            dr["ProcessName"] = R.ProcessName;
                            rest.Rows.Add(dr);
                            i++;
                        }
                    }

                    return rest;
                }

                // Escaping waits until after the MySQL return because that path binds these two
                // values as parameters.
                WorkOrderNo = EscapeSql(WorkOrderNo);
                sAttributeID = EscapeSql(sAttributeID);
                // sbsql is still empty here, since only the MySQL path appends and it has
                // returned, so the integrated branches can append without clearing.
                DataTable dt;

                // Non-integrated path: first fixes a date for the batch, which picks through
                // Mtd.getDbName and Mtd.getPreDbName the databases read by the word bank branch.
                if (!Mtd.IntegratedDbMode)
                {

                    sbsql.Clear();
                    sbsql.Append(" select [CreateTime] FROM [t_MFG_WorkOrderCompletionBarcode] where"+ "[WorkOrderNo] = '"+ WorkOrderNo + "' and batch = "+ Batch + "  and [IsValid]=1");
                    DateTime dt1 = new DateTime();
                    // The completion barcode time is tried first; a null or DBNull scalar becomes
                    // an empty string, TryParse fails and the weighing record time is tried next.
                    // If both fail, dt1 is default(DateTime).
                    if (!DateTime.TryParse(Convert.ToString(db.ExecuteScalar(sbsql.ToString())), out dt1))
                    {
                        sbsql.Clear();
                        sbsql.Append(" select [WeighTime] FROM [t_MFG_WeighingRecord] where" + "[WorkOrderNo] = '" + WorkOrderNo + "' and batch = " + Batch + "  and [IsValid]=1");
                        DateTime.TryParse(Convert.ToString(db.ExecuteScalar(sbsql.ToString())), out dt1);
                    }

                    if (d_WordBank_XML.IfUseXmlWordBank())
                    {


                        String sqlpre = string.Empty;
                        String sql = string.Empty;
                        sbsql.Clear();
                        // Checks whether the database named by getPreDbName exists; only then are
                        // its rows added to the result.
                        sbsql.Append("select count(name) ct from sys.sysdatabases where name='" + Mtd.getPreDbName(dt1) + "'");
                        if (int.Parse(db.ExecuteScalar(sbsql.ToString()).ToString()) > 0)
                        {
                            sbsql.Clear();
                            // sqlpre and sql end in "union", so each is prepended to the matching
                            // subquery below; when the database is missing both stay empty and
                            // only getDbName's table is read.
                            sbsql.AppendLine("  select[CreateTime] from " + Mtd.getPreDbName(dt1) + ".dbo.[t_MFG_ProcessDataCollection]");
                            sbsql.AppendLine("  WHERE [WorkOrderNo] = '" + WorkOrderNo + "' and[Batch] = " + Batch + " and[AttributeID] = '" + sAttributeID + "'");
                            sbsql.AppendLine("  " + confFilt + "");
                            sbsql.AppendLine("   union");
                            sqlpre = sbsql.ToString();

                            sbsql.Clear();
                            sbsql.AppendLine("   select t1.ID, t1.CreateTime, t1.AttributeValue, t1.ProcessType, t2.LanguageWordCode");
                            sbsql.AppendLine("  from " + Mtd.getPreDbName(dt1) + ".dbo.[t_MFG_ProcessDataCollection] t1");
                            sbsql.AppendLine("  left join AMMWS.dbo.[t_MFG_ProcessConfig] t2 on t1.ProcessType= t2.ConfigSN and t2.ConfigGroup= '" + confGrp + "'");
                            sbsql.AppendLine("  WHERE [WorkOrderNo] = '" + WorkOrderNo + "' and[Batch] = " + Batch + " and[AttributeID] = '" + sAttributeID + "'");
                            sbsql.AppendLine("  " + confFilt + "");
                            sbsql.AppendLine("   union");
                            sql = sbsql.ToString();
                        }
                        sbsql.Clear();
                        // @startTime is the earliest CreateTime across both databases, the zero
                        // point for XValues.
                        sbsql.AppendLine(" declare @startTime as datetime");
                        sbsql.AppendLine(" select @startTime = min([CreateTime]) from");
                        sbsql.AppendLine(" (");
                        sbsql.AppendLine("  " + sqlpre + "");
                        sbsql.AppendLine("  select [CreateTime] from " + Mtd.getDbName(dt1) + ".dbo.[t_MFG_ProcessDataCollection]");
                        sbsql.AppendLine("  WHERE [WorkOrderNo] = '" + WorkOrderNo + "' and[Batch] = " + Batch + " and[AttributeID] = '" + sAttributeID + "'");
                        sbsql.AppendLine("  " + confFilt + "");
                        sbsql.AppendLine(" ) a");
                        // ValueIndex ranks the second offsets with dense_rank minus 1, so readings
                        // in the same second share an index: offsets 0, 0 and 5 give ValueIndex 0,
                        // 0, 1 and XValues 0, 0, 5.
                        sbsql.AppendLine(" select(cast(dense_rank() over(order by  DATEDIFF(ss, @startTime,[CreateTime])) as int) - 1) as ValueIndex");
                        sbsql.AppendLine(" , DATEDIFF(ss, @startTime,[CreateTime]) as XValues");
                        // decimal(10,1) keeps one decimal place, so 12.36 comes back as 12.4.
                        sbsql.AppendLine(" , cast([AttributeValue] as decimal(10, 1)) as YValues, [CreateTime] as XTimes");
                        // In this branch ProcessName holds the LanguageWordCode, not translated
                        // text.
                        sbsql.AppendLine(" , ProcessType,LanguageWordCode ProcessName from");
                        sbsql.AppendLine(" (");
                        sbsql.AppendLine("  " + sql + "");
                        sbsql.AppendLine("   select t1.ID, t1.CreateTime, t1.AttributeValue, t1.ProcessType, t2.LanguageWordCode");
                        sbsql.AppendLine("  from " + Mtd.getDbName(dt1) + ".dbo.[t_MFG_ProcessDataCollection] t1");
                        sbsql.AppendLine("  left join AMMWS.dbo.[t_MFG_ProcessConfig] t2 on t1.ProcessType= t2.ConfigSN and t2.ConfigGroup= '" + confGrp + "'");
                        sbsql.AppendLine("  WHERE [WorkOrderNo] = '" + WorkOrderNo + "' and[Batch] = "+ Batch + " and[AttributeID] = '" + sAttributeID + "'");
                        sbsql.AppendLine("  " + confFilt + "");
                        sbsql.AppendLine(" ) b");



                        dt = db.ExecuteDataTable(sbsql.ToString());
                    }
                    else
                    {
                        // Without the word bank, reads AMMWS directly with no date-based database
                        // choice and translates names in SQL.
                        sbsql.Clear();
                        sbsql.Append(" declare @startTime as datetime ");
                        sbsql.Append(" select @startTime=min([CreateTime]) from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] ");
                        sbsql.AppendFormat(" WHERE [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' ", WorkOrderNo, Batch, sAttributeID);
                        // Ranking by ID gives distinct IDs distinct indexes from 0 in ID order;
                        // XValues is seconds since the earliest reading of the same order, batch
                        // and attribute.
                        sbsql.Append("select (cast(dense_rank() over(order by t1.[ID]) as int)-1) as ValueIndex,DATEDIFF(ss,@startTime,[CreateTime]) as XValues,cast(t1.[AttributeValue] as decimal(10,1)) as YValues, t1.[CreateTime] as XTimes ");
                        sbsql.Append(" ,t1.ProcessType,t3.LanguageText ProcessName from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] t1 ");
                        sbsql.Append(" left join [AMMWS].[dbo].[t_MFG_ProcessConfig] t2 on t1.ProcessType=t2.ConfigSN and t2.ConfigGroup='A' ");
                        // Both joins are left joins, so readings with no config or no translation
                        // in langcode still appear with a null ProcessName.
                        sbsql.AppendFormat(" left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t3 on t2.LanguageWordCode=t3.WordCode and t3.LanguageCode='{0}' ", langcode);
                        sbsql.AppendFormat(" WHERE [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' ", WorkOrderNo, Batch, sAttributeID);
                        dt = db.ExecuteDataTable(sbsql.ToString());
                    }
                }
                else
                {
                    // Integrated mode: MES data comes from PMS_DC through db, otherwise from AMMWS
                    // through dbl.
                    if (Mtd.MESExist)
                    {
                        if (d_WordBank_XML.IfUseXmlWordBank())
                        {
                            sbsql.Append(" declare @startTime as datetime ");
                            sbsql.Append(" select @startTime=min([CreateTime]) from [PMS_DC].[dbo].[t_MFG_ProcessDataCollection] ");
                            // Format slots {3} and {4} take BU_Code and MachineID, after work
                            // order, batch and attribute in {0} to {2}.
                            sbsql.AppendFormat(" WHERE Corp='{3}' and LineID={4} and [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' ", WorkOrderNo, Batch, sAttributeID, Mtd.BU_Code, Mtd.MachineID);
                            sbsql.Append("select (cast(dense_rank() over(order by t1.[ID]) as int)-1) as ValueIndex,DATEDIFF(ss,@startTime,[CreateTime]) as XValues,cast(t1.[AttributeValue] as decimal(10,1)) as YValues, t1.[CreateTime] as XTimes ");
                            // Word bank case: ProcessName is the word code from
                            // t_MFG_ProcessConfig.
                            sbsql.Append(" ,t1.ProcessType,t2.LanguageWordCode ProcessName from [PMS_DC].[dbo].[t_MFG_ProcessDataCollection] t1 ");
                            sbsql.Append(" left join [AMMWS].[dbo].[t_MFG_ProcessConfig] t2 on t1.ProcessType=t2.ConfigSN and t2.ConfigGroup='A' ");

                            sbsql.AppendFormat(" WHERE t1.Corp='{3}' and t1.LineID={4} and [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' ", WorkOrderNo, Batch, sAttributeID, Mtd.BU_Code, Mtd.MachineID);
                            dt = db.ExecuteDataTable(sbsql.ToString());
                        }
                        else
                        {
                            sbsql.Append(" declare @startTime as datetime ");
                            sbsql.Append(" select @startTime=min([CreateTime]) from [PMS_DC].[dbo].[t_MFG_ProcessDataCollection] ");
                            sbsql.AppendFormat(" WHERE Corp='{3}' and LineID={4} and [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' ", WorkOrderNo, Batch, sAttributeID, Mtd.BU_Code, Mtd.MachineID);
                            sbsql.Append("select (cast(dense_rank() over(order by t1.[ID]) as int)-1) as ValueIndex,DATEDIFF(ss,@startTime,[CreateTime]) as XValues,cast(t1.[AttributeValue] as decimal(10,1)) as YValues, t1.[CreateTime] as XTimes ");
                            sbsql.Append(" ,t1.ProcessType,t3.LanguageText ProcessName from [PMS_DC].[dbo].[t_MFG_ProcessDataCollection] t1 ");
                            sbsql.Append(" left join [AMMWS].[dbo].[t_MFG_ProcessConfig] t2 on t1.ProcessType=t2.ConfigSN and t2.ConfigGroup='A' ");
                            // Translated text for langcode replaces the word code when the word
                            // bank is off.
                            sbsql.AppendFormat(" left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t3 on t2.LanguageWordCode=t3.WordCode and t3.LanguageCode='{0}' ", langcode);

                            sbsql.AppendFormat(" WHERE t1.Corp='{3}' and t1.LineID={4} and [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' ", WorkOrderNo, Batch, sAttributeID, Mtd.BU_Code, Mtd.MachineID);
                            dt = db.ExecuteDataTable(sbsql.ToString());
                        }
                    }
                    else
                    {
                        if (d_WordBank_XML.IfUseXmlWordBank())
                        {

                            sbsql.Append(" declare @startTime as datetime ");
                            sbsql.Append(" select @startTime=min([CreateTime]) from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] ");
                            sbsql.AppendFormat(" WHERE [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' ", WorkOrderNo, Batch, sAttributeID);
                            sbsql.Append("select (cast(dense_rank() over(order by t1.[ID]) as int)-1) as ValueIndex,DATEDIFF(ss,@startTime,[CreateTime]) as XValues,cast(t1.[AttributeValue] as decimal(10,1)) as YValues, t1.[CreateTime] as XTimes ");
                            sbsql.Append(" ,t1.ProcessType,t2.LanguageWordCode ProcessName from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] t1 ");
                            sbsql.Append(" left join [AMMWS].[dbo].[t_MFG_ProcessConfig] t2 on t1.ProcessType=t2.ConfigSN and t2.ConfigGroup='A' ");
                            sbsql.AppendFormat(" WHERE [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' ", WorkOrderNo, Batch, sAttributeID);
                            // Integrated without MES goes through dbl, the same helper
                            // GetWorkOrder and GetBatch use in this mode.
                            dt = dbl.ExecuteDataTable(sbsql.ToString());

                        }
                        else
                        {
                            sbsql.Append(" declare @startTime as datetime ");
                            sbsql.Append(" select @startTime=min([CreateTime]) from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] ");
                            sbsql.AppendFormat(" WHERE [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' ", WorkOrderNo, Batch, sAttributeID);
                            sbsql.Append("select (cast(dense_rank() over(order by t1.[ID]) as int)-1) as ValueIndex,DATEDIFF(ss,@startTime,[CreateTime]) as XValues,cast(t1.[AttributeValue] as decimal(10,1)) as YValues, t1.[CreateTime] as XTimes ");
                            sbsql.Append(" ,t1.ProcessType,t3.LanguageText ProcessName from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] t1 ");
                            sbsql.Append(" left join [AMMWS].[dbo].[t_MFG_ProcessConfig] t2 on t1.ProcessType=t2.ConfigSN and t2.ConfigGroup='A' ");
                            sbsql.AppendFormat(" left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t3 on t2.LanguageWordCode=t3.WordCode and t3.LanguageCode='{0}' ", langcode);
                            sbsql.AppendFormat(" WHERE [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' ", WorkOrderNo, Batch, sAttributeID);
                            dt = dbl.ExecuteDataTable(sbsql.ToString());


                        }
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
        /// Returns one row of constant temperature timings for a batch, or no rows if any input
        /// value is missing. StartTime is the latest Start of ProcessSN 1, StepEndTime the latest
        /// End of ProcessType 12 and SetSecTime the largest Setting in seconds.
        /// </summary>
        public DataTable GetConstantTemperatureTime(string WorkOrderNo, string Batch)
        {
            try
            {                
                WorkOrderNo = EscapeSql(WorkOrderNo);
                Batch = SqlNumber(Batch);
                string langcode = Mtd.Language;
                StringBuilder sbsql = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    // The script runs as one batch, so the T-SQL variables carry the three lookups
                    // into the final select.
                    sbsql.AppendLine(" declare @StartTime as datetime,@StepStartTime as datetime,@StepEndTime as datetime,@SetSecTime as int,@StepStartSecTime as int,@StepEndSecTime as int ");
                    sbsql.AppendLine(" select @StartTime=max(cast([AttributeValue] as datetime)) from ");
                    sbsql.AppendLine(" (select [AttributeValue] from [AMMWS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbsql.AppendLine(string.Format(" where [WorkOrderNo]='{0}' and [Batch]={1} and [ProcessSN]=1 and [AttributeGroup]='ProcessTime' and [AttributeID]='Start') t1 ", WorkOrderNo, Batch));
                    sbsql.AppendLine(" select @StepEndTime=max(cast([AttributeValue] as datetime)) from [AMMWS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbsql.AppendLine(string.Format(" where [WorkOrderNo]='{0}' and [Batch]={1} and [ProcessType]=12 and [AttributeGroup]='ProcessTime' and [AttributeID]='End' ", WorkOrderNo, Batch));
                    sbsql.AppendLine(" select @SetSecTime=max(cast([AttributeValue] as int)) from [AMMWS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbsql.AppendLine(string.Format(" where [WorkOrderNo]='{0}' and [Batch]={1} and [ProcessType]=12 and [AttributeGroup]='Time' and [AttributeID]='Setting' ", WorkOrderNo, Batch));
                    // If any lookup finds nothing, max yields null and the where 1=0 select
                    // returns an empty result, so callers must check the row count.
                    sbsql.AppendLine(" if(@StartTime is null or @StepEndTime is null or @SetSecTime is null) ");
                    sbsql.AppendLine(" begin ");
                    sbsql.AppendLine("   select @StartTime,@StepStartTime,@StepEndTime,@SetSecTime,@StepStartSecTime,@StepEndSecTime where 1=0 ");
                    sbsql.AppendLine(" end ");
                    sbsql.AppendLine(" else ");
                    sbsql.AppendLine(" begin ");
                    // Worked trace: StartTime 08:00:00, StepEndTime 08:30:00 and SetSecTime 600
                    // give StepStartTime 08:40:00, StepStartSecTime 2400 and StepEndSecTime 3000.
                    sbsql.AppendLine("   set @StepStartTime=DATEADD(ss,@SetSecTime,@StepEndTime) ");
                    sbsql.AppendLine("   set @StepStartSecTime=DATEDIFF(ss,@StartTime,@StepStartTime) ");
                    sbsql.AppendLine("   set @StepEndSecTime=@StepStartSecTime+@SetSecTime ");
                    sbsql.AppendLine("   select @StartTime as StartTime,@StepStartTime as StepStartTime,@StepEndTime as StepEndTime,@SetSecTime as SetSecTime,@StepStartSecTime as StepStartSecTime,@StepEndSecTime as StepEndSecTime ");
                    sbsql.AppendLine(" end ");
                }
                else
                {                    
                    // Same script against the PMS database for integrated mode, still sent through
                    // db.
                    sbsql.AppendLine(" declare @StartTime as datetime,@StepStartTime as datetime,@StepEndTime as datetime,@SetSecTime as int,@StepStartSecTime as int,@StepEndSecTime as int ");
                    sbsql.AppendLine(" select @StartTime=max(cast([AttributeValue] as datetime)) from ");
                    sbsql.AppendLine(" (select [AttributeValue] from [PMS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbsql.AppendLine(string.Format(" where [WorkOrderNo]='{0}' and [Batch]={1} and [ProcessSN]=1 and [AttributeGroup]='ProcessTime' and [AttributeID]='Start') t1 ", WorkOrderNo, Batch));
                    sbsql.AppendLine(" select @StepEndTime=max(cast([AttributeValue] as datetime)) from [PMS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbsql.AppendLine(string.Format(" where [WorkOrderNo]='{0}' and [Batch]={1} and [ProcessType]=12 and [AttributeGroup]='ProcessTime' and [AttributeID]='End' ", WorkOrderNo, Batch));
                    sbsql.AppendLine(" select @SetSecTime=max(cast([AttributeValue] as int)) from [PMS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbsql.AppendLine(string.Format(" where [WorkOrderNo]='{0}' and [Batch]={1} and [ProcessType]=12 and [AttributeGroup]='Time' and [AttributeID]='Setting' ", WorkOrderNo, Batch));
                    sbsql.AppendLine(" if(@StartTime is null or @StepEndTime is null or @SetSecTime is null) ");
                    sbsql.AppendLine(" begin ");
                    sbsql.AppendLine("   select @StartTime,@StepStartTime,@StepEndTime,@SetSecTime,@StepStartSecTime,@StepEndSecTime where 1=0 ");
                    sbsql.AppendLine(" end ");
                    sbsql.AppendLine(" else ");
                    sbsql.AppendLine(" begin ");
                    sbsql.AppendLine("   set @StepStartTime=DATEADD(ss,@SetSecTime,@StepEndTime) ");
                    sbsql.AppendLine("   set @StepStartSecTime=DATEDIFF(ss,@StartTime,@StepStartTime) ");
                    sbsql.AppendLine("   set @StepEndSecTime=@StepStartSecTime+@SetSecTime ");
                    sbsql.AppendLine("   select @StartTime as StartTime,@StepStartTime as StepStartTime,@StepEndTime as StepEndTime,@SetSecTime as SetSecTime,@StepStartSecTime as StepStartSecTime,@StepEndSecTime as StepEndSecTime ");
                    sbsql.AppendLine(" end ");
                }
                return db.ExecuteDataTable(sbsql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns every Setting value recorded in the Time group for process type 12 of the batch,
        /// with no max taken, so several rows can come back; AMMWS or PMS is picked by
        /// IntegratedDbMode and the query goes through db.
        /// </summary>
        public DataTable GetConstantTemperatureSettingTime(string WorkOrderNo, string Batch)
        {
            try
            {
                WorkOrderNo = EscapeSql(WorkOrderNo);
                Batch = SqlNumber(Batch);
                string langcode = Mtd.Language;
                StringBuilder sbsql = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    sbsql.AppendLine(" select [AttributeValue] from [AMMWS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbsql.AppendLine(string.Format(" where [WorkOrderNo]='{0}' and [Batch]={1} and ProcessType=12 and [AttributeGroup]='Time' and [AttributeID]='Setting' ", WorkOrderNo, Batch));
                }
                else
                {
                    sbsql.AppendLine(" select [AttributeValue] from [PMS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbsql.AppendLine(string.Format(" where [WorkOrderNo]='{0}' and [Batch]={1} and ProcessType=12 and [AttributeGroup]='Time' and [AttributeID]='Setting' ", WorkOrderNo, Batch));
                }
                return db.ExecuteDataTable(sbsql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns work order, formula code and name for up to two work orders in one query, e.g.
        /// to compare them. The left join keeps a work order with no formula and leaves FormulaCode
        /// and FormulaName null.
        /// </summary>
        public DataTable GetFormulaNoByWorkOrderNo(string WorkOrderNo1,string WorkOrderNo2)
        {
            try
            {
                WorkOrderNo1 = EscapeSql(WorkOrderNo1);
                WorkOrderNo2 = EscapeSql(WorkOrderNo2);
                StringBuilder sbsql = new StringBuilder();
                // Both branches build the same AMMWS query, so IntegratedDbMode does not change
                // the result.
                if (!Mtd.IntegratedDbMode)
                {
                    sbsql.AppendLine(" SELECT [WorkOrderNo],[FormulaCode],[FormulaName] FROM [AMMWS].[dbo].[t_MFG_WorkOrder] t1 left join [AMMWS].[dbo].[t_MFG_Formula] t2 on t1.FormulaGUID=t2.GUID ");
                    // Passing the same number twice returns that work order's rows once, since the
                    // or matches each row a single time.
                    sbsql.AppendLine(string.Format(" where t1.WorkOrderNo='{0}' or t1.WorkOrderNo='{1}' ",WorkOrderNo1,WorkOrderNo2));
                }
                else
                {
                    sbsql.AppendLine(" SELECT [WorkOrderNo],[FormulaCode],[FormulaName] FROM [AMMWS].[dbo].[t_MFG_WorkOrder] t1 left join [AMMWS].[dbo].[t_MFG_Formula] t2 on t1.FormulaGUID=t2.GUID ");
                    sbsql.AppendLine(string.Format(" where t1.WorkOrderNo='{0}' or t1.WorkOrderNo='{1}' ", WorkOrderNo1, WorkOrderNo2));
                }
                return db.ExecuteDataTable(sbsql.ToString());
            }
            catch
            {
                throw;
            }
        }
    }
}
