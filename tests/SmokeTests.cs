using Xunit;
using Zenritro.ZENLELIX.Business;

namespace Zenritro.ZENLELIX.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void StringHelperCompares()
        {
            Assert.True(StringHelper.AreEqual("a", "A", true));
        }
    }
}
