/*
 * Keeps a local copy of part and bucket master data in step with the same tables on the linked
 * server Tanks2.AMMWS. It also creates a process-data database with one table and lists users. A
 * single-row table t_BAS_BasicDataChange holds a GUID. UpdateBasicDataChange stamps a fresh GUID
 * there, IsBasicDataChange reports whether the local GUID has no match remotely, and
 * UpdateLocalBasicDataChange copies the remote GUID down so that check reads false again.
 * UpdateLocalBasicInformation does the actual copy of parts and buckets as one list of statements,
 * and every method runs its SQL through the dbHelper.DB made in the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using AutoScale.Model;
using System.Net.Sockets;

namespace AutoScale.DAL
{
    public class D_Common
    {
        #region Initiate Database

        /// <summary>
        /// Initiate Database
        /// </summary>
        dbHelper.DB _db;

        public D_Common()
        {
            _db = new dbHelper.DB();
        }

        public D_Common(string connStr, string dbIp)
        {
            // Both strings are handed to dbHelper.DB unchanged; this class does not read them
            // itself.
            _db = new dbHelper.DB(connStr, dbIp);
        }

        #endregion

        #region Check basic data changes
        /// <summary>
        /// Check basic data changes
        /// </summary>
        public bool IsBasicDataChange()
        {
            // Returns true when no local row holds a GUID equal to the remote one. The remote
            // table is the left side of the join, so ISNULL turns a missing local match into 0.
            // For example, remote GUID A with local GUID B gives id 0 and true, while equal GUIDs
            // give the local id and true only if that id is 0 or less. An empty remote table gives
            // a null scalar, which also reads as a change.
            bool result = false;
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine(" select ISNULL(t2.id,0) id ");
                sb.AppendLine(" from Tanks2.AMMWS.dbo.t_BAS_BasicDataChange t1");
                sb.AppendLine(" left join t_BAS_BasicDataChange t2");
                sb.AppendLine(" on t1.DataChangeGUID = t2.DataChangeGUID");

                Object obj = _db.ExecuteScalar(sb.ToString());
                if (obj == null || (Convert.ToInt32(obj) <= 0))
                {
                    result = true;
                }
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace; the catch adds no handling of its
                // own, and the same pattern repeats in every method below.
                throw;
            }
            return result;
        }


        public bool UpdateBasicDataChange()
        {
            bool result = false;
            try
            {
                // The update below only changes existing rows, so an empty table first gets one
                // row with an empty GUID. The "" + prefix turns a null scalar into an empty
                // string, which int.Parse rejects with an exception instead of reading it as 0.
                if (int.Parse("" + _db.ExecuteScalar("select COUNT(*) from t_BAS_BasicDataChange")) <= 0)
                {
                    _db.ExecuteNonQuery("insert into t_BAS_BasicDataChange(DataChangeGUID) values('')");
                }


                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine(" update t_BAS_BasicDataChange ");
                // Format "N" writes the GUID as 32 hex digits without hyphens. With no where
                // clause every row gets the same new value, and the result is true when at least
                // one row changed, which after the insert above is the normal case.
                sb.AppendLine(string.Format(" set DataChangeGUID = '{0}' ", Guid.NewGuid().ToString("N")));
                if (_db.ExecuteNonQuery(sb.ToString()) > 0)
                {
                    result = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        public bool UpdateLocalBasicDataChange()
        {
            bool result = false;
            try
            {
                // Same empty-table guard as in UpdateBasicDataChange, because the joined update
                // below only touches local rows that already exist.
                if (int.Parse("" + _db.ExecuteScalar("select COUNT(*) from t_BAS_BasicDataChange")) <= 0)
                {
                    _db.ExecuteNonQuery("insert into t_BAS_BasicDataChange(DataChangeGUID) values('')");
                }

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine(" update t_BAS_BasicDataChange ");
                // With no join condition each local row is paired with the remote rows and takes a
                // remote GUID. Once the local GUID equals the remote one, IsBasicDataChange
                // returns false until the remote GUID changes again. An empty remote table updates
                // nothing, and the method returns false.
                sb.AppendLine(" set t_BAS_BasicDataChange.DataChangeGUID = t2.DataChangeGUID ");
                sb.AppendLine(" from t_BAS_BasicDataChange t1,Tanks2.AMMWS.dbo.t_BAS_BasicDataChange t2");

                if (_db.ExecuteNonQuery(sb.ToString()) > 0)
                {
                    result = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Initialization
        /// </summary>
        /// <returns></returns>
        public bool UpdateLocalBasicInformation()
        {
            // Builds the statements in listSql in the order they are meant to run and hands the
            // whole list to ExecuteSqlTran_1 in one call, returning its result. For parts and then
            // buckets it updates changed rows, inserts remote rows missing locally and deletes
            // local rows missing remotely, so the local keys end up matching the remote ones.
            // Channel fixes follow last.
            bool result = false;
            try
            {
                ArrayList listSql = new ArrayList();
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                #region t_BAS_Parts

                sb.Clear();
                // Parts are matched on PartNo and copied only when EditTime differs, so a remote
                // edit that leaves EditTime unchanged is not picked up. Only these four columns
                // are refreshed; the rest keep their local values.
                sb.AppendLine(" update t_BAS_Parts ");
                sb.AppendLine(" set t_BAS_Parts.PartName = t2.PartName ");
                sb.AppendLine(" ,t_BAS_Parts.UnitBarcodeWeight = t2.UnitBarcodeWeight ");
                sb.AppendLine(" ,t_BAS_Parts.UsefulLife=t2.UsefulLife ");
                sb.AppendLine(" ,t_BAS_Parts.EditTime = t2.EditTime ");
                sb.AppendLine(" from t_BAS_Parts t1,Tanks2.AMMWS.dbo.t_BAS_Parts t2 ");
                sb.AppendLine(" where t1.PartNo = t2.PartNo ");
                sb.AppendLine(" and t1.EditTime != t2.EditTime ");
                listSql.Add(sb.ToString());

                sb.Clear();
                // Inserts remote parts whose PartNo has no local row; the left join leaves
                // t2.PartNo null exactly for those. The id column is not copied from the remote
                // row.
                sb.AppendLine(" insert into t_BAS_Parts ");
                sb.AppendLine(" ([PartNo],[PartName],[PartClass],[Units],[UnitBagWeight] ");
                sb.AppendLine(" ,[UnitBarcodeWeight],[BarcodeFormat],[UsefulLife],[Notes],[ValidFlag] ");
                sb.AppendLine(" ,[SafeStock],[Creator],[CreateTime],[Editor],[EditTime]) ");
                sb.AppendLine(" select  ");
                sb.AppendLine("  t1.[PartNo],t1.[PartName],t1.[PartClass],t1.[Units],t1.[UnitBagWeight] ");
                sb.AppendLine(" ,t1.[UnitBarcodeWeight],t1.[BarcodeFormat],t1.[UsefulLife],t1.[Notes],t1.[ValidFlag] ");
                sb.AppendLine(" ,t1.[SafeStock],t1.[Creator],t1.[CreateTime],t1.[Editor],t1.[EditTime] ");
                sb.AppendLine(" from Tanks2.AMMWS.dbo.t_BAS_Parts t1 ");
                sb.AppendLine(" left join t_BAS_Parts t2 ");
                sb.AppendLine(" on t1.PartNo = t2.PartNo ");
                sb.AppendLine(" where t2.PartNo is null ");
                sb.AppendLine(" order by t1.id");

                listSql.Add(sb.ToString());

                sb.Clear();
                // Mirror of the insert: removes local parts whose PartNo no longer exists in the
                // remote table.
                sb.AppendLine(" delete t1  ");
                sb.AppendLine(" from t_BAS_Parts t1  ");
                sb.AppendLine(" left join Tanks2.AMMWS.dbo.t_BAS_Parts t2 ");
                sb.AppendLine(" on t1.PartNo = t2.PartNo");
                sb.AppendLine(" where t2.PartNo is null");

                listSql.Add(sb.ToString());
                #endregion

                #region t_BAS_Buckets

                sb.Clear();
                // Buckets are keyed by AreaNo plus BucketNo and refreshed only when
                // MaterialEditTime differs. For example, a remote BucketGroup edit with an
                // unchanged MaterialEditTime leaves the local row as it was.
                sb.AppendLine(" update t_BAS_Buckets ");
                sb.AppendLine(" set t_BAS_Buckets.BucketGroup = t2.BucketGroup ");
                sb.AppendLine(" ,t_BAS_Buckets.PlcBucketNo = t2.PlcBucketNo ");
                sb.AppendLine(" ,t_BAS_Buckets.MaterialNo=t2.MaterialNo ");
                sb.AppendLine(" ,t_BAS_Buckets.EditTime = t2.EditTime ");
                sb.AppendLine(" ,t_BAS_Buckets.MaterialEditTime = t2.MaterialEditTime ");
                sb.AppendLine(" from t_BAS_Buckets t1,Tanks2.AMMWS.dbo.t_BAS_Buckets t2 ");
                sb.AppendLine(" where t1.AreaNo = t2.AreaNo  and t1.BucketNo = t2.BucketNo ");
                sb.AppendLine(" and t1.MaterialEditTime != t2.MaterialEditTime ");
                listSql.Add(sb.ToString());

                sb.Clear();
                // Same missing-key insert for buckets. The local id is not taken from the remote
                // row, which matters because t_BAS_MachineChannels.BucketID points at the local
                // id.
                sb.AppendLine(" insert into t_BAS_Buckets ");
                sb.AppendLine(" ([AreaNo],[BucketGroup],[BucketNo],[PlcBucketNo],[MaterialNo],[EditTime],[MaterialEditTime]) ");
                sb.AppendLine(" select  ");
                sb.AppendLine("  t1.[AreaNo],t1.[BucketGroup],t1.[BucketNo],t1.[PlcBucketNo],t1.[MaterialNo],t1.[EditTime],t1.[MaterialEditTime] ");
                sb.AppendLine(" from Tanks2.AMMWS.dbo.t_BAS_Buckets t1 ");
                sb.AppendLine(" left join t_BAS_Buckets t2 ");
                sb.AppendLine(" on t1.AreaNo = t2.AreaNo  and t1.BucketNo = t2.BucketNo ");
                sb.AppendLine(" where t2.BucketNo is null ");
                sb.AppendLine(" order by t1.id");

                listSql.Add(sb.ToString());

                sb.Clear();
                // Deleting local buckets that are gone remotely has to come before the channel
                // reset below, which finds orphaned channels through a failed join to
                // t_BAS_Buckets.
                sb.AppendLine(" delete t1  ");
                sb.AppendLine(" from t_BAS_Buckets t1 ");
                sb.AppendLine(" left join Tanks2.AMMWS.dbo.t_BAS_Buckets t2 ");
                sb.AppendLine(" on t1.AreaNo = t2.AreaNo  and t1.BucketNo = t2.BucketNo ");
                sb.AppendLine(" where t2.BucketNo is null ");


                listSql.Add(sb.ToString());

                //删除全局料仓后，t_BAS_MachineChannels 本地表中对应bucketNo
                sb.Clear();
                // BucketNo here is t2's column and is null only when the left join found no bucket
                // with the channel's BucketID. Such channels get BucketID 0 and EditTime cleared,
                // and channels already at 0 are skipped by the BucketID > 0 test.
                sb.AppendLine("  update t_BAS_MachineChannels ");
                sb.AppendLine("  set t_BAS_MachineChannels.BucketID=0 ");
                sb.AppendLine("  ,EditTime=NULL");
                sb.AppendLine("  from t_BAS_MachineChannels t1 ");
                sb.AppendLine("  left join t_BAS_Buckets t2 ");
                sb.AppendLine("  on t1.BucketID = t2.id\t");
                sb.AppendLine("  where t1.BucketID > 0 and BucketNo is null ");

                listSql.Add(sb.ToString());

                //本地启用机器料号表对应料号信息
                sb.Clear();
                // The text first sets IsEnabled to 0 on every channel, then sets it to 1 on one
                // channel per ChannelType and material. The inner query groups channels whose
                // bucket has a non-empty MaterialNo and keeps MIN(ChannelNo). For example,
                // channels 3 and 5 of type 1 both holding material M leave only channel 3 enabled.
                sb.AppendFormat("update t_BAS_MachineChannels set IsEnabled=0");
                sb.AppendFormat("update t_BAS_MachineChannels set IsEnabled=1 from ");
                sb.AppendLine(string.Format("(select ChannelType ct,MIN(ChannelNo) cn from t_BAS_MachineChannels t1 left join t_BAS_Buckets t2 on t1.BucketID=t2.id "));
                sb.AppendFormat(" where ISNULL(MaterialNo,'')<>'' ");
                sb.AppendLine(" group by ChannelType,MaterialNo) t ");
                sb.AppendLine(" where  ChannelType=ct and ChannelNo=cn");
                listSql.Add(sb.ToString());
                #endregion

                // Nothing above touches the database; the list order is the order in which the
                // statements are handed over here.
                result = _db.ExecuteSqlTran_1(listSql);
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// 创建生产过程数据库
        /// </summary>
        /// <param name="DbName"></param>
        /// <returns></returns>
        public bool CreateProcessDataBase(string DbName)
        {
            // Works in two batches. The first creates database DbName unless one of that name
            // exists, answering '1' when it already existed and '2' when it was just made. Only on
            // '2' does the second batch create t_MFG_ProcessDataCollection, so for an existing
            // name the method returns false and skips the table step.
            bool result = false;
            try
            {
                // DbName is placed both inside '...' literals and inside [...] identifiers below,
                // so a name holding a single quote or a square bracket is refused with false
                // before any SQL runs. A null or empty name passes this test.
                if (!string.IsNullOrEmpty(DbName) && DbName.IndexOfAny(new char[] { '\'', '[', ']' }) >= 0)
                {
                    return false;
                }

                #region Create Database List
                StringBuilder sb = new StringBuilder();

                // USE [master] makes the existence check against sysdatabases and the CREATE
                // DATABASE run in the server's master catalog. The data and log files are named
                // after DbName, and the ALTER statements set the new database's options, such as
                // simple recovery.
                sb.AppendFormat(@"
                                USE [master]
                                
                                if exists(select * from sysdatabases where name='{0}')
	                                begin
		                                select '1'     
	                                end
                                else
	                                begin
	                                    CREATE DATABASE [{0}]
	                                        CONTAINMENT = NONE
	                                        ON  PRIMARY 
	                                    ( NAME = N'{0}', FILENAME = N'D:\Program Files\DB\{0}.mdf' , SIZE = 5120KB , MAXSIZE = UNLIMITED, FILEGROWTH = 1024KB )
	                                        LOG ON 
	                                    ( NAME = N'{0}_log', FILENAME = N'D:\Program Files\DB\{0}_log.ldf' , SIZE = 1024KB , MAXSIZE = 2048GB , FILEGROWTH = 10%)

	                                    ALTER DATABASE [{0}] SET COMPATIBILITY_LEVEL = 110

	                                    IF (1 = FULLTEXTSERVICEPROPERTY('IsFullTextInstalled'))
	                                    begin
	                                    EXEC [{0}].[dbo].[sp_fulltext_database] @action = 'enable'
	                                    end

	                                    ALTER DATABASE [{0}] SET ANSI_NULL_DEFAULT OFF
	                                    ALTER DATABASE [{0}] SET ANSI_NULLS OFF 
	                                    ALTER DATABASE [{0}] SET ANSI_PADDING OFF
	                                    ALTER DATABASE [{0}] SET ANSI_WARNINGS OFF 
	                                    ALTER DATABASE [{0}] SET ARITHABORT OFF 
	                                    ALTER DATABASE [{0}] SET AUTO_CLOSE OFF 
	                                    ALTER DATABASE [{0}] SET AUTO_CREATE_STATISTICS ON 
	                                    ALTER DATABASE [{0}] SET AUTO_SHRINK OFF 
	                                    ALTER DATABASE [{0}] SET AUTO_UPDATE_STATISTICS ON 
	                                    ALTER DATABASE [{0}] SET CURSOR_CLOSE_ON_COMMIT OFF 
	                                    ALTER DATABASE [{0}] SET CURSOR_DEFAULT  GLOBAL 
	                                    ALTER DATABASE [{0}] SET CONCAT_NULL_YIELDS_NULL OFF 
	                                    ALTER DATABASE [{0}] SET NUMERIC_ROUNDABORT OFF 
	                                    ALTER DATABASE [{0}] SET QUOTED_IDENTIFIER OFF 
	                                    ALTER DATABASE [{0}] SET RECURSIVE_TRIGGERS OFF 
	                                    ALTER DATABASE [{0}] SET  DISABLE_BROKER 
	                                    ALTER DATABASE [{0}] SET AUTO_UPDATE_STATISTICS_ASYNC OFF 
	                                    ALTER DATABASE [{0}] SET DATE_CORRELATION_OPTIMIZATION OFF 
	                                    ALTER DATABASE [{0}] SET TRUSTWORTHY OFF 
	                                    ALTER DATABASE [{0}] SET ALLOW_SNAPSHOT_ISOLATION OFF 
	                                    ALTER DATABASE [{0}] SET PARAMETERIZATION SIMPLE 
	                                    ALTER DATABASE [{0}] SET READ_COMMITTED_SNAPSHOT OFF 
	                                    ALTER DATABASE [{0}] SET HONOR_BROKER_PRIORITY OFF 
	                                    ALTER DATABASE [{0}] SET RECOVERY SIMPLE 
	                                    ALTER DATABASE [{0}] SET  MULTI_USER 
	                                    ALTER DATABASE [{0}] SET PAGE_VERIFY CHECKSUM  
	                                    ALTER DATABASE [{0}] SET DB_CHAINING OFF 
	                                    ALTER DATABASE [{0}] SET FILESTREAM( NON_TRANSACTED_ACCESS = OFF ) 
	                                    ALTER DATABASE [{0}] SET TARGET_RECOVERY_TIME = 0 SECONDS 
	                                    ALTER DATABASE [{0}] SET  READ_WRITE 

                                        select '2'

	                                end

                                ", DbName);
                #endregion

                // A parsed 2 is the only answer above 1. A null scalar becomes an empty string,
                // which int.Parse rejects with an exception.
                if (int.Parse("" + _db.ExecuteScalar(sb.ToString())) > 1)
                {

                    #region Create table
                    sb.Clear();
                    // The table has a bigint identity key, a CreateTime that defaults to
                    // getdate(), and an index on WorkOrderNo, Batch, ProcessType and AttributeID.
                    // It uses the same existence check returning '1' or '2'.
                    sb.AppendFormat(@"
                                USE [{0}]

                                if exists(select * from sysobjects where name='t_MFG_ProcessDataCollection')
                                begin
                                    select '1' 
                                end
                                else
                                begin
                                    CREATE TABLE [dbo].[t_MFG_ProcessDataCollection](
	                                [ID] [bigint] IDENTITY(1,1) NOT NULL,
	                                [WorkOrderNo] [nvarchar](50) NULL,
	                                [LineID] [int] NULL,
	                                [Batch] [int] NULL,
	                                [ProcessType] [int] NULL,
	                                [MachineType] [int] NULL,
	                                [AttributeID] [nvarchar](50) NULL,
	                                [AttributeName] [nvarchar](50) NULL,
	                                [AttributeValue] [nvarchar](50) NULL,
	                                [CreateTime] [datetime] NOT NULL,
	                                    CONSTRAINT [PK_t_MFG_ProcessDataCollection] PRIMARY KEY CLUSTERED 
	                                (
		                                [ID] ASC
	                                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	                                ) ON [PRIMARY]

	                                ALTER TABLE [dbo].[t_MFG_ProcessDataCollection] ADD  CONSTRAINT [DF_t_MFG_ProcessDataCollection_CreateTime]  DEFAULT (getdate()) FOR [CreateTime]

 
                                    CREATE NONCLUSTERED INDEX [IX_t_MFG_ProcessDataCollection] ON [dbo].[t_MFG_ProcessDataCollection]
                                    (
	                                    [WorkOrderNo] ASC,
	                                    [Batch] ASC,
	                                    [ProcessType] ASC,
	                                    [AttributeID] ASC
                                    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]

                                    select '2'

                                end", DbName);
                    #endregion


                    // Both '1' (table found) and '2' (table created) pass, so the result is true
                    // whenever this second batch answers with either value.
                    if (int.Parse("" + _db.ExecuteScalar(sb.ToString())) >= 1)
                    {
                        result = true;
                    }
                }


            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }


        ////获取超级管理员以外的用户列表
        /// <summary>
        /// Retrieve a list of users on the other than super administrator
        /// </summary>
        /// <returns></returns>
        public DataTable GetUserNotSa()
        {
            // Returns every column of users with IsValid '1', leaving out one fixed account name,
            // sorted by UserName.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("select * from [t_SYS_User] where IsValid = '1' and UserName != 'LanteBex' order by [UserName]");

            return _db.ExecuteDataTable(sb.ToString());
        }
    }
}
