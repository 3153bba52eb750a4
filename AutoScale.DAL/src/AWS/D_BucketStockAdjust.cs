/*
 * Reads per-bucket stock totals and records stock adjustments, choosing table locations by
 * Common.Mtd.IntegratedDbMode. Outside integrated mode, the stock tables are reached through the
 * Tanks linked server with four-part names. In integrated mode the LineInventory database is
 * queried directly, and rows are tied to MachineID 0. GetBucketStock supplies current quantities,
 * and SaveBucketStockAdjustment inserts one adjustment row per model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using AutoScale.Model;

namespace AutoScale.DAL.AWS
{
    public class D_BucketStockAdjust
    {
         private dbHelper.DB _db;

        /// <summary>
        /// 默认构造函数.
        /// </summary>
        public D_BucketStockAdjust()
        {
            _db = new dbHelper.DB();
          
        }

        /// <summary>
        /// 重载构造函数.
        /// </summary>
        public D_BucketStockAdjust(string connStr, string dbIp)
        {
            _db = new dbHelper.DB(connStr, dbIp);
        }

        /// <summary>
        /// Doubles single quotes for use inside '...' literals; here it is applied only to
        /// MaterialNo and BucketNo.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 获取所有桶的总数
        /// </summary>
        public DataTable GetBucketStock()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();

                // Both modes exclude buckets with a null or empty MaterialNo. Stock is
                // SUM(SignedQty) per AreaNo and BucketNo over rows with Validflag=1, and the left
                // join keeps buckets that have no such rows.
                if(!Common.Mtd.IntegratedDbMode)
                {
                    // ISNULL turns a missing total into 0, e.g. a bucket with no valid stock rows
                    // reports Qty 0 and Qty2 0. Qty and Qty2 always start equal.
                    strSql.AppendLine("select t1.AreaNo,t1.BucketNo,t1.MaterialNo,t3.PartName,ISNULL(t2.Qty,0) as Qty,ISNULL(t2.Qty,0) Qty2 from t_BAS_Buckets t1 ");
                    strSql.AppendLine(" left join (select AreaNo,BucketNo,SUM(SignedQty) Qty from Tanks.LineInventory.dbo.t_BAS_BucketStock where Validflag=1 group by AreaNo,BucketNo) t2 ");
                    strSql.AppendLine(" on t1.AreaNo=t2.AreaNo and t1.BucketNo=t2.BucketNo left join t_BAS_Parts t3 on t1.MaterialNo=t3.PartNo where t1.MaterialNo is not null and t1.MaterialNo<>'' order by AreaNo,BucketNo");
                }
                else
                {
                    // In this branch a bucket without valid stock keeps NULL in Qty and Qty2, and
                    // only stock with MachineID 0 is summed.
                    strSql.AppendLine("select t1.AreaNo,t1.BucketNo,t1.MaterialNo,t3.PartName,t2.Qty,t2.Qty Qty2 from [LineInventory].[dbo].t_BAS_Buckets t1 ");
                    strSql.AppendLine(" left join (select AreaNo,BucketNo,SUM(SignedQty) Qty from LineInventory.dbo.t_BAS_BucketStock where MachineID=0 and Validflag=1 group by AreaNo,BucketNo) t2 ");

                    strSql.AppendLine(" on t1.AreaNo=t2.AreaNo and t1.BucketNo=t2.BucketNo left join t_BAS_Parts t3 on t1.MaterialNo=t3.PartNo where t1.MaterialNo is not null and t1.MaterialNo<>'' order by AreaNo,BucketNo");
                }
                return _db.ExecuteDataTable(strSql.ToString());
            }

            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存调整数据
        /// </summary>
        public void SaveBucketStockAdjustment(List<BucketStockAdjustmentModel> lt)
        {
            try
            {
                StringBuilder strsql = new StringBuilder();
                // Each model's INSERT is executed as soon as it is built, and no transaction is
                // opened here. An exception stops the loop after the rows already sent, and an
                // empty list runs nothing.
                foreach (BucketStockAdjustmentModel m in lt)
                {
                    if (!Common.Mtd.IntegratedDbMode)
                    {
                        // Qty, AdjustFlag and AreaNo are written unquoted, so their ToString text
                        // must form valid SQL numeric literals.
                        strsql.AppendFormat("Insert into Tanks.LineInventory.dbo.t_BAS_BucketStockAdjustment(MaterialNo,BucketNo,Qty,AdjustFlag,AreaNo) VALUES('{0}','{1}',{2},{3},{4})",
                               EscapeSql(m.MaterialNo), EscapeSql(m.BucketNo), m.Qty, m.AdjustFlag, m.AreaNo);
                    }
                    else
                    {
                        // MachineID 0 matches the filter that GetBucketStock uses in integrated
                        // mode.
                        strsql.AppendFormat("Insert into LineInventory.dbo.t_BAS_BucketStockAdjustment(MachineID,MaterialNo,BucketNo,Qty,AdjustFlag,AreaNo) VALUES(0,'{0}','{1}',{2},{3},{4})",
                                           EscapeSql(m.MaterialNo), EscapeSql(m.BucketNo), m.Qty, m.AdjustFlag, m.AreaNo);
                    }

                    _db.ExecuteNonQuery(strsql.ToString());
                    // Clearing after each execution keeps the next statement from carrying the
                    // previous INSERT.
                    strsql.Clear();

                }            
            }

            catch
            {
                throw;
            }
        }

    }
}
