// Stand-in for the iBoxDB embedded database: a small working store, one JSON file per table under the
// path given to DB. Tables are declared with their key before Open; EnsureParameters gives a table an
// auto-increment key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace iBoxDB.LocalServer
{
    public class DB
    {
        internal class Table
        {
            public string Key;
            public int Increment;
            public string File;
            public List<JObject> Rows = new List<JObject>();

            public JObject Find(object key)
            {
                JToken k = JToken.FromObject(key);
                return Rows.FirstOrDefault(r => JToken.DeepEquals(r[Key], k));
            }

            public void Save() { System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Rows)); }
        }

        readonly long address;
        readonly string path;
        readonly Dictionary<string, Table> tables = new Dictionary<string, Table>();

        public DB(long address, string path, bool isWindowsPhone)
        {
            this.address = address;
            this.path = path;
        }

        public void EnsureTable<T>(string table, string[] keys)
        {
            tables[table] = new Table { Key = keys[0], File = Path.Combine(path, address + "." + table + ".json") };
        }

        /// <summary>Gives the table an auto-increment key: an inserted row with key 0 gets the largest key plus this step.</summary>
        public void EnsureParameters(string table, int increment)
        {
            tables[table].Increment = increment;
        }

        /// <summary>Memory settings of the real store; nothing to set here.</summary>
        public void MinConfig() { }

        public AutoBox Open()
        {
            Directory.CreateDirectory(path);
            foreach (Table t in tables.Values)
                if (File.Exists(t.File)) t.Rows = JsonConvert.DeserializeObject<List<JObject>>(File.ReadAllText(t.File));
            return new AutoBox(tables);
        }

        public class AutoBox
        {
            static readonly Regex fromTable = new Regex(@"^\s*from\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            readonly Dictionary<string, Table> tables;

            internal AutoBox(Dictionary<string, Table> tables) { this.tables = tables; }

            /// <summary>Query text of the form "from Table".</summary>
            public IEnumerable<T> Select<T>(string query)
            {
                Match m = fromTable.Match(query);
                if (!m.Success) throw new NotSupportedException("Query not supported: " + query);
                return tables[m.Groups[1].Value].Rows.Select(r => r.ToObject<T>()).ToList();
            }

            public T SelectKey<T>(string table, object key)
            {
                JObject row = tables[table].Find(key);
                return row == null ? default(T) : row.ToObject<T>();
            }

            /// <summary>False when a row with the same key is stored. The given object is not changed.</summary>
            public bool Insert<T>(string table, T value)
            {
                Table t = tables[table];
                JObject row = JObject.FromObject(value);
                if (t.Increment > 0 && row.Value<long>(t.Key) == 0)
                    row[t.Key] = t.Rows.Select(r => r.Value<long>(t.Key)).DefaultIfEmpty(0).Max() + t.Increment;
                if (t.Find(row[t.Key]) != null) return false;
                t.Rows.Add(row);
                t.Save();
                return true;
            }

            public bool Update<T>(string table, T value)
            {
                Table t = tables[table];
                JObject row = JObject.FromObject(value);
                int i = t.Rows.IndexOf(t.Find(row[t.Key]));
                if (i < 0) return false;
                t.Rows[i] = row;
                t.Save();
                return true;
            }

            public bool Delete(string table, object key)
            {
                Table t = tables[table];
                if (!t.Rows.Remove(t.Find(key))) return false;
                t.Save();
                return true;
            }
        }
    }
}
