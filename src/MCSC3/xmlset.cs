/*
 * Keeps named settings as string rows in a one-table DataSet that mirrors an XML file. The
 * constructor loads the file, keeps only the settings table, makes sure both columns exist and
 * saves at once, so the folder and file exist after construction. Each Set replaces any row with
 * that name by one new row and rewrites the whole file. Values are stored as text, with a DateTime
 * stored as its tick count. Getters without a default throw when the name is missing or the text
 * does not parse, while getters with a default return the default on any failure.
 */
using System;
using System.Data;
using System.Linq;
using System.IO;

namespace MCSC3
{
    class xmlset
    {
        DataSet ds;
        DataTable dt;

        private string filePath;
        private const string colName = "SETTING"; //Setting Name
        private const string colValue = "VALUE"; //Setting Value
        private const string tableName = "SETTINGS";//Table Name

        public xmlset(string xmlFileName)
        {
            // Resolved to an absolute path once, so later saves do not depend on the current
            // directory.
            filePath = Path.GetFullPath(xmlFileName);
            ds = new DataSet(Path.GetFileName(filePath));

            if (File.Exists(filePath))
            {

                try
                {
                    ds.ReadXml(filePath);
                    // ToList copies the table list first, because removing from ds.Tables while
                    // enumerating it directly would throw.
                    foreach (DataTable dt in ds.Tables.Cast<DataTable>().ToList())
                    {
                        if (dt.TableName != tableName)
                        {
                            ds.Tables.Remove(dt);
                        }
                    }

                    if (!ds.Tables.Contains(tableName))
                    {
                        ds.Tables.Add(tableName);
                    }
                }
                catch (Exception)
                {
                    // Any read failure, such as malformed XML, discards whatever was loaded and
                    // continues with an empty settings table after this WPF message box.
                    System.Windows.MessageBox.Show("Preferences settings missing or have not been set. Defaults have been used.","Warning");
                    ds.Tables.Clear();
                    ds.Tables.Add(tableName);
                }
            }
            else
            {
                ds.Tables.Clear();
                ds.Tables.Add(tableName);
            }

            dt = ds.Tables[tableName];
            // A loaded table without the SETTING column, or a freshly added empty table, gets its
            // string columns here before any lookup filters on them.
            if (ds.Tables[tableName].Columns.Count == 0 || ds.Tables[tableName].Columns.Contains(colName) == false)
            {
                ds.Tables[tableName].Columns.Add(colName, typeof(string));
            }

            if (ds.Tables[tableName].Columns.Contains(colValue) == false)
            {
                ds.Tables[tableName].Columns.Add(colValue, typeof(string));
            }


            // Saving at once writes the repaired or new structure back, creating the folder if
            // needed.
            save_xml();
        }

        /// <summary>
        /// Doubles single quotes so a name stays inside the quoted literal of the Select filter;
        /// for example, O'Neil becomes O''Neil. Null passes through as null.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Every Set overload follows the same order: delete matching rows, call AcceptChanges so
        /// they leave the table, insert the new row, accept it and save. This keeps at most one row
        /// per name as long as all writes go through Set.
        /// </summary>
        public void Set(string Name, DateTime Value)
        {
            DataRow[] drs = dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'");
            foreach (DataRow dr in drs)
            {
                dr.Delete();
            }

            dt.AcceptChanges();
            DataRow row;
            row = dt.NewRow();
            row[colName] = Name;
            // Stored as the tick count, so DateTime.MinValue becomes 0 and the Kind is not kept.
            row[colValue] = Value.Ticks.ToString();
            dt.Rows.InsertAt(row, 0);
            dt.AcceptChanges();
            save_xml();
        }

        public DateTime GetDateTime(string Name)
        {
            // Throws when the name is missing, because First fails on an empty result, or when the
            // text is not a valid tick count.
            return new DateTime(Convert.ToInt64(dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").First()[colValue].ToString()));
        }

        public DateTime GetDateTime(string Name, long DefaultTicks)
        {
            try
            {
                // When nothing matches, First throws and the catch returns DefaultTicks;
                // unparsable text ends the same way. A default of 0 gives DateTime.MinValue.
                DataRow dr = dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").First();
                if (dr != null)
                    return new DateTime(Convert.ToInt64(dr[colValue].ToString()));
                else
                    return new DateTime(DefaultTicks);
            }
            catch
            {
                return new DateTime(DefaultTicks);
            }
        }

        public void Set(string Name, string Value)
        {
            DataRow[] drs = dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'");
            foreach (DataRow dr in drs)
            {
                dr.Delete();
            }

            dt.AcceptChanges();
            DataRow row;
            row = dt.NewRow();
            row[colName] = Name;
            row[colValue] = Value;
            dt.Rows.InsertAt(row, 0);
            dt.AcceptChanges();
            save_xml();
        }

        public string GetString(string Name)
        {
            return dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").First()[colValue].ToString();
        }

        public string GetString(string Name, string Default)
        {
            try
            {
                DataRow dr = dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").First();
                if (dr != null)
                    return dr[colValue].ToString();
                else
                    return Default;
            }
            catch
            {
                return Default;
            }
        }

        public void Set(string Name, short Value)
        {
            DataRow[] drs = dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'");
            foreach (DataRow dr in drs)
            {
                dr.Delete();
            }

            dt.AcceptChanges();
            DataRow row;
            row = dt.NewRow();
            row[colName] = Name;
            row[colValue] = Value.ToString();
            dt.Rows.InsertAt(row, 0);
            dt.AcceptChanges();
            save_xml();
        }

        public short GetInt16(string Name)
        {
            // Convert.ToInt16 throws on non-numeric text and on numbers outside -32768 to 32767,
            // for example 40000.
            return Convert.ToInt16(dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").First()[colValue].ToString());
        }

        public short GetInt16(string Name, short Default)
        {
            try
            {
                // Missing names and text that Convert.ToInt16 rejects both reach the catch and
                // return Default.
                DataRow dr = dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").First();
                if (dr != null)
                    return Convert.ToInt16(dr[colValue].ToString());
                else
                    return Default;
            }
            catch
            {
                return Default;
            }
        }

        public void Set(string Name, bool Value)
        {
            DataRow[] drs = dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'");
            foreach (DataRow dr in drs)
            {
                dr.Delete();
            }

            dt.AcceptChanges();
            DataRow row;
            row = dt.NewRow();
            row[colName] = Name;
            // Stored as "True" or "False", which Convert.ToBoolean in both GetBool overloads reads
            // back.
            row[colValue] = Value.ToString();
            dt.Rows.InsertAt(row, 0);
            dt.AcceptChanges();
            save_xml();
        }

        public bool GetBool(string Name)
        {
            return Convert.ToBoolean(dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").First()[colValue].ToString());
        }

        public bool GetBool(string Name, bool Default)
        {
            try
            {
                DataRow dr = dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").First();
                if (dr != null)
                    return Convert.ToBoolean(dr[colValue].ToString());
                else
                    return Default;
            }
            catch
            {
                return Default;
            }
        }

        public bool Exists(string Name)
        {
            // True for one or more matching rows; a missing name gives false rather than an
            // exception.
            if (dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").Count() > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Creates the parent folder when it is missing, then writes the whole DataSet over the
        /// file.
        /// </summary>
        private void save_xml()
        {
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            }

            ds.WriteXml(filePath);
        }
    }
}
