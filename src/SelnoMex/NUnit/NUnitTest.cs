/*
 * NUnit fixture with a single test method, SimpleTest, that makes two equality assertions.
 */
using NUnit.Framework;

namespace SelnoMex.NUnit
{
	[TestFixture]
	public class NUnitTest
	{
		[Test]
		public void SimpleTest()
		{
			Assert.That(true, Is.EqualTo(true), "True should be true");
			Assert.AreEqual(true, true);
		}
	}
}
