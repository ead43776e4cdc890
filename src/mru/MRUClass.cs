/*
 * Keeps a most-recently-used list of file paths in a one-table DataSet mirrored to an XML file.
 * addPath re-inserts a path at row position 0 and trims the list to maxFiles, and deletePath
 * removes one. Both save the file and raise PathsListChanged with a fresh copy of Paths. Read
 * errors in the constructor are not caught.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace mru
{
    internal class MRU
    {
        private DataSet ds;
        private DataTable dt;
        private string filePath;
        private byte maxFiles;
        private const string colName = "MRUPATH"; // Column name in xml file
        private const string tableName = "MRU"; //Table name in xml file

        int FileMenuItemCount;

        public delegate void FileSelected(string FileName);
        public event FileSelected fileSelect;

        /// <summary>
        /// Adding a handler raises the event at once with the current Paths, to every subscriber
        /// and not only the new one.
        /// </summary>
        public event EventHandler<PathListChangedEventArgs> PathsListChanged
        {
            add
            {
                _PathsListChanged += value;
                _PathsListChanged?.Invoke(this, new PathListChangedEventArgs(Paths));
            }
            remove => _PathsListChanged -= value;
        }

        private event EventHandler<PathListChangedEventArgs> _PathsListChanged;

        public MRU(string xmlFileName, byte mruMaxFiles)
        {
            filePath = Path.GetFullPath(xmlFileName);
            maxFiles = mruMaxFiles;

            ds = new DataSet(Path.GetFileName(filePath));
            if (File.Exists(filePath))
            {
                // Unlike xmlset, a malformed file throws out of the constructor; tables other than
                // MRU are dropped.
                ds.ReadXml(filePath);
                foreach (DataTable dt in ds.Tables.Cast<DataTable>().ToList())
                {
                    if (dt.TableName != tableName)
                    {
                        ds.Tables.Remove(dt);
                    }
                }
            }

            // An empty list is written with no table, so one read back from it needs adding.
            if (!ds.Tables.Contains(tableName))
            {
                ds.Tables.Add(tableName);
            }
            dt = ds.Tables[tableName];
            if (ds.Tables[tableName].Columns.Contains(colName) == false)
            {
                ds.Tables[tableName].Columns.Add(colName, typeof(string));
            }
        }

        public string[] Paths
        {
            get
            {
                // Returns a new array on each call, so callers can keep it while the list changes.
                DataRow[] drs = dt.Select();
                string[] s = new string[drs.Length];
                for (int i = 0; i < drs.Length; i++)
                {
                    s[i] = drs[i][colName].ToString();
                }
                return s;
            }
        }

        public void deletePath(string FileName)
        {
            // The filter matches the whole stored path exactly after quote doubling. The event is
            // raised even if nothing matched.
            DataRow[] drs = dt.Select("MRUPATH= '" + EscapeFilterValue(FileName) + "'");
            foreach (DataRow dr in drs)
            {
                dr.Delete();
            }

            dt.AcceptChanges();
            save_xml();

            _PathsListChanged?.Invoke(this, new PathListChangedEventArgs(Paths));
        }

        public void addPath(string FileName)
        {
            // Deleting earlier copies first keeps each path at most once.
            DataRow[] drs = dt.Select("MRUPATH= '" + EscapeFilterValue(FileName) + "'");
            foreach (DataRow dr in drs)
            {
                dr.Delete();
            }

            dt.AcceptChanges();
            DataRow newFile;
            newFile = dt.NewRow();

            newFile[colName] = FileName;
            dt.Rows.InsertAt(newFile, 0);

            dt.AcceptChanges();

            int max = 0;
            foreach (DataRow dr in dt.Select())
            {
                // Keeps the first maxFiles rows Select returns and deletes the rest. With maxFiles
                // 0 even the new row is deleted, because 0 >= 0.
                if (max++ >= maxFiles)
                {
                    dr.Delete();
                }
            }

            dt.AcceptChanges();
            save_xml();

            _PathsListChanged?.Invoke(this, new PathListChangedEventArgs(Paths));
        }

        /// <summary>
        /// Doubles single quotes so a path such as D:\it's\a.txt stays inside the quoted filter
        /// literal.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Creates the folder if needed, then overwrites the file with the whole DataSet.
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

    internal class PathListChangedEventArgs : EventArgs
    {
        public string[] Paths { get; internal set; }
        public PathListChangedEventArgs(string[] Paths)
        {
            this.Paths = Paths;
        }
    }
}
