/*
 * Gives access to one SQLite database file whose path goes into the connection string.
 * ExecuteNonQuery runs a statement on its own connection inside its own transaction and returns
 * the affected row count, or -1 on failure. ExecuteReader returns an open reader that closes its
 * connection when the reader closes. Both methods take a single static lock, so calls wait on each
 * other across every instance, even instances for different files.
 */
using System;
using System.Data;
using System.Data.SQLite;
using CommonHelper;

namespace DBHelper
{

    public class SQLiteDBHelper
    {
        private ILogger logger;
        public ILogger Logger
        {
            get
            {
                // Creates a console logger named after the runtime type on first access, then
                // returns the cached one.
                return logger ?? (logger = LoggerManager.Instance.Create(TypeEnum.Console, GetType().ToString()));
            }
        }
		
        private string connectionString = String.Empty;
        /// <summary>
        /// Because the lock is static and public, every instance and any outside code locking on it
        /// share it.
        /// </summary>
        public static readonly object lockobj = new Object();

        public SQLiteDBHelper(string dbPath)
        {
            connectionString = "Data Source=" + dbPath;
        }

        /// <summary>
        /// 执行SQL语句返回影响行数
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns>影响行数, 出错时为 -1</returns>
        public int ExecuteNonQuery(string sql, SQLiteParameter[] parameters)
        {
            int result = 0;
            /*  .net4.0支持锁原子的方式 */
            lock (lockobj)
            {
                try
                {
                    using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                    {
                        conn.Open();
                        // Commit runs only after the command succeeds. If an exception skips it,
                        // disposing the uncommitted transaction rolls the statement back.
                        using (SQLiteTransaction trans = conn.BeginTransaction())
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand(conn))
                            {
                                cmd.CommandText = sql;
                                if (parameters != null)
                                    cmd.Parameters.AddRange(parameters);
                                result = cmd.ExecuteNonQuery();
                            }
                            trans.Commit();
                            conn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Every failure, whether opening the connection or running the SQL, is logged
                    // and becomes -1 rather than an exception. Callers must therefore tell -1
                    // apart from 0 affected rows.
                    Logger.Debugs(ex);
                    result = -1;
                }
            }
            return result;
        }
        /// <summary>
        /// 执行SQL语句返回数据集
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns>数据集</returns>
        public SQLiteDataReader ExecuteReader(string sql, SQLiteParameter[] parameters)
        {
            SQLiteDataReader result = null;
            /* .net4.0支持锁原子的方式 */
            lock (lockobj)
            {
                // The connection and command are not in using blocks, because the reader must
                // outlive this method. With CloseConnection, closing the reader closes the
                // connection, so the caller must dispose the reader.
                SQLiteConnection conn = new SQLiteConnection(connectionString);
                SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                if (parameters != null)
                {
                    cmd.Parameters.AddRange(parameters);
                }
                try
                {
                    conn.Open();
                    result = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                }
                catch
                {
                    // On failure both objects are disposed here and the exception is rethrown,
                    // unlike ExecuteNonQuery, which returns -1.
                    cmd.Dispose();
                    conn.Dispose();
                    throw;
                }
            }
            // The lock covers only opening the connection and starting the reader; rows are read
            // after the lock is released.
            return result;
        }
    }
}
