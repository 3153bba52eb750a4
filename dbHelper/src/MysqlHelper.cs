/*
 * Runs SQL against a MySQL database, each call on its own short-lived connection. The constructor
 * fixes one connection string from the "MySql" entry of the config file, swapping in a
 * caller-given host. Query fills a DataSet from a parameterized select. ExecuteSqlTran opens a
 * connection and passes it, with the statement list, to DB.RunInTransaction.
 */
using System.Collections;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace dbHelper
{
    /// <summary>
    /// MySQL/MariaDB 访问：过程数据库 mixerdatacollection。连接串来自配置文件 connectionStrings 的
    /// "MySql"；调用方给出的服务器地址(SQL Server 形式，如 127.0.0.1\SQLEXPRESS)取主机部分替换 Server。
    /// </summary>
    public class MysqlHelper
    {
        private readonly string connectionString;

        public MysqlHelper() : this(null, null)
        {
        }

        public MysqlHelper(string connStr, string dbIp)
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["MySql"]?.ConnectionString ?? string.Empty);
            if (!string.IsNullOrEmpty(dbIp))
            {
                builder.Server = dbIp.Split('\\', ',')[0];
            }
            connectionString = builder.ConnectionString;
        }

        public DataSet Query(string sql, params MySqlParameter[] parameters)
        {
            using (MySqlConnection conn = new MySqlConnection(connectionString))
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(sql, conn))
            {
                adapter.SelectCommand.Parameters.AddRange(parameters);
                DataSet ds = new DataSet();
                // Fill opens the closed connection itself and closes it again afterwards, so Query
                // never calls Open.
                adapter.Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// 在一个事务中执行全部语句(SQL 文本，或带参数的 MySqlCommand)，出错时回滚并抛出
        /// </summary>
        public int ExecuteSqlTran(ArrayList sqls)
        {
            using (MySqlConnection conn = new MySqlConnection(connectionString))
            {
                // The connection is opened before it is handed on, and the using block closes it
                // whether the call returns or throws.
                conn.Open();
                return DB.RunInTransaction(conn, sqls);
            }
        }
    }
}
