/*
 * Loads every place matching the control file's filter from a password-protected Jet database
 * under the machine-wide application data folder, returning city, county and state names with
 * coordinates in a DataTable.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace GeoDB_Display_and_Edit
{
    public static class MSAccessHelper
    {
        /// <summary>
        /// The Jet 4.0 OLE DB provider opens the .gdb file as an Access database.
        /// </summary>
        public static string ConnectionString() => @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + ProgramData() + @"\Legacy Family Tree\GeoDB\GeoDB.gdb;Jet OLEDB:Database Password = YOUR_DATABASE_PASSWORD";
        private static string ProgramData() => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        public static DataTable GetLocations(ControlFile controlFile)
        {
            OleDbConnection conn = new OleDbConnection(ConnectionString());
            // The country join adds no columns, but it drops places lacking a country row and lets
            // WhereClause refer to COU. The clause text is inserted verbatim before ORDER BY, so
            // it must be empty or a complete WHERE clause.
            OleDbDataAdapter cmd = new OleDbDataAdapter($"SELECT IDPlace, CI.City, CO.County, S.State, Latitude, Longitude " +
                $"FROM (((tblPlace P " +
                $"INNER JOIN tblCity CI on CI.IDCity = P.IDCity) " +
                $"INNER JOIN tblCounty CO on CO.IDCounty = P.IDCounty) " +
                $"INNER JOIN tblState S ON S.IDState = P.IDState) " +
                $"INNER JOIN tblCountry COU ON COU.IDCountry = P.IDCountry " +
                $"{ controlFile.WhereClause } ORDER BY State, County, City, Latitude, Longitude", conn);
            DataTable dt = new DataTable();
            // Fill opens the still-closed connection itself and loads all matching rows into dt.
            cmd.Fill(dt);
            conn.Close();
            return dt;
        }
    }
}
