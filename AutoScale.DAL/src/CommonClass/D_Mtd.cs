/*
 * Locates the Tanks linked server and runs the upload stored procedure. Every constructor also
 * replaces the static db, so ExecuteUploadTasks uses the connection of the most recently built
 * D_Mtd and needs one to have been constructed first.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using dbHelper;
using System.Data.OleDb;

namespace AutoScale.DAL.CommonClass
{
    public class D_Mtd
    {
        private dbHelper.DB _db;
        private static dbHelper.DB db;
        public D_Mtd()
        {
            _db = new dbHelper.DB();
            db = new dbHelper.DB();
        }
        public D_Mtd(string connStr, string dbIp)
        {
            _db = new dbHelper.DB(connStr, dbIp);
            db = new dbHelper.DB(connStr, dbIp);
        }

        public static void ExecuteUploadTasks()
        {
            try
            {
                // uploadLock lets only one thread in the process run p_ExecuteUploadTasks at a
                // time.
                lock (uploadLock)
                {
                    db.ExecuteNonQuery("EXEC p_ExecuteUploadTasks");
                }
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }

        /// <summary>
        /// Returns a prefix to put before object names, e.g. " Tanks." followed by
        /// "LineInventory.dbo.t_BAS_Buckets". Each call queries sys.servers again.
        /// </summary>
        public string GetTanks()
        {
            string str = string.Empty;
            if (TanksIsLocal())
            {
                str = " ";
            }
            else
            {
                str = " Tanks.";
            }
            return str;
        }

        public bool TanksIsLocal()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // No row for Tanks gives a null scalar and so false. Otherwise the server counts
                // as local only when its data_source text contains 127.0.0.1.
                strSql.Append("select data_source from sys.servers where name='Tanks'");
                object obj = _db.ExecuteScalar(strSql.ToString());
                if (obj != null && obj.ToString().Contains("127.0.0.1"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw;
            }

        }

        private static object uploadLock = new object();
      
    }
}
