/*
 * Checks that ticking groups and depts narrows the lists beneath them, that the shop choice
 * narrows all three, and that the update type chooses which lists show. xUnit builds a new
 * instance for every test, so the constructor gives each one fresh sample data and a newly opened
 * page.
 */
using Xunit;

namespace KdsSetting.Tests
{
    // Jobs 2 to 5: the shop, group, dept and update type filters.
    public class FilterTests
    {
        readonly Browser page;

        public FilterTests()
        {
            Db.Reset();
            page = new Browser();
        }

        [Fact]
        public void ChangingTheShopListsItsGroupsOnly()
        {
            // Set only edits the local form; the postback naming the dropdown makes the page treat
            // it as a change of shop.
            page.Set("ddListShop", "2");
            page.PostBack("ddListShop");

            Assert.Equal(new[] { "3" }, page.Items("chkListGroup"));
            Assert.Equal(new[] { "4" }, page.Items("chkListCategory"));
            Assert.Equal(new[] { "5" }, page.Items("chkListProduct"));
        }

        [Fact]
        public void TickingGroupsAndDeptsListsTheirDeptsAndProducts()
        {
            page.Tick("chkListGroup", "1");
            // The target names the box clicked, chkListGroup$0 being the first group.
            page.PostBack("chkListGroup$0");
            Assert.Equal(new[] { "1", "2" }, page.Items("chkListCategory"));
            Assert.Equal(new[] { "1", "2", "3" }, page.Items("chkListProduct"));

            page.Tick("chkListCategory", "2");
            page.PostBack("chkListCategory$1");
            Assert.Equal(new[] { "3" }, page.Items("chkListProduct"));

            // Unticking the only ticked group must empty the dept list even though dept 2 is still
            // ticked.
            page.Tick("chkListGroup", "1", false);
            page.PostBack("chkListGroup$0");
            Assert.Empty(page.Items("chkListCategory"));
        }

        [Fact]
        public void TickingOrClearingAllGroupsAndDepts()
        {
            page.Tick("chkListGroup", "2");
            page.PostBack("chkListGroup$1");
            Assert.Equal(new[] { "3" }, page.Items("chkListCategory"));

            page.Tick("chkListGroup", "1");
            // With both groups ticked, the all-depts link lists every dept and every product.
            page.PostBack("ListAllProductDept");
            Assert.Equal(new[] { "1", "2", "3" }, page.Items("chkListCategory"));
            Assert.Equal(new[] { "1", "2", "3", "4" }, page.Items("chkListProduct"));

            page.Tick("chkListCategory", "2");
            page.PostBack("chkListCategory$1");
            Assert.Equal(new[] { "3" }, page.Items("chkListProduct"));

            page.Tick("chkListCategory", "1");
            page.Tick("chkListCategory", "3");
            page.PostBack("ListAllProduct");
            Assert.Equal(new[] { "1", "2", "3", "4" }, page.Items("chkListProduct"));

            foreach (string dept in new[] { "1", "2", "3" })
                page.Tick("chkListCategory", dept, false);
            // Clearing all products keeps the three depts listed but empties the product list.
            page.PostBack("ClearAllProduct");
            Assert.Equal(new[] { "1", "2", "3" }, page.Items("chkListCategory"));
            Assert.Empty(page.Items("chkListProduct"));

            page.Tick("chkListGroup", "1", false);
            page.Tick("chkListGroup", "2", false);
            // With no group ticked, clearing groups and depts leaves both lists empty.
            page.PostBack("ClearAllProductDept");
            Assert.Empty(page.Items("chkListCategory"));
            Assert.Empty(page.Items("chkListProduct"));
        }

        [Theory]
        [InlineData("0", false, false)]
        [InlineData("1", true, false)]
        [InlineData("2", true, true)]
        public void TheUpdateTypeShowsItsListsAndIsKept(string type, bool depts, bool products)
        {
            page.Set("radioUpdateType", type);
            // The radio's postback target is its id, radioUpdateType_ plus the value.
            page.PostBack("radioUpdateType_" + type);

            // The second pass reopens the page by a plain GET, which carries only the session
            // cookie, so the type and the lists shown must be kept by the server.
            for (int visit = 0; visit < 2; visit++)
            {
                Assert.Equal(type, page.Selected("radioUpdateType"));
                Assert.Contains("id=\"divGroup\"", page.Html);
                Assert.Equal(depts, page.Html.Contains("id=\"divDept\""));
                Assert.Equal(products, page.Html.Contains("id=\"divProduct\""));
                page.Open();
            }
        }
    }
}
