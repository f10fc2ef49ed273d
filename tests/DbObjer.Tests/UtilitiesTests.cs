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
		Assert.Equal("Nothing", Utilities.getFromSqlValue(0, Language.VBasic, TypeReplacementFormat.fmtInitValue));
	}

	[Fact]
	public void AnUnknownTypeCodeThrows()
	{
		ArgumentException e = Assert.Throws<ArgumentException>(() => Utilities.getFromSqlValue(1, Language.CSharp, TypeReplacementFormat.fmtFrameworkType));
		Assert.Equal("sqlValue", e.ParamName);
	}
}
