/*
 * Data access for the main form. It bulk-saves DataTables into named tables, checks a scanned
 * material barcode against the buckets and channels of the current machine, books scanned barcodes
 * as bucket stock, writes alarm rows and reports database file sizes. Barcode and stock tables are
 * reached through Tanks.LineInventory, while buckets and channels come from the local connection.
 * Caller values and Common.Mtd settings are placed into SQL text, with string values passed
 * through SqlText first, and all methods share the dbHelper.DB built by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using AutoScale.Model;
using System.Net.Sockets;

namespace AutoScale.DAL
{
    public class D_MainForm
    {
        /// <summary>
        /// 数据库
        /// </summary>
        dbHelper.DB _db;
       

        /// <summary> 
        /// 初始化数据库对象
        /// </summary> 
        public D_MainForm()
        {
            _db = new dbHelper.DB();
        }
        public D_MainForm(string connStr, string dbIp)
        {
            _db = new dbHelper.DB(connStr,dbIp);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal; for example,
        /// ab'c becomes ab''c. Convert.ToString turns a null object into an empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 保存表中
        /// </summary>
        /// <param name="TableName">Table name</param>
        /// <param name="dt">datatable</param>
        public void SaveDataTableToDB(string TableName, DataTable dt, string sql, bool DeleteByMachineID = false)
        {
			try
            {
                // The table name goes into SQL unquoted, so a name containing a space, semicolon,
                // single quote or hyphen is refused. A null name passes this test.
                if (TableName != null && TableName.IndexOfAny(new char[] { ' ', ';', '\'', '-' }) >= 0)
                {
                    throw new ArgumentException("Invalid table name", "TableName");
                }

                StringBuilder sb = new StringBuilder();
                // With DeleteByMachineID false the whole table is emptied; otherwise only rows for
                // this machine's MachineID and BU_Code from Common.Mtd are deleted. The clearing
                // is its own call made before the save, so if the save throws, the rows are
                // already gone.
                if (DeleteByMachineID == false)
                {
                    //初始化表中数据
                    sb.AppendFormat("truncate table {0}", TableName);
                    _db.ExecuteNonQuery(sb.ToString());
                }
                else
                {
                    sb.AppendFormat("delete from {0} where MachineID={1} and Corp='{2}'", TableName, Common.Mtd.MachineID, SqlText(Common.Mtd.BU_Code));
                    _db.ExecuteNonQuery(sb.ToString());
                }

                //存储数据
                if (string.IsNullOrEmpty(sql))
                {
                    // The where 1=0 query returns no rows but carries the table's columns, and it
                    // is given to the save call together with dt. A caller's sql is used instead
                    // when one is passed.
                    _db.SaveDataTableToDB(string.Format("select * from {0} where 1=0", TableName), dt);
                }
                else
                {
                    _db.SaveDataTableToDB(sql, dt);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 测试数据库连接
        /// </summary>
        public void TestDBConn()
        {
            try
            {
                _db.TestDBConn();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 判断条码是否可用
        /// </summary>
        /// <param name="BarcodeNO"></param>
        /// <returns></returns>
        public List<BarcodeScanningModel> IsValidBarcode(string BarcodeNO,ref int ErrorNo)
        {
            // ErrorNo is reset to 0, then set to 91 (not found), 92 (row one not bound), 93 (used
            // while BarcodeCheckingType is not "2") or 94 (expired while MaterialNeedExpDate is
            // true). Only the first test that applies is reported. When ErrorNo stays 0 the list
            // holds at least one entry, since row one passed the binding test; on any error the
            // list is empty.
            ErrorNo = 0;
            List<BarcodeScanningModel> lBSM = new List<BarcodeScanningModel>();
            BarcodeScanningModel BSM = new BarcodeScanningModel();

            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select t1.BeUsed,t1.ExpirationDate,ISNULL( t2.[PlcBucketNo] ,0) BucketNo,ISNULL(t3.ChannelType,0) ChannelType ");
                sb.AppendLine(" from Tanks.LineInventory.dbo.t_BAS_MaterialBarcode t1");
                sb.AppendLine(" left join t_BAS_Buckets t2 on t1.MaterialNo=t2.MaterialNo");
                sb.AppendLine(" left join t_BAS_MachineChannels t3 on t3.BucketID = t2.id ");
                // Limiting ChannelType to ScaleType.Length keeps every joined channel type a valid
                // 1-based position for the Substring calls below. A channel beyond that length is
                // treated as not bound.
                sb.AppendLine(string.Format(" and t3.MachineID ={0} and t3.ChannelType <= {1}", Common.Mtd.MachineID, Common.Mtd.ScaleType.Length));

                sb.AppendFormat(" where t1.Barcode='{0}'", SqlText(BarcodeNO));
                // Buckets with a channel on this machine come first, so row one is bound when any is.
                sb.Append(" order by ChannelType desc");
                DataTable dm = _db.ExecuteDataTable(sb.ToString());

                if (dm.Rows.Count <= 0)
                {
                    //条码号不存在
                    ErrorNo = 91;
                }
                else if (int.Parse(dm.Rows[0]["BucketNo"].ToString()) == 0 || int.Parse(dm.Rows[0]["ChannelType"].ToString()) == 0)
                {
                    //未绑定
                    ErrorNo = 92;
                }
                else if (dm.Rows[0]["BeUsed"].ToString().ToUpper() == "TRUE")
                {
                    //条码已经被扫
                    if (Common.Mtd.BarcodeCheckingType == "2")
                    {
                        foreach (DataRow dr in dm.Rows)
                        {
                            BSM = new BarcodeScanningModel();
                            int chanType = int.Parse(dr["ChannelType"].ToString());
                            // A bucket with no channel on this machine (ChannelType 0) is left out.
                            if (chanType == 0) continue;
                            // The ScaleType character at position ChannelType decides the value:
                            // "P" gives 1 and anything else gives 3. For example, ScaleType "PQ"
                            // maps ChannelType 1 to 1 and ChannelType 2 to 3.
                            chanType = Common.Mtd.ScaleType.Substring(chanType - 1, 1) == "P" ? 1 : 3;
                            BSM.ChannelType = chanType;
                            BSM.BucketNo = int.Parse(dr["BucketNo"].ToString());
                            lBSM.Add(BSM);
                        }
                    }
                    else
                    {
                        ErrorNo = 93;
                    }
                }
                else if (DateTime.Parse(dm.Rows[0]["ExpirationDate"].ToString()) < DateTime.Now)
                {
                    if (Common.Mtd.MaterialNeedExpDate == false)
                    {
                        foreach (DataRow dr in dm.Rows)
                        {

                            BSM = new BarcodeScanningModel();
                            int chanType = int.Parse(dr["ChannelType"].ToString());
                            if (chanType == 0) continue;
                            chanType = Common.Mtd.ScaleType.Substring(chanType - 1, 1) == "P" ? 1 : 3;
                            BSM.ChannelType = chanType;
                            BSM.BucketNo = int.Parse(dr["BucketNo"].ToString());
                            lBSM.Add(BSM);

                        }
                    }
                    else
                    {
                        ErrorNo = 94;
                    }

                }
                else
                {
                    // Valid, unused, unexpired barcode: one entry for each row that has a channel,
                    // using the same mapping as above.
                    foreach (DataRow dr in dm.Rows)
                    {
                        BSM = new BarcodeScanningModel();
                        int chanType = int.Parse(dr["ChannelType"].ToString());
                        if (chanType == 0) continue;
                        chanType = Common.Mtd.ScaleType.Substring(chanType - 1, 1) == "P" ? 1 : 3; //注：由于之前是用1,2在代码中控制放下层或者放上层，所以要用1,3，但DB数据已修改，所以把这里的反过来了
                        BSM.ChannelType = chanType;
                        BSM.BucketNo = int.Parse(dr["BucketNo"].ToString());
                        lBSM.Add(BSM);
                    }
                }

            }

            catch (Exception)
            {
                throw;
            }

            return lBSM;
        }


        /// <summary>
        /// 添加报警记录
        /// </summary>
        /// <param name="am"></param>
        public void AddAlarmLog(AlarmModel am)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // AlarmTime comes from the database server's getdate(), not the client clock; the
                // other four values are quoted through SqlText.
                sb.AppendFormat(
                    "insert into t_SYS_AlarmLog(AlarmGroup,AlarmTime,AlarmCode,AlarmMsg,Notes) values('{0}',getdate(),'{1}','{2}','{3}')"
                    , SqlText(am.AlarmGroup), SqlText(am.AlarmCode), SqlText(am.AlarmMsg), SqlText(am.AlarmNote));

                _db.ExecuteNonQuery(sb.ToString());
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 添加条码扫描记录,并使可用库存数+1
        /// </summary>
        /// <param name="mbm"></param>
        public void AddBarcodeToBucket(MaterialBarcodeModel mbm)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                // A barcode with no stock row yet gets a new one, and a barcode that already has
                // one gets its UnitBarcodeWeight added again.
                sb.AppendLine(string.Format("select COUNT(Barcode) from Tanks.LineInventory.dbo.t_BAS_BucketStock where Barcode='{0}'", SqlText(mbm.Barcode)));
                int cnt = int.Parse(_db.ExecuteScalar(sb.ToString()).ToString());

                if (cnt == 0)
                {
                    sb.Clear();
                    // The new row takes the barcode's material, sets Qty and SignedQty both to
                    // UnitBarcodeWeight and takes op1 from the model. It selects rows only while
                    // BeUsed is 0 and the bucket matches mbm.BucketNo, so it can insert nothing.
                    sb.AppendLine("insert into Tanks.LineInventory.dbo.t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,Barcode,op1) select t1.MaterialNo,t2.BucketNo,UnitBarcodeWeight,UnitBarcodeWeight,Barcode,");
                    sb.AppendLine(string.Format("'{0}' from Tanks.LineInventory.dbo.t_BAS_MaterialBarcode t1 left join t_BAS_Buckets t2 on t1.MaterialNo=t2.MaterialNo  where Barcode='{2}' and BeUsed=0 and BucketNo='{3}'", SqlText(mbm.op1), Common.Mtd.MachineID, SqlText(mbm.Barcode), SqlText(mbm.BucketNo)));
                    _db.ExecuteNonQuery(sb.ToString());

                    sb.Clear();
                    // Marking the barcode used is a separate call and runs however many rows the
                    // insert added.
                    sb.AppendFormat("update Tanks.LineInventory.dbo.t_BAS_MaterialBarcode set BeUsed=1 where Barcode='{0}'", SqlText(mbm.Barcode));
                    _db.ExecuteNonQuery(sb.ToString());
                }
                else
                {
                    sb.Clear();
                    // Adds the barcode weight to both quantities, treating a null quantity as 0,
                    // and sets Validflag to 1; for example, Qty 5 with weight 2 becomes 7.
                    sb.AppendFormat("update Tanks.LineInventory.dbo.t_BAS_BucketStock set Qty=ISNULL(Qty,0)+t1.UnitBarcodeWeight,SignedQty=ISNULL(SignedQty,0)+t1.UnitBarcodeWeight,Validflag=1 from Tanks.LineInventory.dbo.t_BAS_MaterialBarcode t1 where t_BAS_BucketStock.Barcode=t1.Barcode and t1.Barcode='{0}'", SqlText(mbm.Barcode));
                    _db.ExecuteNonQuery(sb.ToString());
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// 获取当前数据库大小
        /// </summary>
        public DataTable getAMMWSSize()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // sysfiles.size counts 8 KB pages, so size * 8192 / 1024 / 1024 gives megabytes;
                // for example, 640 pages is 5 MB. One row comes back per data or log file of
                // AMMWS.
                sb.AppendLine("select name, convert(float,size) * (8192.0/1024.0)/1024. size  from AMMWS.dbo.sysfiles");

                return _db.ExecuteDataTable(sb.ToString());
                
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
