// Plain stand-in for ESENT, Windows' database engine, and its managed API: only what
// ContactImporter's Program.cs uses. An attached database is a plain text file:
//   [TableName]                           opens a table
//   Name:Coltyp:Cp<TAB>Name:Coltyp:Cp     the next line lists its columns, e.g. HomeEmail:LongText:Unicode
//   value<TAB>value                       each further line is one record; a missing or empty value is null
// Values are held as bytes in their column's code page (Unicode as UTF-16, ASCII as ASCII) and
// RetrieveColumnAsString decodes them with the encoding it is given, as ESENT does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Isam.Esent.Interop
{
    public enum JET_coltyp
    {
        Binary = 9,
        Text = 10,
        LongText = 12,
    }

    public enum JET_CP
    {
        None = 0,
        Unicode = 1200,
        ASCII = 1252,
    }

    public enum AttachDatabaseGrbit
    {
        None = 0,
    }

    public enum OpenDatabaseGrbit
    {
        None = 0,
    }

    public enum CloseDatabaseGrbit
    {
        None = 0,
    }

    public enum OpenTableGrbit
    {
        None = 0,
        ReadOnly = 4,
    }

    public enum SetTableSequentialGrbit
    {
        None = 0,
    }

    public static class SystemParameters
    {
        public static int DatabasePageSize { get; set; }
    }

    public class InstanceParameters
    {
        public bool Recovery { get; set; }
        public bool CircularLog { get; set; }
        public string LogFileDirectory { get; set; }
    }

    public class Instance
    {
        public Instance(string name)
        {
            Name = name;
            Parameters = new InstanceParameters();
        }

        public string Name { get; private set; }
        public InstanceParameters Parameters { get; private set; }
        internal bool Initialized { get; private set; }

        public void Init()
        {
            Initialized = true;
        }

        public void Close()
        {
            Initialized = false;
        }
    }

    public class Session : IDisposable
    {
        internal readonly Dictionary<string, EsentTable[]> Attached = new Dictionary<string, EsentTable[]>();
        internal readonly Dictionary<int, EsentTable[]> Open = new Dictionary<int, EsentTable[]>();

        public Session(Instance instance)
        {
            if (!instance.Initialized)
                throw new InvalidOperationException("The instance is not initialised");
        }

        public void End()
        {
            Attached.Clear();
            Open.Clear();
        }

        public void Dispose()
        {
            End();
        }
    }

    public struct JET_DBID
    {
        internal int Value;
    }

    public struct JET_COLUMNID
    {
        internal int Index;
    }

    public struct JET_TABLEID
    {
        internal Table Table;
    }

    public class ColumnInfo
    {
        internal ColumnInfo(string name, int index, JET_coltyp coltyp, JET_CP cp)
        {
            Name = name;
            Columnid = new JET_COLUMNID { Index = index };
            Coltyp = coltyp;
            Cp = cp;
        }

        public string Name { get; private set; }
        public JET_COLUMNID Columnid { get; private set; }
        public JET_coltyp Coltyp { get; private set; }
        public JET_CP Cp { get; private set; }
    }

    internal class EsentTable
    {
        public string Name;
        public List<ColumnInfo> Columns = new List<ColumnInfo>();
        public List<byte[][]> Records = new List<byte[][]>();

        public static EsentTable[] Load(string path)
        {
            List<EsentTable> tables = new List<EsentTable>();
            EsentTable table = null;
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    table = new EsentTable { Name = line.Substring(1, line.Length - 2) };
                    tables.Add(table);
                }
                else if (table != null && table.Columns.Count == 0)
                {
                    foreach (string column in line.Split('\t'))
                    {
                        string[] parts = column.Split(':');
                        table.Columns.Add(new ColumnInfo(parts[0], table.Columns.Count,
                            (JET_coltyp)Enum.Parse(typeof(JET_coltyp), parts[1]), (JET_CP)Enum.Parse(typeof(JET_CP), parts[2])));
                    }
                }
                else if (table != null && line.Length > 0)
                {
                    string[] values = line.Split('\t');
                    table.Records.Add(table.Columns.Select(column => column.Columnid.Index < values.Length && values[column.Columnid.Index].Length > 0
                        ? (column.Cp == JET_CP.Unicode ? Encoding.Unicode : Encoding.ASCII).GetBytes(values[column.Columnid.Index])
                        : null).ToArray());
                }
            }
            return tables.ToArray();
        }
    }

    public class Table
    {
        internal readonly EsentTable Data;
        internal int Position = -1;

        public Table(Session session, JET_DBID dbid, string name, OpenTableGrbit grbit)
        {
            Data = Api.FindTable(session, dbid, name);
        }

        // The records were read whole on attach: nothing is held open
        public void Close()
        {
        }

        public static implicit operator JET_TABLEID(Table table)
        {
            return new JET_TABLEID { Table = table };
        }
    }

    public static class Api
    {
        public static void JetAttachDatabase(Session session, string database, AttachDatabaseGrbit grbit)
        {
            session.Attached[database] = EsentTable.Load(database);
        }

        public static void JetOpenDatabase(Session session, string database, string connect, out JET_DBID dbid, OpenDatabaseGrbit grbit)
        {
            EsentTable[] tables;
            if (!session.Attached.TryGetValue(database, out tables))
                throw new InvalidOperationException("The database is not attached: " + database);
            dbid = new JET_DBID { Value = session.Open.Count + 1 };
            session.Open[dbid.Value] = tables;
        }

        public static IEnumerable<string> GetTableNames(Session session, JET_DBID dbid)
        {
            return OpenTables(session, dbid).Select(table => table.Name);
        }

        public static IEnumerable<ColumnInfo> GetTableColumns(Session session, JET_DBID dbid, string tablename)
        {
            return FindTable(session, dbid, tablename).Columns;
        }

        public static void JetSetTableSequential(Session session, JET_TABLEID tableid, SetTableSequentialGrbit grbit)
        {
        }

        public static void MoveBeforeFirst(Session session, JET_TABLEID tableid)
        {
            tableid.Table.Position = -1;
        }

        public static bool TryMoveNext(Session session, JET_TABLEID tableid)
        {
            Table table = tableid.Table;
            if (table.Position >= table.Data.Records.Count - 1)
                return false;
            table.Position++;
            return true;
        }

        public static string RetrieveColumnAsString(Session session, JET_TABLEID tableid, JET_COLUMNID columnid, Encoding encoding)
        {
            Table table = tableid.Table;
            if (table.Position < 0 || table.Position >= table.Data.Records.Count)
                throw new InvalidOperationException("No current record");
            byte[] value = table.Data.Records[table.Position][columnid.Index];
            return value == null ? null : encoding.GetString(value);
        }

        public static void JetCloseDatabase(Session session, JET_DBID dbid, CloseDatabaseGrbit grbit)
        {
            session.Open.Remove(dbid.Value);
        }

        public static void JetDetachDatabase(Session session, string database)
        {
            session.Attached.Remove(database);
        }

        internal static IEnumerable<EsentTable> OpenTables(Session session, JET_DBID dbid)
        {
            EsentTable[] tables;
            if (!session.Open.TryGetValue(dbid.Value, out tables))
                throw new InvalidOperationException("The database is not open");
            return tables;
        }

        internal static EsentTable FindTable(Session session, JET_DBID dbid, string name)
        {
            EsentTable table = OpenTables(session, dbid).FirstOrDefault(candidate => candidate.Name == name);
            if (table == null)
                throw new InvalidOperationException("No such table: " + name);
            return table;
        }
    }
}
