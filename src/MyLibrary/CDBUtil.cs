/*
 * Opens a MySQL connection from the configured connection string named POSMySQL, and runs SQL text
 * on a connection the caller passes in: queries fill a DataTable, and other statements run with
 * their result discarded.
 */
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl
{
    public class CDBUtil
    {
        /// <summary>
        /// The connection is returned already open and is not closed here, so the caller must close
        /// or dispose it.
        /// </summary>
        public MySqlConnection EstablishConnection()
        {
            MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["POSMySQL"].ConnectionString);
            conn.Open();
            return conn;
        }

        public DataTable List(string sql, MySqlConnection conn)
        {
            DataTable rs = new DataTable();
            new MySqlDataAdapter(sql, conn).Fill(rs);
            return rs;
        }

        public void sqlExecute(string sql, MySqlConnection conn)
        {
            new MySqlCommand(sql, conn).ExecuteNonQuery();
        }
    }
}
