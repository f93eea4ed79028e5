/*
 * Checks what the settings page shows when first opened: the shops the property rule allows, the
 * step list and its default, the first filter lists, and an alert when no shop matches. The
 * constructor resets the database, so each case starts from the sample data before applying its
 * own changes.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace KdsSetting.Tests
{
    // Job 1: open the page.
    public class OpenPageTests
    {
        public OpenPageTests()
        {
            Db.Reset();
        }

        [Theory]
        [InlineData(0, 0, new[] { "1", "2" })]
        [InlineData(1, 0, new[] { "2" })]
        [InlineData(1, 1, new[] { "1" })]
        public void ListsTheShopsOfThePropertyRule(int multiBranch, int headOrBranch, string[] shops)
        {
            // No WHERE clause, so every property row gets the rule.
            Db.Query($"UPDATE property SET MultiBranch = {multiBranch}, HeadOrBranch = {headOrBranch};");

            var page = new Browser();

            Assert.Equal(shops, Options(page.Html, "ddListShop"));
            // When a shop matches, the setting's name must not show in the page.
            Assert.DoesNotContain("HeadOrBranch", page.Html);
        }

        // With all 10 steps saved, there is no step above them: the list keeps 10.
        [Theory]
        [InlineData(3, "4")]
        [InlineData(10, "10")]
        public void ListsTheFirstShopsFiltersAndTheStepAboveTheSavedOnes(int savedStep, string selectedStep)
        {
            // The step 99 row with KDSID 0 must not count as saved; a saved step 3 gives a default
            // of 4.
            Db.Query($"INSERT INTO kds_productsetting (ProductID, ProductLevelID, KDSStep, KDSID) VALUES (1, 1, {savedStep}, 1), (1, 1, 99, 0);");

            var page = new Browser();

            // Options reads value attributes, so this lists the step values offered, not their
            // labels.
            Assert.Equal(new[] { "1", "2", "4", "6", "8", "10" }, Options(page.Html, "ddListStep"));
            Assert.Equal(selectedStep, page.Selected("ddListStep"));
            Assert.Equal("2", page.Selected("radioUpdateType"));
            Assert.Equal(new[] { "1", "2" }, page.Items("chkListGroup"));
            Assert.Equal(new[] { "1", "2", "3" }, page.Items("chkListCategory"));
            Assert.Equal(new[] { "1", "2", "3", "4" }, page.Items("chkListProduct"));
            Assert.Contains("ต้มยำกุ้ง", page.Html);
        }

        [Fact]
        public void AlertsTheHeadOrBranchSettingWhenNoShopMatches()
        {
            Db.Query("UPDATE property SET MultiBranch = 1, HeadOrBranch = 0; UPDATE productlevel SET MasterShop = 0;");

            var page = new Browser();

            Assert.Empty(Options(page.Html, "ddListShop"));
            Assert.Contains("alert('ผิดพลาด!!! กรุณาตรวจสอบการตั้งค่า HeadOrBranch');", page.Html);
        }

        /// <summary>
        /// Reads the raw HTML rather than Browser's fields, because Browser keeps only each
        /// select's chosen option; a missing select or an empty one gives an empty list, as the
        /// alert case needs.
        /// </summary>
        static List<string> Options(string html, string select)
        {
            var values = new List<string>();
            string list = Regex.Match(html, "<select name=\"" + select + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
            foreach (Match option in Regex.Matches(list, "value=\"([^\"]*)\""))
                values.Add(option.Groups[1].Value);
            return values;
        }
    }
}
