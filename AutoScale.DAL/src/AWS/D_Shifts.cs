/*
 * Reads and writes shift schedules in t_BAS_Shifts and their time slots in t_BAS_ShiftsEntry. Each
 * statement is built as SQL text and run through one shared DB helper. Slots point to their
 * schedule through its GUID string in ShiftGuid. When the static Mtd.IntegratedDbMode flag is set,
 * most schedule queries are narrowed to the Corp and MachineID held in Mtd. Activating a schedule
 * with SetShiftEffect gives it a new GUID and copies it and its slots into history tables.
 * CanBeDeleteShifts and GetShiftNameByCurTime read those copies, so neither sees a schedule until
 * it has been activated.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using dbHelper;
using Common;

namespace AutoScale.DAL.AWS
{
    /// <summary>
    /// 数据库操作
    /// </summary>
    public class D_Shifts
    {
        # region 公共方法

        /// <summary>
        /// The helper that every method sends its SQL through; one of the two constructors sets it,
        /// and nothing else changes it.
        /// </summary>
        private DB _db;
        public D_Shifts()
        {
            _db = new DB();
        }

        public D_Shifts(string connStr, string dbIp)
        {
            _db = new DB(connStr, dbIp);
        }

        /// <summary>
        /// Doubles each single quote so that a value can sit between the quotes of a SQL string
        /// literal: it's becomes it''s. Convert.ToString turns a null value into an empty string.
        /// Values written into the SQL without quotes get nothing from this.
        /// </summary>
        private static string SqlStr(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 当前班次配置
        /// </summary>
        /// <returns></returns>
        public DataTable GetShifts()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select id,[Guid],ShiftNo,IsDefault,Notes,IsEffect ");
                // Style 120 formats the dates as yyyy-mm-dd hh:mi:ss text, so CreateTime and
                // UpdateTime come back as strings, not DateTime values.
                strSql.AppendLine(" ,Convert(nvarchar(50),CreateTime,120) CreateTime ,Convert(nvarchar(50),UpdateTime,120) UpdateTime");
                strSql.AppendLine(" from t_BAS_Shifts");
                // Outside the shared database mode every schedule row is returned; in that mode
                // only the rows stamped with the current Corp and MachineID are returned.
                if (Mtd.IntegratedDbMode)
                {
                    strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1}", Mtd.BU_Code, Mtd.MachineID));
                }
                strSql.AppendLine(" order by id ");
                return _db.ExecuteDataTable(strSql.ToString());

            }
            catch
            {
                throw;
            }
        }

        public DataTable GetShiftEntry(string ShiftGuid)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select [id],[ShiftGuid],[ShiftName]");
                // Missing minute values come back as 0 instead of DBNull, so callers can read them
                // as numbers without a null check.
                strSql.AppendLine(" ,StartTime,EndTime,ISNULL(StartTimeMinutes,0) StartTimeMinutes, ISNULL(EndTimeMinutes,0) EndTimeMinutes");
                strSql.AppendLine(" ,IsMorrow,[GroupNo]");
                strSql.AppendLine(" from [t_BAS_ShiftsEntry]");
                // SetShiftEffect gives a schedule a new GUID when it activates it, so a GUID read
                // before activation no longer finds these slots.
                strSql.AppendLine(string.Format(" where ShiftGuid='{0}'", SqlStr(ShiftGuid)));
                strSql.AppendLine(" order by id ");
                return _db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 班次是否存在
        /// </summary>
        /// <param name="ShiftNo"></param>
        /// <returns></returns>
        public bool isShiftExisting(string ShiftNo)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select COUNT(id) from t_BAS_Shifts ");
                strSql.AppendLine(string.Format(" where ShiftNo='{0}'", SqlStr(ShiftNo)));
                if (Mtd.IntegratedDbMode)
                {
                    strSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Mtd.BU_Code, Mtd.MachineID));
                }
                // COUNT always returns one row, so the scalar can be parsed directly. In the
                // shared database mode a ShiftNo counts as taken only within this Corp and
                // machine.
                return Int32.Parse(_db.ExecuteScalar(strSql.ToString()).ToString()) > 0;

            }
            catch 
            {
                throw;
            }
        }

        /// <summary>
        /// 增加班次类别
        /// </summary>
        /// <param name="sm">班次类别实体</param>
        public void AddShifts(Model.ShiftsModel sm)
        {
            try
            {
                string guid ;
                // The "N" format gives 32 hex digits with no hyphens. SetShiftEffect uses the same
                // format when it gives a schedule a new key.
                guid = Guid.NewGuid().ToString("N");
                StringBuilder strSql = new StringBuilder();

                // In the shared database mode the row is stamped with Corp and MachineID, so the
                // filtered reads in this class find it again. IsDefault and IsEffect are not set
                // by this insert.
                if (!Mtd.IntegratedDbMode)
                {
                    strSql.AppendFormat("insert into t_BAS_Shifts ([Guid],[ShiftNo],Notes) values ('{0}','{1}','{2}') ", guid, SqlStr(sm.ShiftNo), SqlStr(sm.Notes));

                }
                else
                {
                    strSql.AppendFormat("insert into t_BAS_Shifts ([Guid],[ShiftNo],Notes,[Corp],[MachineID]) values ('{0}','{1}','{2}','{3}',{4}) ", guid, SqlStr(sm.ShiftNo), SqlStr(sm.Notes), Mtd.BU_Code, Mtd.MachineID);

                }
                _db.ExecuteNonQuery(strSql.ToString());

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 班次是否可以删除
        /// </summary>
        /// <param name="ShiftNo">班次编号</param>
        /// <returns></returns>
        public bool CanBeDeleteShifts(string ShiftNo)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Only SetShiftEffect writes history rows, when it activates a schedule. A ShiftNo
                // that was ever activated therefore counts above zero and returns false. A count
                // of 0 returns true.
                strSql.AppendLine("select COUNT(id) from t_BAS_ShiftsHistory where ShiftNo='" + SqlStr(ShiftNo) + "'");
                if (Mtd.IntegratedDbMode)
                {
                    strSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Mtd.BU_Code, Mtd.MachineID));
                }
                return Int32.Parse(_db.ExecuteScalar(strSql.ToString()).ToString()) <= 0;

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 班次删除
        /// </summary>
        /// <param name="ShiftGuid">班次GUID</param>
        public void DeleteShifts(string ShiftGuid)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // 删除班次
                strSql.AppendFormat(" delete from t_BAS_Shifts where [GUID]= '{0}'", SqlStr(ShiftGuid));
                // This removes only the schedule row. Slot rows that carry its GUID in
                // t_BAS_ShiftsEntry are not touched by this statement.
                _db.ExecuteNonQuery(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 班次类别写入
        /// </summary>
        /// <param name="ShiftGuid">班次GUID</param>
        /// <param name="isDefault">是否默认</param>
        public void SetShiftDefault(string ShiftGuid, bool isDefault)
        {
            try
            {
                ArrayList arrSql = new ArrayList();
                StringBuilder strSql = new StringBuilder();
                // When isDefault is true, only this schedule's flag is cleared. When it is false,
                // this schedule becomes the only default: it is set to 1, and every other schedule
                // is set to 0. In the shared database mode the other schedules are limited to this
                // Corp and machine.
                if (isDefault)
                {
                    strSql.AppendLine(" update t_BAS_Shifts  ");
                    strSql.AppendLine(" set IsDefault=0");
                    strSql.AppendLine(string.Format(" where [GUID]= '{0}'", SqlStr(ShiftGuid)));
                    _db.ExecuteNonQuery(strSql.ToString());
                }
                else
                {
                    strSql.Clear();
                    strSql.AppendLine(" update t_BAS_Shifts  ");
                    strSql.AppendLine(" set IsDefault=1");
                    strSql.AppendLine(string.Format(" where [GUID] = '{0}'", SqlStr(ShiftGuid)));
                    arrSql.Add(strSql.ToString());

                    strSql.Clear();
                    strSql.AppendLine(" update t_BAS_Shifts  ");
                    strSql.AppendLine(" set IsDefault= 0 ");
                    strSql.AppendLine(string.Format(" where [GUID] != '{0}'", SqlStr(ShiftGuid)));
                    // In the shared database only this site's and machine's other schedules.
                    if (Mtd.IntegratedDbMode)
                    {
                        strSql.AppendLine(" and Corp=@Corp and MachineID=@MachineID");
                    }
                    // The clearing update is sent as a SqlCommand, so Corp and MachineID travel as
                    // parameters. Both are added even when the text has no placeholders, and SQL
                    // Server ignores unused parameters. The list passed to ExecuteSqlTran_1 mixes
                    // a plain string with this command.
                    SqlCommand others = new SqlCommand(strSql.ToString());
                    others.Parameters.AddWithValue("@Corp", Mtd.BU_Code);
                    others.Parameters.AddWithValue("@MachineID", Mtd.MachineID);
                    arrSql.Add(others);

                    _db.ExecuteSqlTran_1(arrSql);

                }

            }
            catch
            {
                throw;
            }
        }

        public void SetShiftEffect(string ShiftGuid, bool isEffect)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // When isEffect is true the schedule is deactivated: IsEffect becomes 0 and
                // UpdateTime is stamped, and nothing else changes.
                if (isEffect)
                {
                    strSql.AppendLine(" update t_BAS_Shifts  ");
                    strSql.AppendLine(" set IsEffect=0");
                    strSql.AppendLine(" ,UpdateTime=getdate()");
                    strSql.AppendLine(string.Format(" where [GUID]= '{0}'", SqlStr(ShiftGuid)));
                    _db.ExecuteNonQuery(strSql.ToString());
                }
                else
                {
                    ArrayList arrSql = new ArrayList();
                    // Each activation gets a new GUID, so each history copy has its own key and
                    // stays separate from copies made by earlier activations.
                    string guid = Guid.NewGuid().ToString("N");
                    strSql.Clear();
                    strSql.AppendLine(" update t_BAS_Shifts  ");
                    strSql.AppendLine(string.Format(" set [Guid]='{0}'",guid));
                    strSql.AppendLine(" ,IsEffect=1");
                    strSql.AppendLine(" ,UpdateTime=getdate()");
                    strSql.AppendLine(string.Format(" where [GUID]= '{0}'", SqlStr(ShiftGuid)));
                    arrSql.Add(strSql.ToString());

                    // The slots move to the new GUID in the same batch. Without this step they
                    // would stay under the old GUID and lose their schedule.
                    strSql.Clear();
                    strSql.AppendLine(" update t_BAS_ShiftsEntry  ");
                    strSql.AppendLine(string.Format(" set [ShiftGuid]='{0}'", guid));
                    strSql.AppendLine(string.Format(" where [ShiftGuid]= '{0}'", SqlStr(ShiftGuid)));
                    arrSql.Add(strSql.ToString());

                    // Both history inserts select rows by the new GUID, so they must run after the
                    // two updates above; run earlier, they would copy nothing. The schedule copy
                    // is written with IsEffect 1 and the current time.
                    strSql.Clear();
                    strSql.AppendLine(" insert t_BAS_ShiftsHistory(Corp,MachineID,[Guid],ShiftNo,IsDefault,Notes,IsEffect,CreateTime)");
                    strSql.AppendLine(" select Corp,MachineID,[Guid],ShiftNo,IsDefault,Notes,1,getdate() from t_BAS_Shifts");
                    strSql.AppendLine(string.Format(" where [GUID]= '{0}'", guid));
                    arrSql.Add(strSql.ToString());

                    strSql.Clear();
                    // GetShiftNameByCurTime reads this copy of the slots. Slot edits made later
                    // through SaveShiftEntry therefore reach it only after the schedule is
                    // activated again.
                    strSql.AppendLine(" insert t_BAS_ShiftsEntryHistory(ShiftGuid,ShiftName,StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo)");
                    strSql.AppendLine(" select ShiftGuid,ShiftName,StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo from t_BAS_ShiftsEntry");
                    strSql.AppendLine(string.Format(" where [ShiftGuid]= '{0}'", guid));
                    arrSql.Add(strSql.ToString());
                    _db.ExecuteSqlTran_1(arrSql);

                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 生效班次类型使用班次是否存在
        /// </summary>
        /// <param name="ShiftGuid">班次GUID</param>
        /// <param name="ShiftName">班次时段名称</param>
        /// <returns></returns>
        public bool isShiftNameExisting(string ShiftGuid, string ShiftName)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // The name check covers one schedule's slots only; the same ShiftName in another
                // schedule does not count.
                strSql.AppendLine(" select COUNT(id) from t_BAS_ShiftsEntry ");
                strSql.AppendLine(string.Format(" where ShiftGuid='{0}' and ShiftName='{1}'", SqlStr(ShiftGuid), SqlStr(ShiftName)));
                return Int32.Parse(_db.ExecuteScalar(strSql.ToString()).ToString()) > 0;

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 增加班次时段
        /// </summary>
        /// <param name="sem">班次时段实体</param>
        public void AddShiftEntry(Model.ShiftsEntryModel sem)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" insert into t_BAS_ShiftsEntry");
                strSql.AppendLine(" ([ShiftGuid],[ShiftName],StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo)");
                // The minute values are written unquoted as numbers and IsMorrow as 1 or 0. The
                // text values are escaped by SqlStr.
                strSql.AppendFormat(" values ('{0}','{1}','{2}','{3}',{4},{5},{6},'{7}') ", SqlStr(sem.ShiftGuid), SqlStr(sem.ShiftName), SqlStr(sem.StartTime), SqlStr(sem.EndTime), sem.StartTimeMinutes, sem.EndTimeMinutes, sem.IsMorrow ? 1 : 0, SqlStr(sem.GroupNo));
                _db.ExecuteNonQuery(strSql.ToString());

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 班次分类删除
        /// </summary>
        /// <param name="ShiftEntryID">班次ID</param>
        public void DeleteShiftEntry(string ShiftEntryID)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Deletes one live slot by id; the copy in t_BAS_ShiftsEntryHistory is not
                // changed.
                strSql.AppendFormat(" delete from t_BAS_ShiftsEntry where [id]= '{0}'", SqlStr(ShiftEntryID));
                _db.ExecuteNonQuery(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 班次分类写入
        /// </summary>
        /// <param name="ShiftEntryList">班次实体列表</param>
        public void SaveShiftEntry(List<Model.ShiftsEntryModel> ShiftEntryList)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                ArrayList arrSql = new ArrayList();
                // Builds one UPDATE per slot, matched by ID, and sends them all together to
                // ExecuteSqlTran. An entry whose ID matches no row updates nothing.
                foreach (Model.ShiftsEntryModel sm in ShiftEntryList)
                {
                    strSql.Clear();
                    strSql.AppendLine(" UPDATE t_BAS_ShiftsEntry");
                    strSql.AppendLine(string.Format(" SET ShiftName='{0}' ", SqlStr(sm.ShiftName)));
                    strSql.AppendLine(string.Format(" , StartTime='{0}' ", SqlStr(sm.StartTime)));
                    strSql.AppendLine(string.Format(" , EndTime='{0}' ", SqlStr(sm.EndTime)));
                    strSql.AppendLine(string.Format(" , StartTimeMinutes='{0}' ", sm.StartTimeMinutes));
                    strSql.AppendLine(string.Format(" , EndTimeMinutes='{0}' ", sm.EndTimeMinutes));
                    // IsMorrow is formatted as 'True' or 'False'. SQL Server converts these
                    // strings to 1 and 0 for a bit column.
                    strSql.AppendLine(string.Format(" , IsMorrow='{0}' ", sm.IsMorrow));
                    strSql.AppendLine(string.Format(" , GroupNo='{0}' ", SqlStr(sm.GroupNo)));
                    strSql.AppendLine(string.Format(" WHERE id={0}", sm.ID));
                    arrSql.Add(strSql.ToString());
                }
                _db.ExecuteSqlTran(arrSql);


            }
            catch
            {
                throw;
            }
        }

     
        public DataTable GetShiftEntryByDate()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select * from ");
                strSql.AppendLine(" (");
                // A blank row with ShiftID 0 and id 0 is added so a picker can offer an empty
                // choice. It sorts ahead of the real rows when their ids are above zero. UNION,
                // unlike UNION ALL, also drops rows that are exact duplicates.
                strSql.AppendLine("	 select '' ShiftGuid,0 ShiftID,'' ShiftNo, 0 id,'' ShiftName,'' StartTime,'' EndTime,0 StartTimeMinutes,0 EndTimeMinutes");
                strSql.AppendLine("	 union");
                strSql.AppendLine("	 select t2.ShiftGuid,t1.id ShiftID,t1.ShiftNo,t2.id, (t1.ShiftNo + '-' + t2.ShiftName) ShiftName,t2.StartTime,t2.EndTime,t2.StartTimeMinutes,t2.EndTimeMinutes ");
                strSql.AppendLine("	 from t_BAS_Shifts t1");
                // The left join keeps an effective schedule that has no slots. For such a schedule
                // the slot columns, and the ShiftNo-ShiftName label, come back NULL.
                strSql.AppendLine("	 left join t_BAS_ShiftsEntry t2");
                strSql.AppendLine("	 on t2.ShiftGuid=t1.[Guid]");
                strSql.AppendLine("	 where t1.IsEffect=1");
                if (Mtd.IntegratedDbMode)
                {
                    strSql.AppendLine(string.Format(" and t1.Corp='{0}' and t1.MachineID={1}", Mtd.BU_Code, Mtd.MachineID));
                }
                strSql.AppendLine(" ) a");
                strSql.AppendLine(" order by ShiftID, id");
                return _db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        public string GetShiftNameByCurTime()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // ISNULL prefers the same-day match. If a schedule is in effect but no slot covers
                // the current minute, the value is NULL, and Convert.ToString turns it into an
                // empty string.
                strSql.AppendLine(" select ISNULL(t2.ShiftName,t3.ShiftName)  ShiftName ");
                strSql.AppendLine(" from");
                strSql.AppendLine(" (");
                strSql.AppendLine("	  select [Guid] ,IsEffect");
                // ShiftTime is the current minute of the day. Style 24 gives hh:mi:ss, and
                // SUBSTRING from position 0 takes the two characters before the colon. At 14:35:20
                // the hour part is 14 and the minute part is 35, so ShiftTime = 14*60+35 = 875.
                strSql.AppendLine("	  ,(cast(substring(convert(varchar(20),getdate(),24),0,charindex(':',left(convert(varchar(20),getdate(),24),3))) as int)*60");
                strSql.AppendLine("	  +cast(substring(right(convert(varchar(20),getdate(),24),5),0,charindex(':',right(convert(varchar(20),getdate(),24),5))) as int) ) ShiftTime ");
                strSql.AppendLine("	  from [t_BAS_Shifts] t1 ");
                // Only the schedule in effect, and in the shared database only this site's and
                // machine's.
                strSql.AppendLine("	  where t1.IsEffect=1");
                if (Mtd.IntegratedDbMode)
                {
                    strSql.AppendLine(" and t1.Corp=@Corp and t1.MachineID=@MachineID");
                }
                strSql.AppendLine("	) t1");
                strSql.AppendLine("	left join [t_BAS_ShiftsEntryHistory] t2");
                // t2 finds the slot that strictly contains ShiftTime. t3 tries again with 1440
                // minutes added, which matches slots stored past midnight. For example, a slot
                // from 1320 to 1920 does not contain 60 (01:00), but it does contain 60+1440 =
                // 1500. Because both bounds are strict, a slot's exact start or end minute matches
                // neither join.
                strSql.AppendLine("	on t2.ShiftGuid =t1.[Guid] and    t2.StartTimeMinutes < t1.ShiftTime and t1.ShiftTime < t2.EndTimeMinutes");
                strSql.AppendLine(" left join [t_BAS_ShiftsEntryHistory] t3");
                strSql.AppendLine(" on t3.ShiftGuid =t1.[Guid] and t3.StartTimeMinutes < t1.ShiftTime+1440 and t1.ShiftTime+1440 < t3.EndTimeMinutes");
                // With no schedule row the name is empty.
                return Convert.ToString(_db.ExecuteScalar(strSql.ToString(), new SqlParameter("@Corp", Mtd.BU_Code), new SqlParameter("@MachineID", Mtd.MachineID)));
            }
            catch
            {
                throw;
            }
        }

        #endregion
    }
}
