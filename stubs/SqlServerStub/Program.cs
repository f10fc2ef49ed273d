// Stand-in for Microsoft SQL Server, which cannot be had on the machines that build and test
// DbObjer. It listens on 127.0.0.1 at the port given on its command line and takes its database
// from a T-SQL script of CREATE TABLE statements: the tables in the script's order, and each
// table's columns in their declared order with the type code and length in bytes that
// syscolumns gives them. It answers DbObjer's catalog queries on sysobjects and syscolumns, sent
// as a SQL batch or through sp_executesql; any other statement gets an error.
//
//   mono SqlServerStub.exe <port> <script.sql>
using System;
using System.Threading;

namespace SqlServerStub
{
	public class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("usage: SqlServerStub.exe <port> <script.sql>");
				return 2;
			}
			new TdsServer(Catalog.Load(args[1])).Start(int.Parse(args[0]));
			Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + args[0]);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
