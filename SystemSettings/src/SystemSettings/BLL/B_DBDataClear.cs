/*
 * Maintenance operations on the SQL Server databases reached through Mtd.ConnString: listing user
 * databases with their data files, backing up, restoring, deleting old rows and shrinking. Each
 * method creates its own DB helper and handles the databases one at a time. A failure stops the
 * loop and propagates, leaving the earlier databases already processed.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using AutoScale.DAL.AWS;
using dbHelper;
using SystemSettings.Common;

namespace SystemSettings.BLL
{
    /// <summary>
    /// 本地 SQL Server 数据库：列表、备份、还原、按月清理数据、收缩文件。连接串为 Mtd.ConnString，服务器为 dbHelper.DB.DBIP。
    /// 出错时抛出，由画面显示。
    /// </summary>
    public class B_DBDataClear
    {
        /// <summary>
        /// 清理一个库：删除各表中 CreateTime 早于 @months 个月前的行
        /// </summary>
        private const string ClearSql = "DECLARE @sql nvarchar(max) = N''; "
            + "SELECT @sql += N'DELETE FROM ' + QUOTENAME(SCHEMA_NAME(t.schema_id)) + N'.' + QUOTENAME(t.name) + N' WHERE CreateTime < DATEADD(month, -@months, GETDATE());' "
            + "FROM sys.tables t JOIN sys.columns c ON c.object_id = t.object_id AND c.name = N'CreateTime'; "
            + "EXEC sp_executesql @sql, N'@months int', @months;";

        /// <summary>
        /// 用户数据库及其数据文件：DBName, FileName
        /// </summary>
        public DataTable GetSysDataBase()
        {
            // A database_id above 4 leaves out the system databases, and type 0 keeps only data
            // files, giving one row per file.
            return new DB(Mtd.ConnString, DB.DBIP).ExecuteDataTable("select d.name as DBName, f.physical_name as FileName from sys.databases d join sys.master_files f on f.database_id = d.database_id and f.type = 0 where d.database_id > 4 order by d.name");
        }

        /// <summary>
        /// 各库备份到 folder 下的 库名_时间.bak，folder 以分隔符结尾
        /// </summary>
        public bool DBBackup(ArrayList dbNames, string folder)
        {
            DB db = new DB(Mtd.ConnString, DB.DBIP);
            foreach (string name in dbNames)
            {
                // The timestamp to the second keeps successive backups apart, and WITH INIT
                // overwrites any file of the same name.
                db.ExecuteNonQuery("BACKUP DATABASE @name TO DISK = @file WITH INIT", new SqlParameter("@name", name), new SqlParameter("@file", folder + name + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bak"));
            }
            return true;
        }

        /// <summary>
        /// 从备份文件还原一个库
        /// </summary>
        public bool DBRestore(string dbName, string file)
        {
            // WITH REPLACE overwrites an existing database of that name, and switching to master
            // keeps the session out of the database being restored.
            new DB(Mtd.ConnString, DB.DBIP).ExecuteNonQuery("USE master; RESTORE DATABASE @name FROM DISK = @file WITH REPLACE", new SqlParameter("@name", dbName), new SqlParameter("@file", file));
            return true;
        }

        public bool DBDataClear(ArrayList dbNames, int months)
        {
            DB db = new DB(Mtd.ConnString, DB.DBIP);
            foreach (string name in dbNames)
            {
                // Calling sp_executesql through the bracketed database name makes ClearSql and its
                // sys.tables lookup run inside that database; with months set to 3, it deletes
                // rows created more than three months ago from every table that has a CreateTime
                // column.
                db.ExecuteNonQuery("EXEC " + Bracket(name) + ".sys.sp_executesql @clear, N'@months int', @months", new SqlParameter("@clear", ClearSql), new SqlParameter("@months", months));
            }
            return true;
        }

        /// <summary>
        /// 清理后收缩各库的数据和日志文件
        /// </summary>
        public bool DBFileClear(ArrayList dbNames)
        {
            D_Config config = new D_Config(Mtd.ConnString, DB.DBIP);
            foreach (string name in dbNames)
            {
                config.ShrinkDataBase(name);
            }
            return true;
        }

        private static string Bracket(string name)
        {
            // Doubles any ] so the name stays one bracketed identifier: a]b becomes [a]]b].
            return "[" + name.Replace("]", "]]") + "]";
        }
    }
}
