// Stand-in for the SimpleSQL plugin: SimpleSQLManager, SimpleDataTable and SimpleDataRow, handing on to
// Microsoft.Data.Sqlite (one open connection per manager, positional ? parameters, SQLite's own errors).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Data.Sqlite;
using UnityEngine;

namespace SimpleSQL
{
	public class SimpleDataRow
	{
		internal readonly string[] names;
		public List<object> fields { get; } = new List<object>();

		internal SimpleDataRow(string[] names) { this.names = names; }

		public object this[int index] => fields[index];
		public object this[string columnName]
		{
			get
			{
				int i = Array.FindIndex(names, n => string.Equals(n, columnName, StringComparison.OrdinalIgnoreCase));
				if (i < 0) throw new KeyNotFoundException("No column " + columnName);
				return fields[i];
			}
		}
	}

	public class SimpleDataTable
	{
		public List<SimpleDataRow> rows { get; } = new List<SimpleDataRow>();
	}

	public class SimpleSQLManager : MonoBehaviour
	{
		// Full path of the database file.
		public string databaseFile;
		// Resources path of the SQL text run when the file does not exist yet; empty: an empty database.
		public string schemaResource;

		[NonSerialized] SqliteConnection db;

		public void Initialize(bool forceReinitialization)
		{
			if (forceReinitialization) Close();
			Open();
		}

		public void Close()
		{
			db?.Dispose();
			db = null;
		}

		void OnDestroy() => Close();

		SqliteConnection Open()
		{
			if (db != null) return db;
			string schema = null;
			bool create = !File.Exists(databaseFile);
			if (create && !string.IsNullOrEmpty(schemaResource))
			{
				schema = (Resources.Load(schemaResource) as TextAsset)?.text;
				if (schema == null) throw new FileNotFoundException("Schema resource not found: " + schemaResource);
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(databaseFile));
			Directory.CreateDirectory(dir);
			db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = databaseFile, Pooling = false }.ToString());
			db.Open();
			if (schema != null)
				using (var cmd = new SqliteCommand(schema, db)) cmd.ExecuteNonQuery();
			return db;
		}

		// Each ? outside quotes and comments becomes a named parameter, bound in order.
		SqliteCommand Command(string sql, object[] args)
		{
			var cmd = new SqliteCommand { Connection = Open() };
			if (args == null || args.Length == 0) { cmd.CommandText = sql; return cmd; }
			var b = new StringBuilder();
			int n = 0;
			for (int i = 0; i < sql.Length; i++)
			{
				char c = sql[i];
				int end = i;
				if (c == '\'' || c == '"' || c == '`') end = sql.IndexOf(c, i + 1);
				else if (c == '[') end = sql.IndexOf(']', i + 1);
				else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-') end = sql.IndexOf('\n', i);
				else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*') end = sql.IndexOf("*/", i + 2) + 1;
				else if (c == '?')
				{
					b.Append("@p").Append(n);
					cmd.Parameters.AddWithValue("@p" + n, n < args.Length ? args[n] ?? DBNull.Value : DBNull.Value);
					n++;
					continue;
				}
				if (end < i) end = sql.Length - 1;
				b.Append(sql, i, end - i + 1);
				i = end;
			}
			cmd.CommandText = b.ToString();
			return cmd;
		}

		// INTEGER comes back as Int32 when it fits, else Int64; REAL as double; NULL as null.
		static object Value(SqliteDataReader r, int i)
		{
			object v = r.GetValue(i);
			if (v is DBNull) return null;
			if (v is long l && l >= int.MinValue && l <= int.MaxValue) return (int)l;
			return v;
		}

		public SimpleDataTable QueryGeneric(string sql, params object[] args)
		{
			var t = new SimpleDataTable();
			using var cmd = Command(sql, args);
			using var r = cmd.ExecuteReader();
			do
			{
				var names = new string[r.FieldCount];
				for (int i = 0; i < names.Length; i++) names[i] = r.GetName(i);
				while (r.Read())
				{
					var row = new SimpleDataRow(names);
					for (int i = 0; i < names.Length; i++) row.fields.Add(Value(r, i));
					t.rows.Add(row);
				}
			} while (r.NextResult());
			return t;
		}

		public int Execute(string sql, params object[] args)
		{
			using var cmd = Command(sql, args);
			return cmd.ExecuteNonQuery();
		}

		// Columns go onto the public properties or fields of T with the same name (case ignored).
		public List<T> Query<T>(string sql, params object[] args) where T : new()
		{
			var list = new List<T>();
			foreach (var row in QueryGeneric(sql, args).rows)
			{
				object o = new T();
				for (int i = 0; i < row.names.Length; i++)
				{
					var flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
					var p = typeof(T).GetProperty(row.names[i], flags);
					var f = typeof(T).GetField(row.names[i], flags);
					Type type = p?.PropertyType ?? f?.FieldType;
					if (type == null || row.fields[i] == null) continue;
					object v = Convert.ChangeType(row.fields[i], Nullable.GetUnderlyingType(type) ?? type);
					if (p != null) p.SetValue(o, v); else f.SetValue(o, v);
				}
				list.Add((T)o);
			}
			return list;
		}
	}
}
