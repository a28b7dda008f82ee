using SolteNo;
using SolteNo.Enumerations;
using Xunit;

namespace SolteNo.Tests
{
    public class LabelTextTests
    {
        [Fact]
        public void AcadVersionFollowsTheHostRelease()
        {
            // The stand-in reports release 24.2.
            Assert.Equal(AcadVersionEnum.Version2023, Loader.GetAcadVersion());
        }
    }
}
