/*
 * Fills a text template with the columns of one database table and writes the result to a file.
 * SetClassTemplate loads the template and picks the language from the file extension. SetTable
 * filters the columns through the ignore pattern, picks the key column, and has ReadTypes cache
 * one set of type strings per column for the current language. Write expands the per-field blocks,
 * then the foreign-key blocks, then the table-wide tokens, and saves the result as ASCII.
 * IgnoredFields must be set before SetTable, and FKDetection before Write, because each is read
 * only at that point.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;

namespace DbObjer
{
	public class ClassBuilder
	{
		/// <summary>
		/// Loads the template before setting the table, so the language chosen from the extension
		/// is the one ReadTypes uses for the cached type strings.
		/// </summary>
		public ClassBuilder(string templateFile, string table, string[] fNames, int[] fTypes, int[] fieldSizes) : this()
		{
			SetClassTemplate(templateFile);
			SetTable(table, fNames, fTypes, fieldSizes);
		}
		/// <summary>
		/// The connection string starts as two quote characters, but the emitted form used for
		/// [CONNECTIONSTRING] is set only by the ConnectionString setter.
		/// </summary>
		public ClassBuilder()
		{
			_bllNamespace = "Generated.Components";
			_dalNamespace = "Generated.Data";
			_uiNamespace = "Generated.UI";
			_connString = "\"\"";
		}
		/// <summary>
		/// Uses the first surviving column as the primary key.
		/// </summary>
		public void SetTable(string tableName, string[] fieldNames, int[] fieldTypes, int[] fieldSizes)
		{
			SetTable(tableName, fieldNames, fieldTypes, fieldSizes, 0);
		}
		/// <summary>
		/// pk is a position in the filtered column list, not in fieldNames. If an ignored column
		/// comes before it, the key shifts to a different column, and an out-of-range pk falls back
		/// to 0.
		/// </summary>
		public void SetTable(string tableName, string[] fieldNames, int[] fieldTypes, int[] fieldSizes, int pk)
		{
			ArrayList namesList = new ArrayList();
			ArrayList typesList = new ArrayList();
			ArrayList sizesList = new ArrayList();
			if (fieldNames.Length != fieldTypes.Length || fieldNames.Length != fieldSizes.Length)
				throw new System.ArgumentException("Field names and types and sizes must have the same number of elements.");

			_table = tableName;
			// Keeps a column when no ignore pattern is set. When a pattern is set, the name must
			// also be non-empty and not match the pattern.
			for (int i = 0; i < fieldNames.Length; i++)
			{
				if (_ignoreRegex.Length == 0 ||
					(fieldNames[i].Length > 0 && 
					!Regex.IsMatch(fieldNames[i], _ignoreRegex)))
				{
					namesList.Add(fieldNames[i]);
					typesList.Add(fieldTypes[i]);
					sizesList.Add(fieldSizes[i]);
				}
			}
			// Copies into typed arrays so that all the _f arrays are parallel and indexed by the
			// same filtered column position.
			_fNames = new string[namesList.Count];
			_fTypes = new int[typesList.Count];
			_fSizes = new int[sizesList.Count];
			namesList.CopyTo(_fNames);
			typesList.CopyTo(_fTypes);
			sizesList.CopyTo(_fSizes);

			if (pk >= 0 && pk < _fNames.Length)
				_pkID = pk;
			else
				_pkID = 0;
			
			// Must run after the arrays and the language are set, because every cache array is
			// sized from _fTypes.
			ReadTypes();
		}
		public void SetClassTemplate(string file)
		{
			// Reads the whole template into memory once. Write reuses it, so the same builder can
			// write several tables.
			if (!File.Exists(file))
				throw new ArgumentException("Template file does not exist.");
			
			StreamReader sr = new StreamReader(file);
			sClassTemplate = sr.ReadToEnd();
			sr.Close();
			
			// The extension check is case-sensitive, so ".VB" is treated as C#. Setting Language
			// later changes nothing until SetTable is called again.
			if (file.EndsWith(".vb"))
				_lang = Language.VBasic;
			else
				_lang = Language.CSharp;
		}
		public string DALNamespace
		{
			get {return _dalNamespace;}
			set {_dalNamespace = value;}
		}
		public string BLLNamespace
		{
			get {return _bllNamespace;}
			set {_bllNamespace = value;}
		}
		public string UINamespace
		{
			get {return _uiNamespace;}
			set {_uiNamespace = value;}
		}
		public string ConnectionString
		{
			get {return _connString;}
			// Keeps the trimmed value for key lookups and builds a source-code literal for the
			// template. For example, " a\b; " is stored as "a\b;" and emitted as @"a\b": the
			// trailing semicolon is dropped, quotes are added, and "@" makes a verbatim literal
			// because a backslash is present.
			set
			{
				_connString = value.Trim();
				string output = _connString;
				if (output.EndsWith(";")) output = output.Substring(0, output.Length-1);
				if (!output.StartsWith("\"")) output =  '"' + output + '"';
				if (output.IndexOf("\\") > 0) output = "@" + output;
				_connStringOutput = output;
			}
		}
		/// <summary>
		/// The cached type strings follow this value only from the next SetTable call on.
		/// </summary>
		public Language Language
		{
			get {return _lang;}
			set {_lang = value;}
		}
		/// <summary>
		/// Regular expression tested against each column name inside SetTable.
		/// </summary>
		public string IgnoredFields
		{
			get {return _ignoreRegex;}
			set {_ignoreRegex = value;}
		}
		/// <summary>
		/// Regular expression that marks a column as a foreign key. It is also stripped from the
		/// name to build [FIELDNAME_SHORT].
		/// </summary>
		public string FKDetection
		{
			get {return _fkDetectRegex;}
			set {_fkDetectRegex = value;}
		}

		#region Methods

		/// <summary>
		/// Asks Utilities once per column and format, so the template-expansion methods only index
		/// arrays. Entry i of each array describes column i.
		/// </summary>
		void ReadTypes()
		{
			_fFrameworkTypeNames = new string[_fTypes.Length];
			_fFrameworkTypeDescriptors = new string[_fTypes.Length];
			_fFrameworkTypeKeywords = new string[_fTypes.Length];
			_fFrameworkTypeLongNames = new string[_fTypes.Length];
			_fInits = new string[_fTypes.Length];
			_fConverts = new string[_fTypes.Length];
			_fEmptys = new string[_fTypes.Length];
			_fDbTypeNames = new string[_fTypes.Length];
			_fSqlTypeNames = new string[_fTypes.Length];
			_fDbNull = new string[_fTypes.Length];

			for(int i = 0; i < _fTypes.Length; i++)
			{
				_fFrameworkTypeNames[i] = Utilities.getFromSqlValue(_fTypes[i], _lang, TypeReplacementFormat.fmtFrameworkType);
				_fFrameworkTypeDescriptors[i] = Utilities.getFromSqlValue(_fTypes[i], _lang, TypeReplacementFormat.fmtFrameworkTypeDescriptor);
				_fFrameworkTypeKeywords[i] = Utilities.getFromSqlValue(_fTypes[i], _lang, TypeReplacementFormat.fmtFrameworkTypeKeyword);
				_fFrameworkTypeLongNames[i] = Utilities.getFromSqlValue(_fTypes[i], _lang, TypeReplacementFormat.fmtFrameworkTypeLongName);
				_fInits[i] = Utilities.getFromSqlValue(_fTypes[i], _lang, TypeReplacementFormat.fmtInitValue);
				_fConverts[i] = Utilities.getFromSqlValue(_fTypes[i], _lang, TypeReplacementFormat.fmtConvertValue);
				_fEmptys[i] = Utilities.getFromSqlValue(_fTypes[i], _lang, TypeReplacementFormat.fmtEmptyValue);
				_fDbTypeNames[i] = Utilities.getFromSqlValue(_fTypes[i], _lang, TypeReplacementFormat.fmtDbType);
				_fSqlTypeNames[i] = Utilities.getFromSqlValue(_fTypes[i], _lang, TypeReplacementFormat.fmtSqlDbType);
				_fDbNull[i] = Utilities.getFromSqlValue(_fTypes[i], _lang, TypeReplacementFormat.fmtDbNullValue);
			}
		}
		/// <summary>
		/// Expands every &lt;*FOREIGNKEYS&lt;item&gt;&lt;separator&gt;&gt; block. The inner parts
		/// cannot contain '&lt;' or '&gt;', which is why the [LT] and [GT] tokens exist.
		/// </summary>
		public string ReplaceFKeys(string source)
		{
			Match m;
			RegexOptions options = RegexOptions.IgnoreCase;
			Regex r = new Regex(@"<\*FOREIGNKEYS(<[^<>]*>){2}>", options);
			m = r.Match(source);
			while (m != null && m.Success)
			{
				// The text is rebuilt and searched again from the start, because earlier match
				// positions no longer hold after a replacement.
				string left = source.Substring(0, m.Index);
				string right = source.Substring(m.Index + m.Length);

				// Both parts are captures of the repeated group 1. The substring strips the
				// surrounding angle brackets.
				string srcField = m.Groups[1].Captures[0].Value;
				srcField = srcField.Substring(1, srcField.Length - 2);
				string srcSep = m.Groups[1].Captures[1].Value;
				srcSep = srcSep.Substring(1, srcSep.Length - 2);

				// now replace all those field markers, surrounded by foreignkeys markers
				string sReplaced = ReplaceFKeys(srcField, srcSep, "");

				source = left + sReplaced + right;

				m = r.Match(source);	
			}

			return source;
		}
		/// <summary>
		/// Builds one copy of srcField for each non-key column whose name matches the FK pattern,
		/// and appends srcEnd even when there are none. For example, with FK columns CustomerID and
		/// ShipperID and separator ", ", the result reads "item1, item2".
		/// </summary>
		public string ReplaceFKeys(string srcField, string srcSep, string srcEnd)
		{
			string ret = "";
			int iFKField = 0;

			for (int j = 0; j < _fNames.Length; j++)
			{
				string replaced = "";
				if (j != _pkID &&
					Regex.IsMatch(_fNames[j], _fkDetectRegex))
				{
					// Counts from 1, since it is incremented before the first use, unlike the
					// 0-based [FIELDINDEX].
					iFKField++;

					string pkName;
					// Looks up the referenced table and its key name from the raw connection
					// string. When no table is found, the column is treated as pointing back to
					// this table's own key.
					string pkTableName = frmMain.TableForPK(_connString, _fNames[j], _fkDetectRegex, out pkName);
					if(pkTableName == null)
					{
						pkTableName = _table;
						replaced = ReplaceFKey(srcField, pkTableName, iFKField, j, _fNames[_pkID]);
					}
					else
					{
						replaced = ReplaceFKey(srcField, pkTableName, iFKField, j, pkName);
					}

					// The separator is added only when text has already been produced, so a copy
					// that expands to nothing gets no separator before it.
					if (ret.Length > 0)
						ret += srcSep;
					ret += replaced;
				}
			}
			ret += srcEnd;
			return ret;
		}
		/// <summary>
		/// Fills one foreign-key copy. The [PKNAME] tokens take the referenced key's name, but
		/// [PKTYPE], [PKSIZE] and the other type tokens still come from this table's key column.
		/// </summary>
		public string ReplaceFKey(string source, 
			string pkTableName, int iFKField, 
			int iField, string pkName)
		{
			// With FK pattern "ID$", "CustomerID" gives "Customer". The _CAMEL and _PASCAL forms
			// below throw if this leaves an empty string.
			string nonFKtabName = Regex.Replace(_fNames[iField], _fkDetectRegex, "");

			// Tokens end in ']', so "[PKTABLENAME]" never matches inside "[PKTABLENAME_LOWER]" and
			// the order of these calls does not matter.
			source = source.Replace("[PKTABLENAME]", pkTableName);
			source = source.Replace("[PKTABLENAME_LOWER]", pkTableName.ToLower());
			source = source.Replace("[PKTABLENAME_UPPER]", pkTableName.ToUpper());
			source = source.Replace("[PKTABLENAME_CAMEL]", pkTableName.Substring(0,1).ToLower() + pkTableName.Substring(1));
			source = source.Replace("[PKTABLENAME_PASCAL]", pkTableName.Substring(0,1).ToUpper() + pkTableName.Substring(1));

			source = source.Replace("[PKNAME]", pkName);
			source = source.Replace("[PKTYPE]", _fFrameworkTypeNames[_pkID]);
			source = source.Replace("[PKSQLTYPE]", _fSqlTypeNames[_pkID]);
			source = source.Replace("[PKTYPEDESCRIPTOR]", _fFrameworkTypeDescriptors[_pkID]);
			source = source.Replace("[PKTYPEKEYWORD]", _fFrameworkTypeKeywords[_pkID]);
			source = source.Replace("[PKTYPELONGNAME]", _fFrameworkTypeLongNames[_pkID]);
			source = source.Replace("[PKSIZE]", _fSizes[_pkID].ToString());
			source = source.Replace("[PKNAME_LOWER]", pkName.ToLower());
			source = source.Replace("[PKNAME_UPPER]", pkName.ToUpper());
			source = source.Replace("[PKNAME_CAMEL]", pkName.Substring(0,1).ToLower() + pkName.Substring(1));
			source = source.Replace("[PKNAME_PASCAL]", pkName.Substring(0,1).ToUpper() + pkName.Substring(1));

			source = source.Replace("[FIELDNAME_SHORT]", nonFKtabName);
			source = source.Replace("[FIELDNAME_SHORT_LOWER]", nonFKtabName.ToLower());
			source = source.Replace("[FIELDNAME_SHORT_UPPER]", nonFKtabName.ToUpper());
			source = source.Replace("[FIELDNAME_SHORT_CAMEL]", nonFKtabName.Substring(0,1).ToLower() + nonFKtabName.Substring(1));
			source = source.Replace("[FIELDNAME_SHORT_PASCAL]", nonFKtabName.Substring(0,1).ToUpper() + nonFKtabName.Substring(1));

			source = source.Replace("[FIELDNAME]", _fNames[iField]);
			source = source.Replace("[FIELDNAME_LOWER]", _fNames[iField].ToLower());
			source = source.Replace("[FIELDNAME_UPPER]", _fNames[iField].ToUpper());
			source = source.Replace("[FIELDNAME_CAMEL]", _fNames[iField].Substring(0,1).ToLower() + _fNames[iField].Substring(1));
			source = source.Replace("[FIELDNAME_PASCAL]", _fNames[iField].Substring(0,1).ToUpper() + _fNames[iField].Substring(1));

			source = source.Replace("[FIELDSIZE]", _fSizes[iField].ToString());
			source = source.Replace("[FIELDCONVERT]", _fConverts[iField]);
			source = source.Replace("[FIELDINIT]", _fInits[iField]);
			source = source.Replace("[FIELDEMPTY]", _fEmptys[iField]);
			source = source.Replace("[FIELDTYPE]", _fFrameworkTypeNames[iField]);
			source = source.Replace("[FIELDTYPEDESCRIPTOR]", _fFrameworkTypeDescriptors[iField]);
			source = source.Replace("[FIELDTYPEKEYWORD]", _fFrameworkTypeKeywords[iField]);
			source = source.Replace("[FIELDTYPELONGNAME]", _fFrameworkTypeLongNames[iField]);
			source = source.Replace("[FIELDDBTYPE]", _fDbTypeNames[iField]);
			source = source.Replace("[FIELDSQLTYPE]", _fSqlTypeNames[iField]);
			source = source.Replace("[FIELDDBNULL]", _fDbNull[iField]);
			source = source.Replace("[FKINDEX]", iFKField.ToString());
			source = source.Replace("[FIELDINDEX]", iField.ToString());

			// Index math runs before ReplaceStatic. [FKINDEX] and [FIELDINDEX] here are the FK
			// counter and the column position.
			source = ReplaceIndexMath(source, iField, iFKField);
			source = source.Replace("[GT]", ">");
			source = source.Replace("[LT]", "<");
			source = source.Replace("[GTE]", ">=");
			source = source.Replace("[LTE]", "<=");

			// Fills the remaining table-wide tokens, such as [PKDBTYPE] and [PKINIT], which are
			// not set above, from this table's own key.
			source = ReplaceStatic(source);
		
			return source;
		}
		/// <summary>
		/// Replaces [FIELDINDEXMATH,start,step] with start + iField * step, and
		/// [FKINDEXMATH,start,step] the same way using iFKField. For example, [FIELDINDEXMATH,1,2]
		/// at iField 3 gives 7.
		/// </summary>
		public string ReplaceIndexMath(string source, int iField, int iFKField)
		{
			Match m;
			RegexOptions options = RegexOptions.IgnoreCase;
			Regex r = new Regex(@"\[FIELDINDEXMATH(,[^\[\]]*){2}\]", options);
			m = r.Match(source);
			while (m != null && m.Success)
			{
				string left = source.Substring(0, m.Index);
				string right = source.Substring(m.Index + m.Length);

				// Each capture keeps its leading comma, which the substring drops. A value that is
				// not a number makes Convert.ToInt32 throw, and Write then returns false.
				string srcStart = m.Groups[1].Captures[0].Value;
				srcStart = srcStart.Substring(1, srcStart.Length - 1);
				string srcMulti = m.Groups[1].Captures[1].Value;
				srcMulti = srcMulti.Substring(1, srcMulti.Length - 1);

				// convert values
				int iStart = Convert.ToInt32(srcStart);
				int iMulti = Convert.ToInt32(srcMulti);

				// now do calculation
				int iRet = iStart + iField * iMulti;
				string sRet = iRet.ToString();

				source = left + sRet + right;

				m = r.Match(source);	
			}

			r = new Regex(@"\[FKINDEXMATH(,[^\[\]]*){2}\]", options);
			m = r.Match(source);
			while (m != null && m.Success)
			{
				string left = source.Substring(0, m.Index);
				string right = source.Substring(m.Index + m.Length);

				string srcStart = m.Groups[1].Captures[0].Value;
				srcStart = srcStart.Substring(1, srcStart.Length - 1);
				string srcMulti = m.Groups[1].Captures[1].Value;
				srcMulti = srcMulti.Substring(1, srcMulti.Length - 1);

				// convert values
				int iStart = Convert.ToInt32(srcStart);
				int iMulti = Convert.ToInt32(srcMulti);

				// now do calculation
				int iRet = iStart + iFKField * iMulti;
				string sRet = iRet.ToString();

				source = left + sRet + right;

				m = r.Match(source);	
			}
			return source;
		}
		/// <summary>
		/// Expands every
		/// &lt;*FIELDS&lt;includePK&gt;&lt;includeFK&gt;&lt;item&gt;&lt;separator&gt;&gt; block,
		/// one copy of the item per selected column.
		/// </summary>
		public string ReplaceFields(string source)
		{
			Match m;
			RegexOptions options = RegexOptions.IgnoreCase;
			Regex r = new Regex(@"<\*FIELDS(<[^<>]*>){4}>", options);
			m = r.Match(source);
			while (m != null && m.Success)
			{
				bool includePK, includeFK;
				string left = source.Substring(0, m.Index);
				string right = source.Substring(m.Index + m.Length);

				string includePKstr = m.Groups[1].Captures[0].Value;
				includePKstr = includePKstr.Substring(1, includePKstr.Length - 2);
				// Boolean.Parse accepts "true" or "false" in any case. Anything else, including an
				// empty part, counts as true.
				try {includePK = Boolean.Parse(includePKstr);}
				catch { includePK = true;}
				string includeFKstr = m.Groups[1].Captures[1].Value;
				includeFKstr = includeFKstr.Substring(1, includeFKstr.Length - 2);
				try {includeFK = Boolean.Parse(includeFKstr);}
				catch { includeFK = true;}

				// now get the per-field template and the separator
				string srcField = m.Groups[1].Captures[2].Value;
				srcField = srcField.Substring(1, srcField.Length - 2);
				string srcSep = m.Groups[1].Captures[3].Value;
				srcSep = srcSep.Substring(1, srcSep.Length - 2);

				// The empty end text means the block is replaced only by the items joined with the
				// separator.
				string sReplaced = ReplaceFields(srcField, srcSep, "", includePK, includeFK);

				source = left + sReplaced + right;

				m = r.Match(source);	
			}

			return source;
		}
		/// <summary>
		/// The key column is listed only when bPK is set. Other columns that match the FK pattern
		/// are listed only when bFK is set. The key never goes through the FK test, even if its
		/// name matches.
		/// </summary>
		public string ReplaceFields(string srcField, string srcSep, string srcEnd, bool bPK, bool bFK)
		{
			string ret = "";
			bool added = false;
			for (int j = 0; j < _fNames.Length; j++)
			{
				if (j != _pkID || bPK)
				{
					if (bFK || j == _pkID ||
						!Regex.IsMatch(_fNames[j], _fkDetectRegex))
					{
						string replaced = ReplaceField(j, srcField);
						// Unlike the foreign-key version, the flag here adds a separator after
						// every listed column, even one that expanded to nothing.
						if (added)
							ret += srcSep;
						ret += replaced;
						added = true;
					}
				}
			}
			ret += srcEnd;
			return ret;
		}
		/// <summary>
		/// Fills one column's tokens, then the table and static tokens, so a copy needs no later
		/// pass.
		/// </summary>
		public string ReplaceField(int iField, string source)
		{
			source = source.Replace("[FIELDNAME]", _fNames[iField]);
			source = source.Replace("[FIELDNAME_LOWER]", _fNames[iField].ToLower());
			source = source.Replace("[FIELDNAME_UPPER]", _fNames[iField].ToUpper());
			source = source.Replace("[FIELDNAME_CAMEL]", _fNames[iField].Substring(0,1).ToLower() + _fNames[iField].Substring(1));
			source = source.Replace("[FIELDNAME_PASCAL]", _fNames[iField].Substring(0,1).ToUpper() + _fNames[iField].Substring(1));
			source = source.Replace("[FIELDCONVERT]", _fConverts[iField]);
			source = source.Replace("[FIELDINIT]", _fInits[iField]);
			source = source.Replace("[FIELDTYPE]", _fFrameworkTypeNames[iField]);
			source = source.Replace("[FIELDTYPEDESCRIPTOR]", _fFrameworkTypeDescriptors[iField]);
			source = source.Replace("[FIELDTYPEKEYWORD]", _fFrameworkTypeKeywords[iField]);
			source = source.Replace("[FIELDTYPELONGNAME]", _fFrameworkTypeLongNames[iField]);
			source = source.Replace("[FIELDDBTYPE]", _fDbTypeNames[iField]);
			source = source.Replace("[FIELDSQLTYPE]", _fSqlTypeNames[iField]);
			source = source.Replace("[FIELDDBNULL]", _fDbNull[iField]);
			source = source.Replace("[FIELDEMPTY]", _fEmptys[iField]);
			source = source.Replace("[FIELDINDEX]", iField.ToString());

			// Both index arguments are the column position, so [FKINDEXMATH] equals
			// [FIELDINDEXMATH] inside field blocks.
			source = ReplaceIndexMath(source, iField, iField);

			source = source.Replace("[TABLENAME]", _table);
			source = source.Replace("[TABLENAME_LOWER]", _table.ToLower());
			source = source.Replace("[TABLENAME_UPPER]", _table.ToUpper());
			source = source.Replace("[TABLENAME_CAMEL]", _table.Substring(0,1).ToLower() + _table.Substring(1));
			source = source.Replace("[TABLENAME_PASCAL]", _table.Substring(0,1).ToUpper() + _table.Substring(1));

			// The count is of the filtered columns, so ignored columns are not included.
			source = source.Replace("[FIELDCOUNT]", _fNames.Length.ToString());
			source = source.Replace("[FIELDSIZE]", _fSizes[iField].ToString());

			source = source.Replace("[GT]", ">");
			source = source.Replace("[LT]", "<");
			source = source.Replace("[GTE]", ">=");
			source = source.Replace("[LTE]", "<=");

			source = ReplaceStatic(source);
		
			return source;
		}
		/// <summary>
		/// Replaces tokens that do not depend on a particular column. It is called for each
		/// expanded copy and once more over the whole output.
		/// </summary>
		public string ReplaceStatic(string source)
		{
			// Local time in the current culture's long formats, read once per call, so copies made
			// at different moments can differ.
			string dt = DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString();

			source = source.Replace("[UINAMESPACE]", _uiNamespace);
			source = source.Replace("[DALNAMESPACE]", _dalNamespace);
			source = source.Replace("[BLLNAMESPACE]", _bllNamespace);
			source = source.Replace("[CONNECTIONSTRING]", _connStringOutput);

			source = source.Replace("[TABLENAME]", _table);
			source = source.Replace("[TABLENAME_LOWER]", _table.ToLower());
			source = source.Replace("[TABLENAME_UPPER]", _table.ToUpper());
			source = source.Replace("[TABLENAME_CAMEL]", _table.Substring(0,1).ToLower() + _table.Substring(1));
			source = source.Replace("[TABLENAME_PASCAL]", _table.Substring(0,1).ToUpper() + _table.Substring(1));

			source = source.Replace("[CURRENTDATETIME]", dt);
			
			// Here the key tokens always use this table's key column. Foreign-key copies have
			// already replaced them before this runs.
			source = source.Replace("[PKNAME]", _fNames[_pkID]);
			source = source.Replace("[PKSIZE]", _fSizes[_pkID].ToString());
			source = source.Replace("[PKNAME_LOWER]", _fNames[_pkID].ToLower());
			source = source.Replace("[PKNAME_UPPER]", _fNames[_pkID].ToUpper());
			source = source.Replace("[PKNAME_CAMEL]", _fNames[_pkID].Substring(0,1).ToLower() + _fNames[_pkID].Substring(1));
			source = source.Replace("[PKNAME_PASCAL]", _fNames[_pkID].Substring(0,1).ToUpper() + _fNames[_pkID].Substring(1));

			source = source.Replace("[PKTYPE]", _fFrameworkTypeNames[_pkID]);
			source = source.Replace("[PKTYPEDESCRIPTOR]", _fFrameworkTypeDescriptors[_pkID]);
			source = source.Replace("[PKTYPEKEYWORD]", _fFrameworkTypeKeywords[_pkID]);
			source = source.Replace("[PKTYPELONGNAME]", _fFrameworkTypeLongNames[_pkID]);
			source = source.Replace("[PKDBTYPE]", _fDbTypeNames[_pkID]);
			source = source.Replace("[PKSQLTYPE]", _fSqlTypeNames[_pkID]);
			source = source.Replace("[PKINIT]", _fInits[_pkID]);
			source = source.Replace("[PKEMPTY]", _fEmptys[_pkID]);
			source = source.Replace("[PKCONVERT]", _fConverts[_pkID]);
	
			// Text that still contains [FIELDCOUNT] at this point is in the template's own body,
			// outside any field block.
			source = source.Replace("[FIELDCOUNT]", _fNames.Length.ToString());
	
			// Each ALL token becomes a comma-separated list over every column, key and FK
			// included. The nested ReplaceFields call reaches ReplaceStatic again, but its item
			// holds no ALL token, so the recursion stops there.
			if (source.IndexOf("[ALLFIELDNAME]") >= 0) { 
				source = source.Replace("[ALLFIELDNAME]", ReplaceFields("[FIELDNAME]", ", ", "", true, true));
			}
			if (source.IndexOf("[ALLFIELDNAME_LOWER]") >= 0) { 
				source = source.Replace("[ALLFIELDNAME_LOWER]", ReplaceFields("[FIELDNAME_LOWER]", ", ", "", true, true));
			}
			if (source.IndexOf("[ALLFIELDNAME_UPPER]") >= 0) { 
				source = source.Replace("[ALLFIELDNAME_UPPER]", ReplaceFields("[FIELDNAME_UPPER]", ", ", "", true, true));
			}
			if (source.IndexOf("[ALLFIELDNAME_CAMEL]") >= 0) { 
				source = source.Replace("[ALLFIELDNAME_CAMEL]", ReplaceFields("[FIELDNAME_CAMEL]", ", ", "", true, true));
			}
			if (source.IndexOf("[ALLFIELDNAME_PASCAL]") >= 0) { 
				source = source.Replace("[ALLFIELDNAME_PASCAL]", ReplaceFields("[FIELDNAME_PASCAL]", ", ", "", true, true));
			}
			if (source.IndexOf("[ALLFIELDTYPE]") >= 0) { 
				source = source.Replace("[ALLFIELDTYPE]", ReplaceFields("[FIELDTYPE]", ", ", "", true, true));
			}
			if (source.IndexOf("[ALLFIELDINIT]") >= 0) { 
				source = source.Replace("[ALLFIELDINIT]", ReplaceFields("[FIELDINIT]", ", ", "", true, true));
			}
			if (source.IndexOf("[ALLFIELDEMPTY]") >= 0) { 
				source = source.Replace("[ALLFIELDEMPTY]", ReplaceFields("[FIELDEMPTY]", ", ", "", true, true));
			}

			// These run last, so that '<' and '>' produced by the [LT] and [GT] tokens are not
			// present while the earlier block patterns are being matched.
			source = source.Replace("[GT]", ">");
			source = source.Replace("[LT]", "<");
			source = source.Replace("[GTE]", ">=");
			source = source.Replace("[LTE]", "<=");
	
			return source;
		}
		/// <summary>
		/// Returns false instead of throwing for any failure, such as a bad index-math number, a
		/// missing template, no columns, or an unwritable path. The destination file is
		/// overwritten.
		/// </summary>
		public bool Write(string destinationFile)
		{
			try
			{
				// Field blocks are expanded before foreign-key blocks, and the static tokens are
				// filled last.
				string data = ReplaceFields(sClassTemplate);
				data = ReplaceFKeys(data);
				data = ReplaceStatic(data);
				// ASCII encoding turns any non-ASCII character from the template or the names into
				// '?'.
				// using closes the file also when writing or flushing fails.
				using (StreamWriter sw = new StreamWriter(destinationFile, false, System.Text.Encoding.ASCII))
				{
					sw.Write(data);
					sw.Flush();
				}
				return true;
			}
			catch {return false;}
		}

		#endregion

		#region Private members and constants

		/// <summary>
		/// Holds the full template text. It stays null until SetClassTemplate has run.
		/// </summary>
		private string sClassTemplate = null;

		private string _uiNamespace;
		private string _bllNamespace;
		private string _dalNamespace;

		private string _table;

		/// <summary>
		/// The column names kept after filtering. The type and size arrays below line up with it by
		/// position.
		/// </summary>
		private string[] _fNames;
		private int[]	_fTypes;
		private int[]	_fSizes; 

		private string[] _fFrameworkTypeNames;
		private string[] _fFrameworkTypeDescriptors;
		private string[] _fFrameworkTypeKeywords;
		private string[] _fFrameworkTypeLongNames;
		private string[] _fDbTypeNames;
		private string[] _fSqlTypeNames;
		private string[] _fDbNull;

		private string[] _fInits;
		private string[] _fConverts;
		private string[] _fEmptys;

		/// <summary>
		/// Position of the key column in the filtered arrays.
		/// </summary>
		private int _pkID;

		private Language _lang;

		private string _connString;
		/// <summary>
		/// The quoted, source-ready form of the connection string. Only the ConnectionString setter
		/// fills it.
		/// </summary>
		private string _connStringOutput;

		private string _ignoreRegex = "";
		private string _fkDetectRegex = "";

		#endregion
	}
}
