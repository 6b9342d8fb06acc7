/*
 * Checks that GSC.JoinString puts the separator between two parts only when both are non-empty,
 * treating null like an empty string.
 */
using PELVARO.GSCommon;
using Xunit;

namespace PELVARO.GSInfoList.Tests
{
	public class GSCTests
	{
		[Fact]
		public void JoinStringLeavesTheSeparatorOutWhereEitherSideIsEmpty()
		{
			Assert.Equal("select * from AA01 where a = 1", GSC.JoinString("select * from AA01", "a = 1", " where "));
			Assert.Equal("select * from AA01", GSC.JoinString("select * from AA01", "", " where "));
			Assert.Equal("select * from AA01", GSC.JoinString("select * from AA01", null, " where "));
			Assert.Equal("a = 1", GSC.JoinString(null, "a = 1", " and "));
			Assert.Equal("a = 1", GSC.JoinString("", "a = 1", " and "));
			// With both sides null, the result is an empty string rather than null.
			Assert.Equal("", GSC.JoinString(null, null, ","));
		}
	}
}
