/*
 * Runs a stored procedure with a character set and a view ID and maps each result row to a
 * TableField of display settings such as caption, size, alignment and key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using PelviNix.Layers.BLL;
using PelviNix.Layers.Common;

namespace PelviNix.Layers.DAL
{
    public class TableFieldDAL
    {
        public List<TableField> GetTableFields(string charSet, int viewID)
        {
            SqlConnection conn = DALUtil.GetConnection();
            SqlCommand cmd = new SqlCommand(DbConstants.TableFieldsheadGetall, conn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@CharSet", charSet);
            cmd.Parameters.AddWithValue("@ViewID", viewID);
            SqlDataAdapter adpt = new SqlDataAdapter(cmd);
            DataTable tbl = new DataTable();
            List<TableField> fields;
            try
            {
                // The adapter would open the connection itself. Opening it here pairs with the
                // Close in finally.
                conn.Open();
                adpt.Fill(tbl);
                // Convert.ToBoolean and Convert.ToInt32 throw on DBNull, so a null IsShow, Width,
                // Height or DisplayNum fails the whole call. The connection is still closed and
                // the exception propagates.
                fields =
                    tbl.Rows.Cast<DataRow>().Select(
                        row =>
                        new TableField(Convert.ToBoolean(row["IsShow"]), row["Caption"].ToString(),
                                       Convert.ToInt32(row["Width"]), Convert.ToInt32(row["Height"]),
                                       row["Align"].ToString(), row["KEY"].ToString(),
                                       Convert.ToInt32(row["DisplayNum"]))).
                        ToList();
            }
            finally
            {
                conn.Close();
            }

            // An empty result gives an empty list. TrimExcess only lowers the list's capacity.
            fields.TrimExcess();
            return fields;
        }
    }
}
