using System.Data;
using Structure;
using Xunit;

namespace Tests
{
	public class DatabaseTests
	{
		[Fact]
		public void RolledBackTransactionLeavesNoRow()
		{
			var dba = new DBA(TestDatabase.Create());
			dba.OpenDBConnection();
			dba.BeginTransaction();
			dba.ExecuteDBNonQuery("INSERT INTO Node (ID, NodeTypeID) VALUES (5, 1)", null, true);
			Assert.Equal(6, dba.GetNextFreeID("Node", "ID", true));
			dba.RollBackTransaction();

			Assert.Equal(0, dba.ExecuteDBQuery("SELECT * FROM Node").Rows.Count);
			dba.CloseDBConnection();
			dba.CloseDBConnection();
			Assert.Equal(ConnectionState.Closed, dba.State);
		}

		[Theory]
		[InlineData("3.8.0.0", "3.8.0.1", true)]
		[InlineData("3.8.0.1", "3.8.0.0", false)]
		[InlineData("3.10.2.0", "3.10.2.0", false)]
		[InlineData("3.9", "3.9.0.1", true)]
		[InlineData("3.10.0.0", "3.9.9.9", false)]
		[InlineData("not a version", "0.0.0.1", true)]
		public void SecondVersionBiggerComparesFourParts(string first, string second, bool bigger)
		{
			Assert.Equal(bigger, Helper.IsSecondVersionBigger(first, second));
		}
	}
}
