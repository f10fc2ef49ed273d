// Part of the stand-in for Microsoft SQL Server (see Program.cs): the database that a T-SQL
// script of CREATE TABLE statements describes, seen through the catalog tables sysobjects and
// syscolumns, and the SELECT statements on them that DbObjer sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStub
{
	/// <summary>
	/// A statement that the stand-in cannot run; its message goes back to the client as an error.
	/// </summary>
	public class QueryException : Exception
	{
		public QueryException(string message) : base(message) {}
	}

	/// <summary>
	/// The columns of a result and its rows, in order.
	/// </summary>
	public class ResultSet
	{
		public string[] Names;
		public Type[] Types;
		public List<object[]> Rows = new List<object[]>();
	}

	public class Catalog
	{
		// Catalog columns and their types, as SQL Server declares them.
		static readonly Dictionary<string, Type> Schema = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
		{
			{"sysobjects.id", typeof(int)}, {"sysobjects.name", typeof(string)}, {"sysobjects.xtype", typeof(string)},
			{"syscolumns.id", typeof(int)}, {"syscolumns.name", typeof(string)}, {"syscolumns.colid", typeof(short)},
			{"syscolumns.xtype", typeof(byte)}, {"syscolumns.length", typeof(short)},
		};

		// Type name: syscolumns.xtype and, for the types whose size is not declared, the length in
		// bytes.
		static readonly Dictionary<string, int[]> ColumnTypes = new Dictionary<string, int[]>(StringComparer.OrdinalIgnoreCase)
		{
			{"image", new[] {34, 16}}, {"text", new[] {35, 16}}, {"uniqueidentifier", new[] {36, 16}},
			{"tinyint", new[] {48, 1}}, {"smallint", new[] {52, 2}}, {"int", new[] {56, 4}},
			{"smalldatetime", new[] {58, 4}}, {"real", new[] {59, 4}}, {"money", new[] {60, 8}},
			{"datetime", new[] {61, 8}}, {"float", new[] {62, 8}}, {"sql_variant", new[] {98, 8016}},
			{"ntext", new[] {99, 16}}, {"bit", new[] {104, 1}}, {"decimal", new[] {106, 0}},
			{"numeric", new[] {108, 0}}, {"smallmoney", new[] {122, 4}}, {"bigint", new[] {127, 8}},
			{"varbinary", new[] {165, 0}}, {"varchar", new[] {167, 0}}, {"binary", new[] {173, 0}},
			{"char", new[] {175, 0}}, {"timestamp", new[] {189, 8}}, {"nvarchar", new[] {231, 0}},
			{"nchar", new[] {239, 0}},
		};

		static readonly Regex CreateTable = new Regex(@"CREATE\s+TABLE\s+(?<name>[\w\[\]\.]+)\s*\(", RegexOptions.IgnoreCase);
		static readonly Regex ColumnDefinition = new Regex(@"^(?<name>\[[^\]]+\]|\w+)\s+(?<type>\[?\w+\]?)\s*(\((?<size>[^)]*)\))?", RegexOptions.IgnoreCase);
		static readonly Regex TableConstraint = new Regex(@"^(CONSTRAINT|PRIMARY|FOREIGN|UNIQUE|CHECK|INDEX)\b", RegexOptions.IgnoreCase);
		/// <summary>
		/// Only a SELECT of qualified columns is accepted here, with at most one inner join on one
		/// equality, a WHERE of = or &lt;&gt; comparisons joined by AND, and an ORDER BY of plain
		/// columns, so DESC fails as an invalid column name. SQL Server runs any valid T-SQL, while
		/// anything else here ends in a QueryException.
		/// </summary>
		static readonly Regex Select = new Regex(@"^SELECT (?<select>.+?) FROM (?<from>\w+)( INNER JOIN (?<join>\w+) ON (?<left>\w+\.\w+) = (?<right>\w+\.\w+))?( WHERE (?<where>.+?))?( ORDER BY (?<order>.+?))?$", RegexOptions.IgnoreCase);
		static readonly Regex SelectItem = new Regex(@"^(?<column>\w+\.\w+)( AS (?<alias>\w+))?$", RegexOptions.IgnoreCase);
		/// <summary>
		/// A string literal cannot hold a doubled quote here, so 'O''Neil' is a syntax error,
		/// whereas SQL Server reads the pair as one quote mark.
		/// </summary>
		static readonly Regex Condition = new Regex(@"^\(?(?<column>\w+\.\w+) (?<op>=|<>) (?<value>N?'[^']*'|@\w+)\)?$", RegexOptions.IgnoreCase);

		// Each row maps a qualified column name to its value.
		readonly Dictionary<string, List<Dictionary<string, object>>> tables = new Dictionary<string, List<Dictionary<string, object>>>(StringComparer.OrdinalIgnoreCase)
		{
			{"sysobjects", new List<Dictionary<string, object>>()},
			{"syscolumns", new List<Dictionary<string, object>>()},
		};

		/// <summary>
		/// Reads the script: each table in the order it is created, its columns in the order they
		/// are declared (their colid).
		/// </summary>
		public static Catalog Load(string scriptFile)
		{
			Catalog catalog = new Catalog();
			string script = Regex.Replace(File.ReadAllText(scriptFile), @"--[^\n]*", "");
			int id = 0;
			foreach (Match table in CreateTable.Matches(script))
			{
				// Object ids here count 1, 2, 3 in script order, unlike SQL Server, where user
				// tables get large ids that follow no script order.
				id++;
				catalog.Add("sysobjects", "id", id, "name", Unquote(table.Groups["name"].Value.Split('.').Last()), "xtype", "U");
				short colid = 0;
				foreach (string item in SplitItems(script, table.Index + table.Length))
				{
					Match column = ColumnDefinition.Match(item);
					// Table constraints are skipped, and only the script's tables go into
					// sysobjects, as xtype U. SQL Server's sysobjects also lists system tables and
					// gives each primary key, foreign key and other constraint a row of its own.
					if (TableConstraint.IsMatch(item) || !column.Success)
						continue;
					string type = Unquote(column.Groups["type"].Value);
					if (!ColumnTypes.ContainsKey(type))
						throw new FormatException("Unknown column type '" + type + "' in: " + item);
					catalog.Add("syscolumns", "id", id, "name", Unquote(column.Groups["name"].Value), "colid", ++colid,
						"xtype", (byte)ColumnTypes[type][0], "length", Length(type.ToLower(), column.Groups["size"].Value.Trim().ToLower()));
				}
			}
			return catalog;
		}

		void Add(string table, params object[] namesAndValues)
		{
			Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < namesAndValues.Length; i += 2)
				row[table + "." + namesAndValues[i]] = namesAndValues[i + 1];
			tables[table].Add(row);
		}

		static string Unquote(string name)
		{
			return name.Trim('[', ']');
		}

		/// <summary>
		/// The comma-separated items between the opening bracket before start and its closing
		/// bracket.
		/// </summary>
		static List<string> SplitItems(string script, int start)
		{
			List<string> items = new List<string>();
			int depth = 0, from = start;
			for (int i = start; i < script.Length && depth >= 0; i++)
			{
				if (script[i] == '(') depth++;
				else if (script[i] == ')') depth--;
				if ((script[i] == ',' && depth == 0) || depth < 0)
				{
					items.Add(script.Substring(from, i - from).Trim());
					from = i + 1;
				}
			}
			return items;
		}

		static short Length(string type, string size)
		{
			switch (type)
			{
				case "decimal":
				case "numeric":
					int precision = size.Length == 0 ? 18 : int.Parse(size.Split(',')[0]);
					return (short)(precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17);
				case "char":
				case "varchar":
				case "binary":
				case "varbinary":
					return (short)(size == "max" ? -1 : size.Length == 0 ? 1 : int.Parse(size));
				case "nchar":
				case "nvarchar":
					return (short)(size == "max" ? -1 : 2 * (size.Length == 0 ? 1 : int.Parse(size)));
				default:
					return (short)ColumnTypes[type][1];
			}
		}

		/// <summary>
		/// Runs a SELECT on sysobjects, optionally joined with syscolumns, with a WHERE of
		/// comparisons joined by AND and an ORDER BY. Parameters are named without their '@'.
		/// </summary>
		public ResultSet Execute(string sql, IDictionary<string, object> parameters)
		{
			Match query = Select.Match(Regex.Replace(sql.Trim().TrimEnd(';'), @"\s+", " "));
			if (!query.Success || !tables.ContainsKey(query.Groups["from"].Value))
				throw new QueryException("The stand-in runs only SELECT statements on sysobjects and syscolumns.");

			IEnumerable<Dictionary<string, object>> rows = tables[query.Groups["from"].Value];
			if (query.Groups["join"].Success)
			{
				if (!tables.ContainsKey(query.Groups["join"].Value))
					throw new QueryException("Invalid object name '" + query.Groups["join"].Value + "'.");
				string left = query.Groups["left"].Value, right = query.Groups["right"].Value;
				rows = rows.SelectMany(a => tables[query.Groups["join"].Value], (a, b) => a.Concat(b).ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase))
					.Where(r => Equal(Value(r, left), Value(r, right)));
			}
			if (query.Groups["where"].Success)
			{
				foreach (string text in Regex.Split(query.Groups["where"].Value, " AND ", RegexOptions.IgnoreCase))
				{
					Match condition = Condition.Match(text.Trim());
					if (!condition.Success)
						throw new QueryException("Incorrect syntax near '" + text + "'.");
					object value = Literal(condition.Groups["value"].Value, parameters);
					bool equal = condition.Groups["op"].Value == "=";
					string column = condition.Groups["column"].Value;
					rows = rows.Where(r => Equal(Value(r, column), value) == equal);
				}
			}
			if (query.Groups["order"].Success)
			{
				IOrderedEnumerable<Dictionary<string, object>> ordered = null;
				foreach (string item in query.Groups["order"].Value.Split(','))
				{
					string column = item.Trim();
					ordered = ordered == null ? rows.OrderBy(r => Value(r, column), ValueComparer.Instance) : ordered.ThenBy(r => Value(r, column), ValueComparer.Instance);
				}
				rows = ordered;
			}

			string[] items = query.Groups["select"].Value.Split(',').Select(s => s.Trim()).ToArray();
			ResultSet result = new ResultSet { Names = new string[items.Length], Types = new Type[items.Length] };
			string[] columns = new string[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				Match item = SelectItem.Match(items[i]);
				if (!item.Success || !Schema.ContainsKey(item.Groups["column"].Value))
					throw new QueryException("Invalid column name '" + items[i] + "'.");
				columns[i] = item.Groups["column"].Value;
				result.Names[i] = item.Groups["alias"].Success ? item.Groups["alias"].Value : columns[i].Split('.')[1];
				result.Types[i] = Schema[columns[i]];
			}
			foreach (Dictionary<string, object> row in rows)
				result.Rows.Add(columns.Select(c => Value(row, c)).ToArray());
			return result;
		}

		static object Value(Dictionary<string, object> row, string column)
		{
			object value;
			if (!row.TryGetValue(column, out value))
				throw new QueryException("Invalid column name '" + column + "'.");
			return value;
		}

		static object Literal(string text, IDictionary<string, object> parameters)
		{
			if (text.StartsWith("@"))
			{
				object value;
				if (!parameters.TryGetValue(text.Substring(1), out value))
					throw new QueryException("Must declare the scalar variable \"" + text + "\".");
				return value;
			}
			return text.Substring(text.IndexOf('\'') + 1).TrimEnd('\'');
		}

		// Compared as the default collation does: case and trailing spaces do not count.
		static bool Equal(object a, object b)
		{
			return ValueComparer.Instance.Compare(a, b) == 0;
		}

		class ValueComparer : IComparer<object>
		{
			public static readonly ValueComparer Instance = new ValueComparer();

			public int Compare(object a, object b)
			{
				if (a is string || b is string)
					return string.Compare(Convert.ToString(a).TrimEnd(), Convert.ToString(b).TrimEnd(), StringComparison.OrdinalIgnoreCase);
				return Convert.ToInt64(a).CompareTo(Convert.ToInt64(b));
			}
		}
	}
}
