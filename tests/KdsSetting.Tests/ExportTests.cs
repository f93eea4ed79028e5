/*
 * Checks that the export link sends the viewed report as an Excel download holding the ticked
 * products only.
 */
using Xunit;

namespace KdsSetting.Tests
{
    // Job 9: export the settings table to Excel.
    public class ExportTests
    {
        [Fact]
        public void ExportDownloadsTheViewedTableAsAnXlsFile()
        {
            Db.Reset();
            var page = new Browser();
            page.Tick("chkListProduct", "1");
            page.Tick("chkListProduct", "3");
            // Products 1 and 3 are viewed, so a name that is not among them must be missing from
            // the download.
            page.Click("btnReport");

            page.PostBack("linkExport");

            var content = page.Response.Content.Headers;
            Assert.Equal("application/vnd.ms-excel", content.ContentType.MediaType);
            Assert.Equal("attachment", content.ContentDisposition.DispositionType);
            Assert.EndsWith(".xls", content.ContentDisposition.FileName);
            // The body is an HTML table served under the Excel media type.
            Assert.StartsWith("<table>", page.Html);
            Assert.Contains("ต้มยำกุ้ง", page.Html);
            Assert.Contains("ผัดไทย", page.Html);
            Assert.DoesNotContain("ต้มข่าไก่", page.Html);
        }
    }
}
