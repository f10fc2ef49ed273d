/*
 * Starts the Windows Forms application between a load and a save of user settings, and supplies a
 * helper that turns a numeric SQL column type code into text for generated source code. Settings
 * is a serializable set of string options reached through the static Settings.Global instance.
 * Main fills that instance from a SOAP-formatted file in per-user isolated storage before showing
 * frmMain, and writes it back after that form closes. Load and save both swallow every exception,
 * so a missing or unreadable file leaves the built-in defaults in place. Utilities.getFromSqlValue
 * first works out ten values for a type code and a target language, then returns the one that a
 * TypeReplacementFormat selects.
 */
using System;
using System.Data;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;

namespace DbObjer
{
    /// <summary>
    /// Main entry point for the application.
    /// </summary>
    public class MainEntry
    {
        /// <summary>
        /// Windows Forms needs the main thread in a single-threaded COM apartment for features such
        /// as common dialogs and the clipboard.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // LoadSettings replaces the Global instance rather than filling it in, so it has to
            // run before any form exists; code holding a reference to the earlier instance would
            // not see the loaded values.
            Settings.LoadSettings();

            // Blocks until the main form closes and the message loop ends.
            Application.Run( new frmMain() );

            // Reached only when Run returns normally; whatever the form wrote into Settings.Global
            // during the session is persisted here.
            Settings.SaveSettings();
        }
    }

    /// <summary>
    /// SoapFormatter needs this attribute and writes every instance field under its field name.
    /// Renaming or retyping a private field changes the stored form, so a file saved before that
    /// change may no longer load, and LoadSettings then keeps the defaults.
    /// </summary>
    [Serializable]
    public class Settings
    {
        /// <summary>
        /// Every property below follows the same pattern: a private field with a default, and a
        /// setter that ignores null. Assignments through the properties therefore can never make a
        /// getter return null, while an empty string is accepted as a value.
        /// </summary>
        private string connectionString = "";
        public string ConnectionString
        {
            get { return connectionString; }
            // Assigning null keeps the previous value, e.g. after ConnectionString = "x", a later
            // ConnectionString = null still leaves "x".
            set { if (value != null) connectionString = value; }
        }


        private string uiNamespace = "Company.Product";
        public string UINamespace
        {
            get { return uiNamespace; }
            set { if (value != null) uiNamespace = value; }
        }


        private string bllNamespace = "Company.Product.Business";
        public string BLLNamespace
        {
            get { return bllNamespace; }
            set { if (value != null) bllNamespace = value; }
        }


        private string dalNamespace = "Company.Product.Data";
        public string DALNamespace
        {
            get { return dalNamespace; }
            set { if (value != null) dalNamespace = value; }
        }


        private string templateDirectory = "";
        public string TemplateDirectory
        {
            get { return templateDirectory; }
            set { if (value != null) templateDirectory = value; }
        }


        private string ignoreFieldRegex = "";
        public string IgnoreFieldsRegex
        {
            get { return ignoreFieldRegex; }
            set { if (value != null) ignoreFieldRegex = value; }
        }


        /// <summary>
        /// The default pattern matches names that end in "ID" or "_id": "CustomerID" and "order_id"
        /// match, "Identity" does not.
        /// </summary>
        private string keyDetectionRegex = "(ID|_id)$";
        public string KeyDetectionRegex
        {
            get { return keyDetectionRegex; }
            set { if (value != null) keyDetectionRegex = value; }
        }


        private string outputUiDirectory = "";
        public string OutputUIDirectory
        {
            get { return outputUiDirectory; }
            set { if (value != null) outputUiDirectory = value; }
        }


        private string outputBllDirectory = "";
        public string OutputBLLDirectory
        {
            get { return outputBllDirectory; }
            set { if (value != null) outputBllDirectory = value; }
        }


        private string outputDalDirectory = "";
        public string OutputDALDirectory
        {
            get { return outputDalDirectory; }
            set { if (value != null) outputDalDirectory = value; }
        }


        /// <summary>
        /// Static fields are not written by the formatter, so only the instance's own fields are
        /// saved. This is the single instance that Main loads and saves, and it starts with the
        /// field defaults so the program works when no settings file exists.
        /// </summary>
        private static Settings globalSettings = new Settings();
        /// <summary>
        /// Read-only, so callers cannot swap the instance; only LoadSettings replaces it.
        /// </summary>
        public static Settings Global
        {
            get { return globalSettings; }
        }

        /// <summary>
        /// Writes the current Global instance. Any failure, such as an unavailable isolated store
        /// or a serialization error, is silently ignored, and nothing is reported to the user.
        /// </summary>
        public static void SaveSettings()
        {
            try
            {
                // The store is scoped to the current user and this assembly's identity, so another
                // user, or an assembly with a different identity, reads and writes a different
                // file.
                IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForAssembly();
                // FileMode.Create truncates an existing file, so each save replaces the whole
                // previous content instead of appending to it.
                IsolatedStorageFileStream isoFileStream = new IsolatedStorageFileStream("DbObjerSettings.xml", FileMode.Create, FileAccess.Write, isoFile);

                SoapFormatter soapFormatter = new SoapFormatter();
                soapFormatter.Serialize(isoFileStream, globalSettings);

                isoFileStream.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads back what SaveSettings wrote. When no file exists, FileMode.Open throws and the
        /// empty catch leaves Global unchanged.
        /// </summary>
        public static void LoadSettings()
        {
            try
            {
                IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForAssembly();
                // Deserializing into a local and assigning it after the using block means Global
                // is replaced only when a whole object was read.
                Settings temp;
                // using closes the file also when a damaged file makes Deserialize throw.
                using (IsolatedStorageFileStream isoFileStream = new IsolatedStorageFileStream("DbObjerSettings.xml", FileMode.Open, FileAccess.Read, isoFile))
                {
                    SoapFormatter soapFormatter = new SoapFormatter();
                    // The formatter sets the private fields directly, so the setters' null checks
                    // are not applied to loaded values. The cast throws if the file holds another
                    // type, which again leaves Global as it was.
                    temp = (Settings)soapFormatter.Deserialize(isoFileStream);
                }

                globalSettings = temp;
            }
            catch
            {
            }

        }
    }


    /// <summary>
    /// Static helper that keeps no state between calls.
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// Returns source-code text, not runtime values, and throws ArgumentException for a code
        /// missing from the type switch before fmt is examined. Example: (56, CSharp,
        /// fmtFrameworkTypeKeyword) gives "int", while VBasic gives "Integer". For code 56,
        /// fmtDbNullValue gives "Int32.MinValue" in either language, and fmtSqlDbType and fmtDbType
        /// give "Int" and "Int32" through enum ToString.
        /// </summary>
        public static string getFromSqlValue(int sqlValue, Language lang, TypeReplacementFormat fmt)
        {
            // These defaults describe a plain object. Cases that set only some of the values (0,
            // Variant, TimeStamp and the binary types) keep the rest; for example, TimeStamp
            // returns "object" for fmtFrameworkType in C#.
            SqlDbType sqlDbType = SqlDbType.Variant;
            DbType dbType = DbType.Object;
            string frameworkType = "object";
            string frameworkTypeDescriptor = "Object";
            string frameworkTypeKeyword = "object";
            string frameworkTypeLongName = "System.Object";
            // For C# the conversion text is a cast prefix; the VBasic block below empties it.
            string convert = "(object)";
            string initValue = "null";
            string emptyValue = "null";
            string dbnullValue = "null";


            // Only VBasic changes the defaults; JSharp keeps the C# text here.
            if (lang == Language.VBasic)
            {
                frameworkType = "Object";
                frameworkTypeDescriptor = "Object";
                frameworkTypeKeyword = "object";
                frameworkTypeLongName = "System.Object";
                convert = "";
                initValue = "Nothing";
                emptyValue = "Nothing";
                dbnullValue = "Nothing";
            }


            // The int has to equal one of the SqlDataType codes. DataType uses the same numbers,
            // so a DataType cast to int lands in the matching case too.
            switch (sqlValue)
            {
                // Code 0 is accepted and yields the object defaults instead of throwing.
                case 0:
                    break;
                // For this and the other binary types, frameworkType is array text while the
                // keyword and long name name the element type Byte. VBasic gets "Byte()" and an
                // empty conversion text; every other language gets "Byte[]" and the "(Byte[])"
                // cast. The init, empty and DBNull texts stay "null" (or "Nothing" for VBasic).
                case (int)SqlDataType.Image:
                    sqlDbType = SqlDbType.Image;
                    frameworkTypeDescriptor = "Byte";
                    if (lang == Language.VBasic)
                    {
                        frameworkType = "Byte()";
                        frameworkTypeKeyword = "byte";
                        convert = "";
                    }
                    else
                    {
                        frameworkType = "Byte[]";
                        frameworkTypeKeyword = "byte";
                        convert = "(Byte[])";
                    }
                    frameworkTypeLongName = "System.Byte";
                    dbType = DbType.Binary;
                    break;
                case (int)SqlDataType.Text:
                    sqlDbType = SqlDbType.Text;
                    frameworkTypeDescriptor = "String";
                    frameworkTypeKeyword = "string";
                    frameworkTypeLongName = "System.String";
                    dbType = DbType.AnsiString;
                    // This test is != CSharp, so JSharp gets the capitalised "String" here even
                    // though it received the C# defaults above. The keyword stays lowercase
                    // "string" for every language.
                    if (lang != Language.CSharp)
                    {
                        frameworkType = "String";
                    }
                    else
                    {
                        frameworkType = "string";
                    }
                    convert = "Convert.ToString";
                    // The escaped text makes the generated code contain an empty string literal
                    // made of two quote characters. The DBNull text stays at the default.
                    initValue = "\"\"";
                    emptyValue = "\"\"";
                    break;
                case (int)SqlDataType.UniqueIdentifier:
                    sqlDbType = SqlDbType.UniqueIdentifier;
                    frameworkTypeDescriptor = "Guid";
                    frameworkTypeKeyword = "Guid";
                    frameworkTypeLongName = "System.Guid";
                    dbType = DbType.Guid;
                    frameworkType = "Guid";
                    if (lang == Language.VBasic)
                    {
                        convert = "";
                    }
                    else
                    {
                        convert = "(Guid)";
                    }
                    // The init text creates a fresh Guid each time the generated code runs it,
                    // while the empty text is Guid.Empty; the DBNull text stays at the default.
                    initValue = "Guid.NewGuid()";
                    emptyValue = "Guid.Empty";
                    break;
                case (int)SqlDataType.TinyInt:
                    sqlDbType = SqlDbType.TinyInt;
                    frameworkTypeDescriptor = "Byte";
                    // TinyInt maps to System.Byte; only the keyword's capitalisation depends on
                    // the language.
                    if (lang != Language.CSharp)
                    {
                        frameworkTypeKeyword = "Byte";
                        frameworkTypeLongName = "System.Byte";
                    }
                    else
                    {
                        frameworkTypeKeyword = "byte";
                        frameworkTypeLongName = "System.Byte";
                    }
                    dbType = DbType.Byte;

                    frameworkType = "Byte";
                    convert = "Convert.ToByte";
                    initValue = "0";
                    emptyValue = "0";
                    // For integer and decimal types the DBNull text is the type's MinValue, for
                    // Real, Float and SmallMoney it is NaN, and for both date types it is
                    // DateTime.MinValue.
                    dbnullValue = "Byte.MinValue";
                    break;
                case (int)SqlDataType.SmallInt:
                    sqlDbType = SqlDbType.SmallInt;
                    frameworkTypeDescriptor = "Short";
                    if (lang != Language.CSharp)
                    {
                        frameworkTypeKeyword = "Short";
                        frameworkTypeLongName = "System.Int16";
                    }
                    else
                    {
                        frameworkTypeKeyword = "short";
                        frameworkTypeLongName = "System.Int16";
                    }
                    dbType = DbType.Int16;

                    frameworkType = "Int16";
                    convert = "Convert.ToInt16";
                    initValue = "0";
                    emptyValue = "0";
                    dbnullValue = "Int16.MinValue";
                    break;
                case (int)SqlDataType.Int:
                    sqlDbType = SqlDbType.Int;
                    if (lang != Language.CSharp)
                    {
                        frameworkTypeKeyword = "Integer";
                    }
                    else
                    {
                        frameworkTypeKeyword = "int";
                    }
                    frameworkTypeDescriptor = "Int";
                    frameworkTypeLongName = "System.Int32";
                    dbType = DbType.Int32;
                    frameworkType = "Int32";
                    convert = "Convert.ToInt32";
                    initValue = "0";
                    emptyValue = "0";
                    dbnullValue = "Int32.MinValue";
                    break;
                // SmallDateTime and DateTime produce identical text except for the SqlDbType name.
                // Init is "DateTime.Now" and empty is "DateTime.MaxValue".
                case (int)SqlDataType.SmallDateTime:
                    sqlDbType = SqlDbType.SmallDateTime;
                    frameworkTypeKeyword = "DateTime";
                    frameworkTypeDescriptor = "DateTime";
                    frameworkTypeLongName = "System.DateTime";
                    dbType = DbType.DateTime;
                    frameworkType = "DateTime";
                    convert = "Convert.ToDateTime";
                    initValue = "DateTime.Now";
                    emptyValue = "DateTime.MaxValue";
                    dbnullValue = "DateTime.MinValue";
                    break;
                case (int)SqlDataType.Real:
                    sqlDbType = SqlDbType.Real;
                    if (lang != Language.CSharp)
                    {
                        frameworkTypeKeyword = "Single";
                    }
                    else
                    {
                        frameworkTypeKeyword = "float";
                    }
                    frameworkTypeDescriptor = "Single";
                    frameworkTypeLongName = "System.Single";
                    dbType = DbType.Single;
                    frameworkType = "Single";
                    convert = "Convert.ToSingle";
                    initValue = "0";
                    emptyValue = "0";
                    dbnullValue = "Single.NaN";
                    break;
                // Money maps to Decimal text with DbType.Currency.
                case (int)SqlDataType.Money:
                    sqlDbType = SqlDbType.Money;
                    if (lang != Language.CSharp)
                    {
                        frameworkTypeKeyword = "Decimal";
                    }
                    else
                    {
                        frameworkTypeKeyword = "decimal";
                    }
                    frameworkTypeDescriptor = "Decimal";
                    frameworkTypeLongName = "System.Decimal";
                    dbType = DbType.Currency;

                    frameworkType = "Decimal";
                    convert = "Convert.ToDecimal";
                    initValue = "0";
                    emptyValue = "0";
                    dbnullValue = "Decimal.MinValue";
                    break;
                case (int)SqlDataType.DateTime:
                    sqlDbType = SqlDbType.DateTime;
                    frameworkTypeKeyword = "DateTime";
                    frameworkTypeDescriptor = "DateTime";
                    frameworkTypeLongName = "System.DateTime";
                    dbType = DbType.DateTime;
                    frameworkType = "DateTime";
                    convert = "Convert.ToDateTime";
                    initValue = "DateTime.Now";
                    emptyValue = "DateTime.MaxValue";
                    dbnullValue = "DateTime.MinValue";
                    break;
                case (int)SqlDataType.Float:
                    sqlDbType = SqlDbType.Float;
                    if (lang != Language.CSharp)
                    {
                        frameworkTypeKeyword = "Double";
                    }
                    else
                    {
                        frameworkTypeKeyword = "double";
                    }
                    frameworkTypeDescriptor = "Double";
                    frameworkTypeLongName = "System.Double";
                    dbType = DbType.Double;

                    frameworkType = "Double";
                    convert = "Convert.ToDouble";
                    initValue = "0";
                    emptyValue = "0";
                    dbnullValue = "Double.NaN";
                    break;
                // Variant adds nothing to the defaults, so it returns the same text as code 0
                // apart from the SqlDbType name.
                case (int)SqlDataType.Variant:
                    sqlDbType = SqlDbType.Variant;
                    dbType = DbType.Object;
                    break;
                case (int)SqlDataType.NText:
                    sqlDbType = SqlDbType.NText;
                    frameworkTypeKeyword = "string";
                    frameworkTypeDescriptor = "String";
                    frameworkTypeLongName = "System.String";
                    dbType = DbType.String;

                    if (lang != Language.CSharp)
                    {
                        frameworkType = "String";
                    }
                    else
                    {
                        frameworkType = "string";
                    }
                    convert = "Convert.ToString";
                    initValue = "\"\"";
                    emptyValue = "\"\"";
                    break;
                // Bit is the only case whose DBNull text is not a null, MinValue or NaN form.
                // VBasic gets capitalised "False" and "Boolean", every other language gets
                // lowercase "false" and "bool", and the descriptor is "Bool".
                case (int)SqlDataType.Bit:
                    sqlDbType = SqlDbType.Bit;
                    dbType = DbType.Boolean;
                    if (lang != Language.CSharp)
                    {
                        frameworkTypeKeyword = "Boolean";
                        frameworkType = "Boolean";
                        initValue = "False";
                        emptyValue = "False";
                        dbnullValue = "False";
                    }
                    else
                    {
                        frameworkTypeKeyword = "bool";
                        frameworkType = "bool";
                        initValue = "false";
                        emptyValue = "false";
                        dbnullValue = "false";
                    }
                    frameworkTypeDescriptor = "Bool";
                    frameworkTypeLongName = "System.Boolean";
                    convert = "Convert.ToBoolean";
                    break;
                case (int)SqlDataType.Decimal:
                // Numeric falls through to the Decimal case, so code 108 also gives "Decimal" for
                // fmtSqlDbType.
                case (int)SqlDataType.Numeric:
                    sqlDbType = SqlDbType.Decimal;
                    if (lang != Language.CSharp)
                    {
                        frameworkTypeKeyword = "Decimal";
                    }
                    else
                    {
                        frameworkTypeKeyword = "decimal";
                    }
                    frameworkTypeDescriptor = "Decimal";
                    frameworkTypeLongName = "System.Decimal";
                    dbType = DbType.Decimal;
                    frameworkType = "Decimal";
                    convert = "Convert.ToDecimal";
                    initValue = "0";
                    emptyValue = "0";
                    dbnullValue = "Decimal.MinValue";
                    break;
                // SmallMoney maps to Double text, with NaN as DBNull text and DbType.Currency,
                // unlike Money, which maps to Decimal.
                case (int)SqlDataType.SmallMoney:
                    sqlDbType = SqlDbType.SmallMoney;
                    if (lang != Language.CSharp)
                    {
                        frameworkTypeKeyword = "Double";
                    }
                    else
                    {
                        frameworkTypeKeyword = "double";
                    }
                    frameworkTypeDescriptor = "Double";
                    frameworkTypeLongName = "System.Double";
                    dbType = DbType.Currency;
                    frameworkType = "Double";
                    convert = "Convert.ToDouble";
                    initValue = "0";
                    emptyValue = "0";
                    dbnullValue = "Double.NaN";
                    break;
                // BigInt gets the descriptor "Long" but the type text "Int64" and the long name
                // "System.Int64".
                case (int)SqlDataType.BigInt:
                    sqlDbType = SqlDbType.BigInt;
                    if (lang != Language.CSharp)
                    {
                        frameworkTypeKeyword = "Long";
                    }
                    else
                    {
                        frameworkTypeKeyword = "long";
                    }
                    frameworkTypeDescriptor = "Long";
                    frameworkTypeLongName = "System.Int64";
                    dbType = DbType.Int64;
                    frameworkType = "Int64";
                    convert = "Convert.ToInt64";
                    initValue = "0";
                    emptyValue = "0";
                    dbnullValue = "Int64.MinValue";
                    break;
                case (int)SqlDataType.VarBinary:
                    sqlDbType = SqlDbType.VarBinary;
                    frameworkTypeDescriptor = "Byte";
                    if (lang == Language.VBasic)
                    {
                        frameworkType = "Byte()";
                        frameworkTypeKeyword = "byte";
                        convert = "";
                    }
                    else
                    {
                        frameworkType = "Byte[]";
                        frameworkTypeKeyword = "byte";
                        convert = "(Byte[])";
                    }
                    frameworkTypeLongName = "System.Byte";
                    dbType = DbType.Binary;
                    break;
                case (int)SqlDataType.VarChar:
                    sqlDbType = SqlDbType.VarChar;
                    frameworkTypeKeyword = "string";
                    frameworkTypeDescriptor = "String";
                    frameworkTypeLongName = "System.String";
                    dbType = DbType.AnsiString;
                    if (lang != Language.CSharp)
                    {
                        frameworkType = "String";
                    }
                    else
                    {
                        frameworkType = "string";
                    }
                    convert = "Convert.ToString";
                    initValue = "\"\"";
                    emptyValue = "\"\"";
                    break;
                case (int)SqlDataType.Binary:
                    sqlDbType = SqlDbType.Binary;
                    frameworkTypeDescriptor = "Byte";
                    if (lang == Language.VBasic)
                    {
                        frameworkType = "Byte()";
                        frameworkTypeKeyword = "byte";
                        convert = "";
                    }
                    else
                    {
                        frameworkType = "Byte[]";
                        frameworkTypeKeyword = "byte";
                        convert = "(Byte[])";
                    }
                    frameworkTypeLongName = "System.Byte";
                    dbType = DbType.Binary;
                    break;
                case (int)SqlDataType.Char:
                    sqlDbType = SqlDbType.Char;
                    frameworkTypeKeyword = "string";
                    frameworkTypeDescriptor = "String";
                    frameworkTypeLongName = "System.String";
                    // Char and NChar use fixed-length DbType values, VarChar and Text use
                    // AnsiString, and NVarChar and NText use String.
                    dbType = DbType.AnsiStringFixedLength;
                    if (lang != Language.CSharp)
                    {
                        frameworkType = "String";
                    }
                    else
                    {
                        frameworkType = "string";
                    }
                    convert = "Convert.ToString";
                    initValue = "\"\"";
                    emptyValue = "\"\"";
                    break;
                // Only the two enum values are set, so every other format returns the object
                // defaults.
                case (int)SqlDataType.TimeStamp:
                    sqlDbType = SqlDbType.Timestamp;
                    dbType = DbType.Binary;
                    break;
                case (int)SqlDataType.NVarChar:
                    sqlDbType = SqlDbType.NVarChar;
                    frameworkTypeDescriptor = "String";
                    frameworkTypeKeyword = "string";
                    frameworkTypeLongName = "System.String";
                    dbType = DbType.String;
                    if (lang != Language.CSharp)
                    {
                        frameworkType = "String";
                    }
                    else
                    {
                        frameworkType = "string";
                    }
                    convert = "Convert.ToString";
                    initValue = "\"\"";
                    emptyValue = "\"\"";
                    break;
                case (int)SqlDataType.NChar:
                    sqlDbType = SqlDbType.NChar;
                    frameworkTypeDescriptor = "String";
                    frameworkTypeKeyword = "string";
                    frameworkTypeLongName = "System.String";
                    dbType = DbType.StringFixedLength;
                    if (lang != Language.CSharp)
                    {
                        frameworkType = "String";
                    }
                    else
                    {
                        frameworkType = "string";
                    }
                    convert = "Convert.ToString";
                    initValue = "\"\"";
                    emptyValue = "\"\"";
                    break;
                // Any other number, e.g. 40, throws here before fmt is looked at.
                default:
                    throw new System.ArgumentException("Unknown SQL type, or type not implemented.", "sqlValue");
            }

            // All ten values are computed above, and this switch only picks one of them.
            switch (fmt)
            {
                // Enum ToString gives the member name, e.g. "UniqueIdentifier" for code 36 and
                // "Timestamp" for code 189.
                case TypeReplacementFormat.fmtSqlDbType:
                    return sqlDbType.ToString();
                case TypeReplacementFormat.fmtDbType:
                    return dbType.ToString();
                case TypeReplacementFormat.fmtFrameworkType:
                    return frameworkType;
                case TypeReplacementFormat.fmtConvertValue:
                    return convert;
                case TypeReplacementFormat.fmtInitValue:
                    return initValue;
                case TypeReplacementFormat.fmtEmptyValue:
                    return emptyValue;
                case TypeReplacementFormat.fmtDbNullValue:
                    return dbnullValue;
                case TypeReplacementFormat.fmtFrameworkTypeDescriptor:
                    return frameworkTypeDescriptor;
                case TypeReplacementFormat.fmtFrameworkTypeKeyword:
                    return frameworkTypeKeyword;
                case TypeReplacementFormat.fmtFrameworkTypeLongName:
                    return frameworkTypeLongName;
                // Reached by a fmt value outside the named members, e.g.
                // (TypeReplacementFormat)10.
                default:
                    throw new System.NotSupportedException("Replacement format not implemented.");
            }
        }

        /// <summary>
        /// Holds the two-character text of an empty string literal, the same text the string
        /// branches use for their init and empty values.
        /// </summary>
        private static string sEmpty = "\"" + "\"";
    }
}
