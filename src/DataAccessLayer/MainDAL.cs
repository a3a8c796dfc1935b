/*
 * Static lookups and logging over Database: fetching one aircraft by id, and storing error text
 * with a server-side timestamp.
 */
using CommonLib.DCSModels;
using System;
using System.Data;

namespace CommonLib.DataAccessLayer
{
    public static class MainDAL
    {
        public static Aircraft getAircraft(int id)
        {
            DataTable dt = new Database().queryCommand("SELECT id, name FROM aircraft WHERE id = @param0", new string[] { id.ToString() });
            // Only the first row is read, so the id must already exist.
            return new Aircraft { id = Convert.ToInt32(dt.Rows[0]["id"]), name = dt.Rows[0]["name"].ToString() };
        }

        public static void registerException(string text)
        {
            new Database().nonQueryCommand("INSERT INTO exceptions(text, registered) VALUES(@param0, NOW())", new string[] { text });
        }
    }
}
