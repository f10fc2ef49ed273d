/*
 * Tests ClassBuilder by writing a template to a fresh folder, giving it the Orders table (OrderID
 * first, then Item, CustomerID and Qty) and comparing what Write produces with the expected text.
 * Expand sets the key pattern (ID|_id)$, under which CustomerID counts as a foreign key.
 */
using System;
using System.IO;
using DbObjer;
using Xunit;

public class ClassBuilderTests
{
	const int Int = (int)SqlDataType.Int, NVarChar = (int)SqlDataType.NVarChar;

	static readonly string[] OrderFields = { "OrderID", "Item", "CustomerID", "Qty" };
	static readonly int[] OrderTypes = { Int, NVarChar, Int, Int };
	static readonly int[] OrderSizes = { 4, 40, 4, 4 };

	/// <summary>
	/// Expands a template for the Orders table in the order frmMain.Write drives the builder:
	/// settings first, then the template, then the table.
	/// </summary>
	static string Expand(string template, Action<ClassBuilder> configure = null, string extension = ".cs")
	{
		string file = Path.Combine(TestSupport.NewFolder(), "BLLClassTemplate" + extension);
		File.WriteAllText(file, template);
		ClassBuilder builder = new ClassBuilder();
		builder.FKDetection = "(ID|_id)$";
		if (configure != null)
			configure(builder);
		builder.SetClassTemplate(file);
		builder.SetTable("Orders", OrderFields, OrderTypes, OrderSizes);
		Assert.True(builder.Write(file + ".out"));
		return File.ReadAllText(file + ".out");
	}

	[Fact]
	public void WritesATemplateExpandedForATable()
	{
		string template = Path.Combine(TestSupport.NewFolder(), "DALClassTemplate.cs");
		File.WriteAllText(template, "namespace [DALNAMESPACE] { class [TABLENAME]DB : [UINAMESPACE].[TABLENAME_CAMEL] " +
			"{ [PKTYPE] [PKNAME_LOWER]; // [FIELDCOUNT] of [TABLENAME_UPPER], [PKSIZE] [GT] [LT] [CONNECTIONSTRING] [ALLFIELDNAME] } }");
		ClassBuilder builder = new ClassBuilder(template, "Orders", OrderFields, OrderTypes, OrderSizes);
		builder.DALNamespace = "Shop.Data";
		builder.UINamespace = "Shop.UI";
		builder.ConnectionString = @"Data Source=C:\db.mdf;";
		string output = template + ".out";

		Assert.True(builder.Write(output));
		// [PKTYPE] gives Int32 for the Int key, [TABLENAME_CAMEL] gives orders and [PKSIZE] its 4
		// bytes, and the connection string comes out as a verbatim C# string without its final
		// semicolon.
		Assert.Equal("namespace Shop.Data { class OrdersDB : Shop.UI.orders { Int32 orderid; // 4 of ORDERS, 4 > < " +
			@"@""Data Source=C:\db.mdf"" OrderID, Item, CustomerID, Qty } }", File.ReadAllText(output));
	}

	[Fact]
	public void AVisualBasicTemplateGetsVisualBasicTypeNames()
	{
		const string template = "[PKTYPEKEYWORD] <*FIELDS<true><true><[FIELDTYPE]><,>>";

		// Only the extension differs: .vb gives Integer as the key's keyword and String for the
		// nvarchar field, while .cs gives int and string.
		Assert.Equal("Integer Int32,String,Int32,Int32", Expand(template, null, ".vb"));
		Assert.Equal("int Int32,string,Int32,Int32", Expand(template));
	}

	[Fact]
	public void TheFieldsBlockKeepsTheKeysItIsAskedFor()
	{
		Assert.Equal("OrderID, Item, CustomerID, Qty", Expand("<*FIELDS<true><true><[FIELDNAME]><, >>"));
		Assert.Equal("OrderID, Item, Qty", Expand("<*FIELDS<true><false><[FIELDNAME]><, >>"));
		// The first flag keeps the primary key OrderID, and the second keeps the foreign key
		// CustomerID.
		Assert.Equal("Item|CustomerID|Qty", Expand("<*FIELDS<false><true><[FIELDNAME]><|>>"));
		Assert.Equal("Item|Qty", Expand("<*FIELDS<false><false><[FIELDNAME]><|>>"));
		// A flag that is not true or false counts as true.
		Assert.Equal("OrderID; Item; Qty", Expand("<*FIELDS<yes><false><[FIELDNAME]><; >>"));
	}

	[Fact]
	public void IndexMathScalesByTheFieldOrTheKeyCounter()
	{
		// 10 + 2 × index gives 10 to 16 for indexes 0 to 3. Below, Item, CustomerID and Qty keep
		// their indexes 1 to 3 after OrderID is dropped, so 5 × index gives 5, 10 and 15.
		Assert.Equal("10 12 14 16", Expand("<*FIELDS<true><true><[FIELDINDEXMATH,10,2]>< >>"));
		// Inside a FIELDS block the key counter is the field index.
		Assert.Equal("5 10 15", Expand("<*FIELDS<false><true><[FKINDEXMATH,0,5]>< >>"));
	}

	/// <summary>
	/// A key found in the database refers to that table's first column; a key that names no table
	/// refers to its own table and key.
	/// </summary>
	[Fact]
	public void TheForeignKeysBlockLooksUpTheReferencedTable()
	{
		string file = Path.Combine(TestSupport.NewFolder(), "DALClassTemplate.cs");
		// Here [FKINDEX] counts foreign keys from 1, so [FKINDEXMATH,0,4] gives 4 and 8.
		File.WriteAllText(file, "<*FOREIGNKEYS<[FIELDNAME_SHORT]: [FIELDNAME]-[GT][PKTABLENAME].[PKNAME] #[FKINDEX] [FKINDEXMATH,0,4]><; >>");
		ClassBuilder builder = new ClassBuilder();
		builder.FKDetection = "(ID|_id)$";
		// Referenced tables are looked up in the database at this connection string, which has a
		// Customer table and no Region table.
		builder.ConnectionString = TestSupport.ConnectionString;
		builder.SetClassTemplate(file);
		builder.SetTable("Invoice", new[] { "InvoiceID", "CustomerID", "RegionID" }, new[] { Int, Int, Int }, new[] { 4, 4, 4 });

		Assert.True(builder.Write(file + ".out"));
		Assert.Equal("Customer: CustomerID->Customer.CustomerID #1 4; Region: RegionID->Invoice.InvoiceID #2 8", File.ReadAllText(file + ".out"));
	}

	[Fact]
	public void TheIgnorePatternAndTheKeyPatternChooseTheFields()
	{
		// ^Item$ hides Item from the field list. With ^Q as the key pattern, Qty is the only
		// foreign key and CustomerID becomes an ordinary field.
		Assert.Equal("OrderID, CustomerID, Qty", Expand("[ALLFIELDNAME]", b => b.IgnoredFields = "^Item$"));
		Assert.Equal("OrderID, Item, CustomerID", Expand("<*FIELDS<true><false><[FIELDNAME]><, >>", b => b.FKDetection = "^Q"));
	}
}
