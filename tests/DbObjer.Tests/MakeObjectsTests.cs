/*
 * Tests frmMain's Write end to end. Make fills the window's fields as a user would and calls the
 * private Write, which expands the templates in the templates folder into the bll and dal folders
 * for the tables of the database. xUnit builds a new instance for each test, so each test gets its
 * own root folder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DbObjer;
using Xunit;

public class MakeObjectsTests
{
	readonly string root = TestSupport.NewFolder();
	readonly string templates, bll, dal, ui;

	public MakeObjectsTests()
	{
		templates = Path.Combine(root, "templates");
		bll = Path.Combine(root, "bll");
		dal = Path.Combine(root, "dal");
		ui = Path.Combine(root, "ui");
	}

	/// <summary>
	/// Fills the fields of the window as a user would and runs its Write.
	/// </summary>
	void Make(string connectionString, bool includeConnectionString = true)
	{
		using (frmMain form = new frmMain())
		{
			TestSupport.Find(form, "txtConString").Text = connectionString;
			((CheckBox)TestSupport.Find(form, "chkConStr")).Checked = includeConnectionString;
			TestSupport.Find(form, "txtTemplatePath").Text = templates + "/";
			TestSupport.Find(form, "txtBLLDirectory").Text = bll + "/";
			TestSupport.Find(form, "txtDALDirectory").Text = dal + "/";
			TestSupport.Find(form, "txtUIDirectory").Text = ui + "/";
			TestSupport.Find(form, "txtBLLNamespace").Text = "Shop.Business";
			TestSupport.Find(form, "txtKeys").Text = "(ID|_id)$";
			TestSupport.Find(form, "txtPrefixToIgnore").Text = "";
			// bll and dal exist before Write runs because the failure tests list bll afterwards.
			// The templates folder is created only by the tests that need it.
			Directory.CreateDirectory(bll);
			Directory.CreateDirectory(dal);
			TestSupport.Call(typeof(frmMain), form, "Write");
		}
	}

	[Fact]
	public void WritesEachTemplateForTheTablesOfTheDatabase()
	{
		Directory.CreateDirectory(templates);
		File.WriteAllText(Path.Combine(templates, "BLLClassTemplate.cs"),
			"namespace [BLLNAMESPACE] { class [TABLENAME] { <*FIELDS<true><true><[FIELDTYPE] [FIELDNAME];>< >> } }");
		// The test expects BLLClassTemplate.cs and a name holding [NAME] to give one file per
		// table, such as Customer.cs and CustomerData.cs. BLLSTables.txt gives a single
		// Tables.txt, where [FIELDCOUNT] is 2 and [ALLFIELDNAME] lists the tables.
		File.WriteAllText(Path.Combine(templates, "DALT[NAME]Data.cs"), "[TABLENAME] by [PKNAME] at [CONNECTIONSTRING]");
		File.WriteAllText(Path.Combine(templates, "BLLSTables.txt"), "[FIELDCOUNT]: [ALLFIELDNAME]");

		Make(TestSupport.ConnectionString);

		Assert.Equal("namespace Shop.Business { class Customer { Int32 CustomerID; string Name; Decimal Balance; } }",
			File.ReadAllText(Path.Combine(bll, "Customer.cs")));
		Assert.Equal("namespace Shop.Business { class Orders { Int32 OrderID; string Item; Int32 CustomerID; Decimal Amount; } }",
			File.ReadAllText(Path.Combine(bll, "Orders.cs")));
		Assert.Equal("Customer by CustomerID at \"" + TestSupport.ConnectionString + "\"", File.ReadAllText(Path.Combine(dal, "CustomerData.cs")));
		Assert.Equal("Orders by OrderID at \"" + TestSupport.ConnectionString + "\"", File.ReadAllText(Path.Combine(dal, "OrdersData.cs")));
		Assert.Equal("2: Customer, Orders", File.ReadAllText(Path.Combine(bll, "Tables.txt")));

		// Without "Include in Code?" the connection string is left out of the code.
		Make(TestSupport.ConnectionString, false);
		Assert.Equal("Orders by OrderID at ", File.ReadAllText(Path.Combine(dal, "OrdersData.cs")));
	}

	[Fact]
	public void AMissingTemplateFolderStopsBeforeAnyDatabaseWork()
	{
		// No template folder exists and nothing listens on the free port, so this message shows
		// that the template check comes before any connection attempt.
		ApplicationException e = Assert.Throws<ApplicationException>(() => Make("Data Source=localhost," + TestSupport.FreePort()));

		Assert.Equal("Template folder does not exist.", e.Message);
		Assert.Empty(Directory.GetFiles(bll));
	}

	[Fact]
	public void AnUnreachableDatabaseStopsTheRun()
	{
		Directory.CreateDirectory(templates);
		File.WriteAllText(Path.Combine(templates, "BLLClassTemplate.cs"), "[TABLENAME]");

		ApplicationException e = Assert.Throws<ApplicationException>(() =>
			Make("Data Source=localhost," + TestSupport.FreePort() + ";User ID=sa;Password=x;Connect Timeout=5"));

		Assert.Equal("Could not read table names from database.", e.Message);
		Assert.Empty(Directory.GetFiles(bll));
	}
}
