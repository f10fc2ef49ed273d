/*
 * Checks that Utilities.getFromSqlValue turns a type code, a target language and a format into one
 * piece of source text, and that a code it does not know raises an ArgumentException. Each
 * assertion fixes one cell of that mapping, so changing an expected string here means the
 * generated code changes too.
 */
using System;
using DbObjer;
using Xunit;

public class UtilitiesTests
{
	[Fact]
	public void MapsATypeCodeToOneTextForTheLanguage()
	{
		Assert.Equal("Convert.ToInt32", Utilities.getFromSqlValue((int)SqlDataType.Int, Language.CSharp, TypeReplacementFormat.fmtConvertValue));
		Assert.Equal("Int32.MinValue", Utilities.getFromSqlValue((int)SqlDataType.Int, Language.CSharp, TypeReplacementFormat.fmtDbNullValue));
		Assert.Equal("string", Utilities.getFromSqlValue((int)SqlDataType.NVarChar, Language.CSharp, TypeReplacementFormat.fmtFrameworkType));
		Assert.Equal("NVarChar", Utilities.getFromSqlValue((int)SqlDataType.NVarChar, Language.CSharp, TypeReplacementFormat.fmtSqlDbType));

		Assert.Equal("Integer", Utilities.getFromSqlValue((int)SqlDataType.Int, Language.VBasic, TypeReplacementFormat.fmtFrameworkTypeKeyword));
		Assert.Equal("Byte()", Utilities.getFromSqlValue((int)SqlDataType.Image, Language.VBasic, TypeReplacementFormat.fmtFrameworkType));
		// A bare code 0 is passed rather than an SqlDataType member; for Visual Basic its init
		// value is expected to be Nothing.
		Assert.Equal("Nothing", Utilities.getFromSqlValue(0, Language.VBasic, TypeReplacementFormat.fmtInitValue));

		// Each type gets the parameter type, keyword and conversion that keep its values.
		Assert.Equal("DateTime", Utilities.getFromSqlValue((int)SqlDataType.DateTime, Language.CSharp, TypeReplacementFormat.fmtDbType));
		Assert.Equal("Binary", Utilities.getFromSqlValue((int)SqlDataType.TimeStamp, Language.CSharp, TypeReplacementFormat.fmtDbType));
		Assert.Equal("float", Utilities.getFromSqlValue((int)SqlDataType.Real, Language.CSharp, TypeReplacementFormat.fmtFrameworkTypeKeyword));
		// The same type converts differently per language: Visual Basic expects empty conversion
		// text where C# expects a cast, so an empty result is a valid entry and not a failed
		// lookup.
		Assert.Equal("", Utilities.getFromSqlValue((int)SqlDataType.UniqueIdentifier, Language.VBasic, TypeReplacementFormat.fmtConvertValue));
		Assert.Equal("(Guid)", Utilities.getFromSqlValue((int)SqlDataType.UniqueIdentifier, Language.CSharp, TypeReplacementFormat.fmtConvertValue));
		Assert.Equal("Convert.ToDecimal", Utilities.getFromSqlValue((int)SqlDataType.Numeric, Language.CSharp, TypeReplacementFormat.fmtConvertValue));
		Assert.Equal("Decimal", Utilities.getFromSqlValue((int)SqlDataType.Numeric, Language.CSharp, TypeReplacementFormat.fmtDbType));
	}

	[Fact]
	public void AnUnknownTypeCodeThrows()
	{
		// The exception's ParamName must be sqlValue.
		ArgumentException e = Assert.Throws<ArgumentException>(() => Utilities.getFromSqlValue(1, Language.CSharp, TypeReplacementFormat.fmtFrameworkType));
		Assert.Equal("sqlValue", e.ParamName);
	}
}
