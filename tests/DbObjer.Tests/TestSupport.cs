using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using SqlServerStub;
using Xunit;

// The form, the shared settings and the stand-in are used by several tests: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSupport
{
	static string connectionString;

	/// <summary>
	/// Starts the SQL Server stand-in once, on a free loopback port, with a database of two tables:
	/// Customer, and Orders whose CustomerID refers to it.
	/// </summary>
	public static string ConnectionString
	{
		get
		{
			if (connectionString == null)
			{
				string script = Path.Combine(NewFolder(), "test.sql");
				File.WriteAllText(script,
					"CREATE TABLE [dbo].[Customer] (CustomerID int NOT NULL PRIMARY KEY, Name nvarchar(50) NULL, Balance money)\n" +
					"GO\n" +
					"CREATE TABLE Orders (\n  OrderID int NOT NULL,\n  Item varchar(20),\n  CustomerID int REFERENCES Customer (CustomerID),\n" +
					"  Amount decimal(10, 2),\n  CONSTRAINT PK_Orders PRIMARY KEY (OrderID)\n)\n");
				int port = FreePort();
				new TdsServer(Catalog.Load(script)).Start(port);
				connectionString = "Data Source=localhost," + port + ";User ID=sa;Password=x";
			}
			return connectionString;
		}
	}

	public static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public static string NewFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "DbObjer.Tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	public static Control Find(Form form, string name)
	{
		return form.Controls.Find(name, true)[0];
	}

	/// <summary>
	/// Calls a private method of the program, with its own exception rather than the reflection
	/// wrapper.
	/// </summary>
	public static object Call(Type type, object target, string method)
	{
		try
		{
			return type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).Invoke(target, null);
		}
		catch (TargetInvocationException e)
		{
			throw e.InnerException;
		}
	}
}
