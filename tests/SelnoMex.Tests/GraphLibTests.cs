using GraphLib;
using NUnit.Framework;

namespace SelnoMex.Tests
{
    public class GraphLibTests
    {
        [Test]
        public void MostSignificantDigitKeepsThePowerOfTenAndTheSign()
        {
            Assert.That(Utilities.MostSignificantDigit(235), Is.EqualTo(100));
            Assert.That(Utilities.MostSignificantDigit(0.05f), Is.EqualTo(0.01f).Within(1e-6));
            Assert.That(Utilities.MostSignificantDigit(-0.5f), Is.EqualTo(-0.1f).Within(1e-6));
        }
    }
}
