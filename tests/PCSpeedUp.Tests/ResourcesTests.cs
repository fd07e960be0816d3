using System.Globalization;
using PCSpeedUp.Resources;
using Xunit;

namespace PCSpeedUp.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void ResourceClassesReadEmbeddedStringsAndFallBackToNeutralCulture()
        {
            Assert.Equal("About...", StringLangs.AboutMenuItemHeader);
            Assert.Equal("New version available:  {0}! {1}", MessagesLangs.UpdaterNewVersionBody);
            Assert.Equal("Junk file", Strings.JunkFiles);

            StringLangs.Culture = new CultureInfo("pl-PL");
            try
            {
                Assert.Equal("3 SELECTED", StringLangs.btnSelected.Replace("{PROBLEMS}", "3"));
            }
            finally
            {
                StringLangs.Culture = null;
            }
        }
    }
}
