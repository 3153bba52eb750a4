/*
 * Wraps SQL Server access in short-lived connections: each query or command opens a fresh
 * connection from the string fixed in the constructor and closes it before returning. Query-style
 * calls fill disconnected DataSet or DataTable objects. ExecuteSqlTran and RunInTransaction run a
 * list in one transaction, and the two save methods let SqlCommandBuilder generate SQL from a
 * select statement. DBLocal differs only in where its connection string comes from.
 */
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace dbHelper
{
    /// <summary>
    /// SQL Server 访问。连接串来自调用方，否则来自配置文件 connectionStrings 的 "DB"；
    /// 服务器地址(dbIp，或静态 DBIP)替换连接串的 Data Source。构造时不连接。
    /// </summary>
    public class DB
    {
        /// <summary>
        /// 数据库服务器，无参构造时使用
        /// </summary>
        public static string DBIP;

        /// <summary>
        /// Fixed at construction, so later changes to DB.DBIP do not reach an existing instance.
        /// </summary>
        protected readonly string connectionString;

        /// <summary>
        /// A missing DB entry gives null, which the other constructor treats as an empty string.
        /// </summary>
        public DB() : this(ConfigurationManager.ConnectionStrings["DB"]?.ConnectionString, DBIP)
        {
        }

        public DB(string connStr, string dbIp)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connStr ?? string.Empty);
            if (!string.IsNullOrEmpty(dbIp))
            {
                // Only Data Source is replaced: with SRV2\SQLEXPRESS, Data Source=A;Initial
                // Catalog=X becomes Data Source=SRV2\SQLEXPRESS;Initial Catalog=X. A null or empty
                // dbIp keeps the configured server.
                builder.DataSource = dbIp;
            }
            connectionString = builder.ConnectionString;
        }

        /// <summary>
        /// The caller owns the open connection and must dispose it; every caller here wraps it in
        /// using.
        /// </summary>
        private SqlConnection Open()
        {
            SqlConnection conn = new SqlConnection(connectionString);
            conn.Open();
            return conn;
        }

        public void TestDBConn()
        {
            // Opens and closes at once; an unreachable server surfaces as the exception from Open.
            using (Open())
            {
            }
        }

        /// <summary>
        /// 第一个带列的结果集；没有时为空表
        /// </summary>
        public DataTable ExecuteDataTable(string sql, params SqlParameter[] parameters)
        {
            // Query has already run the whole batch, so every statement in sql executes even
            // though only one table is returned.
            foreach (DataTable table in Query(sql, parameters).Tables)
            {
                if (table.Columns.Count > 0)
                {
                    return table;
                }
            }
            return new DataTable();
        }

        public DataSet Query(string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection conn = Open())
            using (SqlDataAdapter adapter = new SqlDataAdapter(sql, conn))
            {
                adapter.SelectCommand.Parameters.AddRange(parameters);
                DataSet ds = new DataSet();
                // The DataSet stays usable after the using blocks close the connection.
                adapter.Fill(ds);
                return ds;
            }
        }

        public int ExecuteNonQuery(string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection conn = Open())
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters);
                // Returns the affected row count, which is -1 for a SELECT.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 第一行第一列；没有行时为 null，DBNull 原样返回
        /// </summary>
        public object ExecuteScalar(string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection conn = Open())
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters);
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// 在一个事务中执行全部语句，出错时回滚并抛出
        /// </summary>
        public int ExecuteSqlTran(IList sqls)
        {
            using (SqlConnection conn = Open())
            {
                return RunInTransaction(conn, sqls);
            }
        }

        /// <summary>
        /// 在已打开的连接上以一个事务执行全部语句(SQL 文本或命令)，出错时回滚并抛出
        /// </summary>
        internal static int RunInTransaction(DbConnection conn, IList sqls)
        {
            using (DbTransaction tran = conn.BeginTransaction())
            {
                int count = 0;
                try
                {
                    foreach (object sql in sqls)
                    {
                        // An item is SQL text, or a command that carries its own parameters.
                        using (DbCommand cmd = sql as DbCommand ?? conn.CreateCommand())
                        {
                            // A passed command is moved onto this connection and transaction but
                            // keeps its own text and parameters; the using disposes it afterwards.
                            cmd.Connection = conn;
                            cmd.Transaction = tran;
                            if (!(sql is DbCommand))
                            {
                                cmd.CommandText = sql.ToString();
                            }
                            // count sums the affected rows: updates that touch 3 and 2 rows return
                            // 5, and an empty list commits nothing and returns 0.
                            count += cmd.ExecuteNonQuery();
                        }
                    }
                    tran.Commit();
                }
                catch
                {
                    tran.Rollback();
                    // throw; rethrows the original exception after the rollback, so callers see
                    // the real cause.
                    throw;
                }
                return count;
            }
        }

        /// <summary>
        /// 同 ExecuteSqlTran，以是否成功返回
        /// </summary>
        public bool ExecuteSqlTran_1(ArrayList sqls)
        {
            try
            {
                ExecuteSqlTran(sqls);
                return true;
            }
            catch
            {
                // Any failure, including an unreachable server, becomes false and its details are
                // lost.
                return false;
            }
        }

        /// <summary>
        /// 把 dt 的行插入 selectSql 所选的表，只写 selectSql 的列
        /// </summary>
        public void SaveDataTableToDB(string selectSql, DataTable dt)
        {
            using (SqlConnection conn = Open())
            using (SqlDataAdapter adapter = new SqlDataAdapter(selectSql, conn))
            using (SqlCommandBuilder builder = new SqlCommandBuilder(adapter))
            {
                DataTable target = new DataTable();
                // Fill loads every row that selectSql returns; those rows stay Unchanged, so
                // Update inserts only the appended ones.
                adapter.Fill(target);
                foreach (DataRow row in dt.Rows)
                {
                    DataRow newRow = target.NewRow();
                    foreach (DataColumn col in target.Columns)
                    {
                        // Columns that dt lacks, or that are flagged AutoIncrement, keep their
                        // defaults in the new row.
                        if (dt.Columns.Contains(col.ColumnName) && !col.AutoIncrement)
                        {
                            newRow[col.ColumnName] = row[col.ColumnName];
                        }
                    }
                    target.Rows.Add(newRow);
                }
                adapter.Update(target);
            }
        }

        /// <summary>
        /// 结束表格编辑，把 dt 的改动写回 selectSql 所选的表(需含主键 id)
        /// </summary>
        public void SaveDgvChg(string selectSql, DataTable dt, DataGridView dgv)
        {
            // Ends any cell edit in progress before the table is saved.
            dgv.EndEdit();
            using (SqlConnection conn = Open())
            using (SqlDataAdapter adapter = new SqlDataAdapter(selectSql, conn))
            using (SqlCommandBuilder builder = new SqlCommandBuilder(adapter))
            {
                // Only Added, Modified and Deleted rows produce SQL, and Update then accepts the
                // changes, so the rows of dt end up Unchanged.
                adapter.Update(dt);
            }
        }
    }

    /// <summary>
    /// 本地 SQL Server：配置文件 connectionStrings 的 "DBLocal"
    /// </summary>
    public class DBLocal : DB
    {
        /// <summary>
        /// Passing null for dbIp means the static DB.DBIP never applies to DBLocal.
        /// </summary>
        public DBLocal() : base(ConfigurationManager.ConnectionStrings["DBLocal"]?.ConnectionString, null)
        {
        }

        public DBLocal(string connStr, string dbIp) : base(connStr, dbIp)
        {
        }
    }
}
