/*
 * Reads the connection string once into a static field and returns a new, unopened SqlConnection
 * on each call.
 */
using System.Data.SqlClient;
using PelviNix.Util;

namespace PelviNix.Layers.DAL
{
    internal class DALUtil
    {
        public static readonly string ConString = ConnectionStringHelper.GetConnectionString();

        public static SqlConnection GetConnection()
        {
            return new SqlConnection(ConString);
        }
    }
}
