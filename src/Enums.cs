/// <summary>
/// Declares the numeric type codes and option sets that getFromSqlValue switches on; DataType
/// carries the same 25 numbers as SqlDataType under framework-style names.
/// </summary>
public enum DataType
{
    Image = 34,
    Text = 35,
    Guid = 36,
    Byte = 48,
    Int16 = 52,
    Int32 = 56,
    SmallDateTime = 58,
    Single = 59,
    Money = 60,
    DateTime = 61,
    Double = 62,
    Object = 98,
    NText = 99,
    Boolean = 104,
    Decimal = 106,
    Numeric = 108,
    SmallMoney = 122,
    Int64 = 127,
    VarBinary = 165,
    VarChar = 167,
    Binary = 173,
    Char = 175,
    TimeStamp = 189,
    NVarChar = 231,
    NChar = 239,
}

/// <summary>
/// getFromSqlValue tests either for VBasic or for "not CSharp", so JSharp gets C# spelling in some
/// branches and Visual Basic spelling in others.
/// </summary>
public enum Language
{
    CSharp = 0,
    VBasic = 1,
    JSharp = 2,
}

public enum SqlDataType
{
    Image = 34,
    Text = 35,
    UniqueIdentifier = 36,
    TinyInt = 48,
    SmallInt = 52,
    Int = 56,
    SmallDateTime = 58,
    Real = 59,
    Money = 60,
    DateTime = 61,
    Float = 62,
    Variant = 98,
    NText = 99,
    Bit = 104,
    Decimal = 106,
    Numeric = 108,
    SmallMoney = 122,
    BigInt = 127,
    VarBinary = 165,
    VarChar = 167,
    Binary = 173,
    Char = 175,
    TimeStamp = 189,
    NVarChar = 231,
    NChar = 239,
}

/// <summary>
/// Selects which of the ten computed strings getFromSqlValue returns.
/// </summary>
public enum TypeReplacementFormat
{
    fmtSqlDbType = 0,
    fmtDbType = 1,
    fmtFrameworkType = 2,
    fmtInitValue = 3,
    fmtEmptyValue = 4,
    fmtDbNullValue = 5,
    fmtConvertValue = 6,
    fmtFrameworkTypeDescriptor = 7,
    fmtFrameworkTypeKeyword = 8,
    fmtFrameworkTypeLongName = 9,
}
