/*
 * Maintains the tank table t_BAS_Buckets and the machine channel table t_BAS_MachineChannels. Each
 * channel points at a tank through BucketID, and a tank carries the material number it holds. The
 * static Mtd.IntegratedDbMode flag picks the tables: the local ones when it is off, and the
 * LineInventory.dbo ones when it is on; most channel queries also filter by Corp in that mode.
 * GetTanksAndQty does not branch on the flag. GetChannels fills a machine's channel list from a
 * template table the first time it finds no rows, and SaveChannels writes grid edits before
 * working out which channels are enabled.
 */
using System;
using System.Data;
using System.Data.Sql;
using System.Text;
using System.Windows.Forms;
using dbHelper;
using Common;

namespace AutoScale.DAL.AWS
{
    public class D_TanksConfig
    {
        # region 公共方法

        private DB _db;
        public D_TanksConfig()
        {
            _db = new DB();
        }

        public D_TanksConfig(string connStr, string dbIp)
        {
            _db = new DB(connStr, dbIp);
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a SQL string literal. A null value
        /// becomes empty text.
        /// </summary>
        private static string SqlStr(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 当前Tanks配置
        /// </summary>
        /// <returns></returns>
        public DataTable GetTanks()
        {
            try
            {
                // In the shared mode the tank table is reached in the LineInventory database by a
                // three-part name. In neither mode are tanks filtered by Corp or machine.
                if (!Mtd.IntegratedDbMode)
                {
                    return _db.ExecuteDataTable("select id,AreaNo,BucketGroup,BucketNo,PlcBucketNo,EditTime from t_BAS_Buckets order by AreaNo,BucketNo");

                }
                else
                {
                    return _db.ExecuteDataTable("select id,AreaNo,BucketGroup,BucketNo,PlcBucketNo,EditTime from LineInventory.dbo.t_BAS_Buckets order by AreaNo,BucketNo");

                }

            }
            catch
            {
                throw; 
            }
        }

        /// <summary>
        /// 组别是否被使用
        /// </summary>
        /// <param name="s_id">id</param>
        /// <param name="sBucketGroup">组别</param>
        /// <param name="s_PartNo">PartNo</param>
        /// <returns>boolean</returns>
        public bool IsBucketGroupExist(string s_id,string sBucketGroup, string s_PartNo)
        {
            try
            {
                string strSql = "";
                if (!Mtd.IntegratedDbMode)
                {
                    // Counts the other tanks (id not equal to s_id) in the same group whose
                    // material label differs from s_PartNo. The label is MaterialNo + '-' +
                    // PartName, so callers must pass s_PartNo in that form. Example: group A holds
                    // tank 5 labelled M1-Bolt. Checking tank 7 with M2-Nut counts 1 and returns
                    // true; checking it with M1-Bolt counts 0 and returns false. A tank whose part
                    // is unknown has a NULL label, so the != test drops it.
                    strSql = string.Format("select COUNT(id) from "
                                        + "(select t1.id,AreaNo,t1.BucketGroup,BucketNo,t1.MaterialNo+'-'+t2.PartName AS PartNo "
                                        + " from t_BAS_Buckets t1 "
                                        + " left join t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo) tt "
                                            + "where tt.id != '{0}' and BucketGroup='{1}' and PartNo != '{2}'", SqlStr(s_id), SqlStr(sBucketGroup), SqlStr(s_PartNo));

                }
                else
                {
                    StringBuilder strS = new StringBuilder();
                    strS.AppendLine(" select COUNT(id) from ");
                    strS.AppendLine(" (select t1.id,AreaNo,t1.BucketGroup,BucketNo,t1.MaterialNo+'-'+t2.PartName AS PartNo");
                    strS.AppendLine(" from LineInventory.dbo.t_BAS_Buckets t1");
                    strS.AppendLine(" left join LineInventory.dbo.t_BAS_Parts t2  on t1.MaterialNo=t2.PartNo) tt");
                    strS.AppendLine(string.Format(" where tt.id != '{0}' and BucketGroup='{1}' and PartNo != '{2}'", SqlStr(s_id), SqlStr(sBucketGroup), SqlStr(s_PartNo)));
                    strSql = strS.ToString();

                }
                return Int32.Parse(_db.ExecuteScalar(strSql).ToString()) > 0;

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Tank编号是否存在
        /// </summary>
        /// <param name="bm">Bucket Record</param>
        /// <returns></returns>
        public bool IsBucketNoExist(Model.AWS.BucketsModel bm)
        {
            try
            {
                if (!Mtd.IntegratedDbMode)
                {
                    // A tank is identified by AreaNo plus BucketNo. The row's own id is not
                    // excluded, so an existing tank always matches itself. AreaNo is written
                    // unquoted.
                    return Int32.Parse(_db.ExecuteScalar("select COUNT(id) from t_BAS_Buckets where AreaNo=" + bm.AreaNo + " and BucketNo='" + SqlStr(bm.BucketNo) + "'").ToString()) > 0;

                }
                else
                {
                    return Int32.Parse(_db.ExecuteScalar("select COUNT(id) from LineInventory.dbo.t_BAS_Buckets where AreaNo=" + bm.AreaNo + " and BucketNo='" + SqlStr(bm.BucketNo) + "'").ToString()) > 0;

                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 增加BucketNo
        /// </summary>
        /// <param name="bm">Bucket Record</param>
        public void AddBucketNo(Model.AWS.BucketsModel bm)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    // MaterialNo is not written here. GetChannelsTanks skips channels whose tank
                    // has no material, and SaveChannels leaves those channels disabled.
                    strSql.AppendFormat("insert into t_BAS_Buckets(AreaNo,BucketGroup,BucketNo,PlcBucketNo) values({0},'{1}','{2}',{3})", bm.AreaNo, SqlStr(bm.BucketGroup), SqlStr(bm.BucketNo), bm.PlcBucketNo);

                }
                else
                {
                    strSql.AppendFormat("insert into LineInventory.dbo.t_BAS_Buckets(AreaNo,BucketGroup,BucketNo,PlcBucketNo) values({0},'{1}','{2}',{3})", bm.AreaNo, SqlStr(bm.BucketGroup), SqlStr(bm.BucketNo), bm.PlcBucketNo);

                }
                _db.ExecuteNonQuery(strSql.ToString());

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// BucketNo是否可以被删除
        /// </summary>
        /// <param name="sid">Bucket ID</param>
        /// <returns>boolean</returns>
        public bool BucketNoCanBeDelete(string sid)
        {
            try
            {
                if (!Mtd.IntegratedDbMode)
                {
                    // Returns true when no channel of any machine points at the tank. The check is
                    // not narrowed to the current machine or, in the shared mode, to the current
                    // Corp.
                    return Int32.Parse(_db.ExecuteScalar("select COUNT(id) from t_BAS_MachineChannels where BucketID='" + SqlStr(sid) + "'").ToString()) <= 0;

                }
                else
                {
                    return Int32.Parse(_db.ExecuteScalar("select COUNT(id) from LineInventory.dbo.t_BAS_MachineChannels where BucketID='" + SqlStr(sid) + "'").ToString()) <= 0;

                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除编号
        /// </summary>
        /// <param name="sid">Bucket ID</param>
        public void DeleteBucketNo(string sid)
        {
            try
            {
                if (!Mtd.IntegratedDbMode)
                {
                    // This delete does no usage check of its own. Call BucketNoCanBeDelete first
                    // so that no channel is left pointing at a missing tank.
                    _db.ExecuteNonQuery("DELETE FROM t_BAS_Buckets WHERE id='" + SqlStr(sid) + "'");

                }
                else
                {
                    _db.ExecuteNonQuery("DELETE FROM LineInventory.dbo.t_BAS_Buckets WHERE id='" + SqlStr(sid) + "'");

                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 取CHANNEL列表
        /// </summary>
        /// <returns>返回DataTable</returns>
        public DataTable GetChannels()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    // ChannelNo is cast to int for sorting, so every ChannelNo on this machine
                    // must be numeric text or the query fails.
                    strSql.AppendFormat("select id,ChannelType,ChannelNo,BucketID,EditTime,SmallFlag from t_BAS_MachineChannels where MachineID='{0}' order by ChannelType,CAST(ChannelNo AS int)", Mtd.MachineID);
                    DataTable dt = _db.ExecuteDataTable(strSql.ToString());
                    // An empty result means the machine has no channels yet. They are then copied
                    // from t_BAS_MachineChannelsTemp with an empty BucketID and SmallFlag 0, and
                    // the same query runs again. If the template is also empty, the second read is
                    // empty too, and the copy is tried again on the next call.
                    if (dt.Rows.Count > 0)
                    {
                        return dt;
                    }
                    else
                    {
                        _db.ExecuteNonQuery("insert into t_BAS_MachineChannels(MachineID,ChannelType,ChannelNo,BucketID,SmallFlag) "
                                            + "select '" + Mtd.MachineID + "',ChannelType,ChannelNo,'',0 from t_BAS_MachineChannelsTemp");
                        return _db.ExecuteDataTable(strSql.ToString());
                    }
                }
                else
                {
                    strSql.AppendLine(" select id,ChannelType,ChannelNo,BucketID,EditTime,SmallFlag from LineInventory.dbo.t_BAS_MachineChannels");
                    strSql.AppendFormat(" where Corp='{0}' and MachineID='{1}' order by ChannelType,CAST(ChannelNo AS int)", Mtd.BU_Code, Mtd.MachineID);                   
                    DataTable dt = _db.ExecuteDataTable(strSql.ToString());
                    if (dt.Rows.Count > 0)
                    {
                        return dt;
                    }
                    else
                    {
                        StringBuilder strSqlInt = new StringBuilder();
                        strSqlInt.AppendLine(" insert into LineInventory.dbo.t_BAS_MachineChannels(Corp,MachineID,ChannelType,ChannelNo,BucketID,SmallFlag)");
                        // The copied rows carry this Corp as well as the machine, so the
                        // Corp-filtered read on the next line finds them.
                        strSqlInt.AppendLine(" select '" + Mtd.BU_Code + "','" + Mtd.MachineID + "',ChannelType,ChannelNo,'',0 from LineInventory.dbo.t_BAS_MachineChannelsTemp");
                        _db.ExecuteNonQuery(strSqlInt.ToString());
                        return _db.ExecuteDataTable(strSql.ToString());
                    }
                }
            }
            catch
            {
                throw; 
            }
        }

        /// <summary>
        /// 取机种通道配置
        /// </summary>
        /// <param name="MachineID"></param>
        /// <returns></returns>
        public DataSet GetMachineChannels(int MachineID)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    strSql.AppendLine(" SELECT    ");
                    strSql.AppendLine("        l.[MachineID] ");
                    strSql.AppendLine("       ,l.[ChannelType] ");
                    strSql.AppendLine("       ,l.[ChannelNo]  ");
                    strSql.AppendLine("       ,l.[IsEnabled] ");
                    // AreaNo is shifted to start at 0, so area 3 becomes 2. A channel with no tank
                    // also gets 0, along with PlcBucketNo 0, BucketNo '' and MaterialNo ''. AreaNo
                    // 0 on its own therefore cannot tell area 1 from no tank.
                    strSql.AppendLine("       ,ISNULL((r.AreaNo-1),0) AreaNo");
                    strSql.AppendLine(" 	  ,ISNULL(r.PlcBucketNo,0) PlcBucketNo ");
                    strSql.AppendLine(" 	  ,ISNULL(r.BucketNo,'') BucketNo ");
                    strSql.AppendLine(" 	  ,ISNULL(r.MaterialNo,'') MaterialNo ");
                    strSql.AppendLine("   FROM [t_BAS_MachineChannels] l ");
                    strSql.AppendLine("   left join [t_BAS_Buckets] r ");
                    strSql.AppendLine("   on l.BucketID=r.id ");
                    // This filters by the MachineID argument, not by Mtd.MachineID as the other
                    // channel queries do.
                    strSql.AppendLine(string.Format("   where l.MachineID={0} ", MachineID));
                }
                else
                {
                    strSql.AppendLine(" SELECT    ");
                    strSql.AppendLine("        l.[MachineID] ");
                    strSql.AppendLine("       ,l.[ChannelType] ");
                    strSql.AppendLine("       ,l.[ChannelNo]  ");
                    strSql.AppendLine("       ,l.[IsEnabled] ");
                    strSql.AppendLine("       ,ISNULL((r.AreaNo-1),0) AreaNo");
                    strSql.AppendLine(" 	  ,ISNULL(r.PlcBucketNo,0) PlcBucketNo ");
                    strSql.AppendLine(" 	  ,ISNULL(r.BucketNo,'') BucketNo ");
                    strSql.AppendLine(" 	  ,ISNULL(r.MaterialNo,'') MaterialNo ");
                    strSql.AppendLine("   FROM [LineInventory].[dbo].[t_BAS_MachineChannels] l ");
                    strSql.AppendLine("   left join [LineInventory].[dbo].[t_BAS_Buckets] r ");
                    strSql.AppendLine("   on l.BucketID=r.id ");
                    strSql.AppendLine(string.Format("   where l.MachineID={0} ", MachineID));
                    strSql.AppendLine(string.Format("   and l.[Corp]='{0}' ", Mtd.BU_Code));

                }
                // The result comes back as a DataSet from Query, not as a DataTable.
                return _db.Query(strSql.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 保存通道
        /// </summary>
        /// <param name="dt">DataTable</param>
        /// <param name="dgv">DataGridView</param>
        public void SaveChannels(DataTable dt, DataGridView dgv)
        {
            try
            {
                string tablePrefix = "";
                // The tables the reads use: LineInventory's in the shared database, else the
                // local ones.
                if (Mtd.IntegratedDbMode)
                {
                    tablePrefix = "LineInventory.dbo.";
                }
                // The grid edits in dt are written first through SaveDgvChg, so the enable pass
                // below uses the new tank assignments.
                _db.SaveDgvChg(string.Format("select id,ChannelType,ChannelNo,BucketID,EditTime,SmallFlag from {0}t_BAS_MachineChannels", tablePrefix), dt, dgv);
                StringBuilder sbSql = new StringBuilder();
                // Step one disables every channel of this machine, and step two enables the chosen
                // ones again. The order matters: reversed, every channel would end up disabled.
                // The two updates run as separate statements.
                sbSql.AppendFormat("update {0}t_BAS_MachineChannels set IsEnabled=0 where MachineID={1}", tablePrefix,Mtd.MachineID);
                if (Mtd.IntegratedDbMode)
                {
                    sbSql.AppendLine(string.Format(" and Corp='{0}'", Mtd.BU_Code));
                }
                _db.ExecuteNonQuery(sbSql.ToString());
                sbSql.Clear();

                sbSql.AppendFormat("update {0}t_BAS_MachineChannels set IsEnabled=1 from ", tablePrefix);
                // For each channel type and material, only the lowest ChannelNo is re-enabled.
                // Channels whose tank has no material stay disabled. ChannelNo is compared as a
                // number, so channel 9 comes before channel 10.
                sbSql.AppendLine(string.Format("(select ChannelType ct,MIN(CAST(ChannelNo AS int)) cn from {0}t_BAS_MachineChannels t1 left join {0}t_BAS_Buckets t2 on t1.BucketID=t2.id ",tablePrefix));
                sbSql.AppendFormat("where MachineID={0} and ISNULL(MaterialNo,'')<>'' ", Mtd.MachineID);
                if (Mtd.IntegratedDbMode)
                {
                    sbSql.AppendLine(string.Format(" and t1.Corp='{0}'", Mtd.BU_Code));
                }
                // Example: on channel type 1, channels 2, 5 and 9 use tanks holding M1, and
                // channel 3 uses a tank holding M2. The groups are (1,M1)->2 and (1,M2)->3, so
                // channels 2 and 3 end up enabled while 5 and 9 stay disabled. The outer update
                // matches only ChannelType and the channel number.
                sbSql.AppendLine(" group by ChannelType,MaterialNo) t ");
                sbSql.AppendLine(string.Format(" where MachineID={0} and ChannelType=ct and CAST(ChannelNo AS int)=cn", Mtd.MachineID));
                if (Mtd.IntegratedDbMode)
                {
                    sbSql.AppendLine(string.Format(" and Corp='{0}'", Mtd.BU_Code));
                }
                _db.ExecuteNonQuery(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetTanksForChannels()
        {
            try
            {
                if (!Mtd.IntegratedDbMode)
                {
                    // The row with id 0 and an empty label is a leading "no tank" choice. Union
                    // columns take their names from the first select, so the sort is on the
                    // combined label, such as 2-T05. That is a text sort, so area 10 comes before
                    // area 2, and the empty label comes first. UNION ALL keeps duplicate labels.
                    return _db.ExecuteDataTable("select 0 id,'' BucketNo union all select id,CAST(AreaNo AS varchar)+'-'+BucketNo from t_BAS_Buckets order by BucketNo");

                }
                else
                {
                    return _db.ExecuteDataTable("select 0 id,'' BucketNo union all select id,CAST(AreaNo AS varchar)+'-'+BucketNo from LineInventory.dbo.t_BAS_Buckets order by BucketNo");
                
                }

            }
            catch
            {
                throw; 
            }
        }

        /// <summary>
        /// 取工位配置标砝码桶
        /// </summary>
        /// <returns></returns>
        public DataTable GetChannelsTanks()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    strSql.AppendLine(" select[MachineID],[ChannelType],[ChannelNo],[AreaNo],[BucketGroup],[BucketNo],[PlcBucketNo],isnull([MaterialNo],'') MaterialNo,isnull(PartName,'') MaterialName ");
                    strSql.AppendLine(" FROM [t_BAS_MachineChannels] t1 left join [t_BAS_Buckets] t2 on t1.BucketID=t2.id ");
                    strSql.AppendLine(" left join [t_BAS_Parts] t3 on t2.MaterialNo=t3.PartNo ");
                    // Only channels whose tank holds a material are returned. Channels with no
                    // tank drop out as well, because their MaterialNo is NULL. MaterialName falls
                    // back to '' when the part is not found.
                    strSql.AppendLine(string.Format(" where [MachineID]={0} and ISNULL(t2.MaterialNo,'')<>'' ",Mtd.MachineID));
                }
                else
                {
                    strSql.AppendLine(" select[MachineID],[ChannelType],[ChannelNo],[AreaNo],[BucketGroup],[BucketNo],[PlcBucketNo],isnull([MaterialNo],'') MaterialNo,isnull(PartName,'') MaterialName ");
                    strSql.AppendLine(" FROM [LineInventory].[dbo].[t_BAS_MachineChannels] t1 left join [LineInventory].[dbo].[t_BAS_Buckets] t2 on t1.BucketID=t2.id ");
                    strSql.AppendLine(" left join [LineInventory].[dbo].[t_BAS_Parts] t3 on t2.MaterialNo=t3.PartNo ");
                    strSql.AppendLine(string.Format(" where [MachineID]={0} and ISNULL(t2.MaterialNo,'')<>'' ", Mtd.MachineID));
                    if (Mtd.IntegratedDbMode)
                    {
                        strSql.AppendLine(string.Format(" and t1.Corp='{0}'", Mtd.BU_Code));
                    }
                }
                return _db.ExecuteDataTable(strSql.ToString());

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 工位配置标砝码桶
        /// </summary>
        /// <returns></returns>
        public DataTable GetTanksAndQty()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select  ChannelType,ChannelNo,BucketID ,t2.BucketNo,(Cast(t2.AreaNo as nvarchar) + '-' + t2.BucketNo) AreaNoBucketNo,t2.PlcBucketNo ");
                // Qty is the sum of SignedQty over the valid stock rows for the tank's area and
                // number. For example, rows of +50 and -20 give 30. A tank with no valid rows gets
                // 0 through ISNULL.
                strSql.AppendLine(" ,t2.MaterialNo, ISNULL(t3.Qty,0) Qty ");
                strSql.AppendLine(" from t_BAS_MachineChannels  t1 ");
                strSql.AppendLine(" left join t_BAS_Buckets t2 on t2.id = t1.BucketID ");
                // Stock is read through a four-part name, from a table on the server named Tanks.
                // Channels and tanks come from the local tables in every mode.
                strSql.AppendLine(" left join (select AreaNo,BucketNo,SUM(SignedQty) Qty from Tanks.LineInventory.dbo.t_BAS_BucketStock where Validflag=1 group by AreaNo,BucketNo) t3 ");
                strSql.AppendLine(" on t3.AreaNo=t2.AreaNo and t3.BucketNo=t2.BucketNo");
                // Channel types above the length of Mtd.ScaleType are left out. MachineID is
                // compared as quoted text.
                strSql.AppendLine(string.Format(" where MachineID='{0}' and (t2.MaterialNo is not null and t2.MaterialNo<>'') and t1.ChannelType <={1} ", Mtd.MachineID, Mtd.ScaleType.Length));
                strSql.AppendLine(" order by ChannelType,CAST(ChannelNo AS int) ");
                return _db.ExecuteDataTable(strSql.ToString());

            }
            catch
            {
                throw;
            }
        }

        # endregion 
    }
}
