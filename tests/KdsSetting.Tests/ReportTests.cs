/*
 * Checks the settings table the page builds for ticked groups, depts or products: its rows and
 * saved values, its paging, and saving edits back to kds_productsetting. Each test starts from
 * reset data and an opened page, and View chooses the update type, ticks items and presses the
 * report button. Saved rows are read back through the Settings query, and the tab- and
 * newline-separated output is compared as one string.
 */
using Xunit;

namespace KdsSetting.Tests
{
    // Jobs 6 to 8: view, page through and save the settings table.
    public class ReportTests
    {
        /// <summary>
        /// Fixed columns sorted by product and step, so the expected strings do not depend on
        /// insert order.
        /// </summary>
        const string Settings = "SELECT ProductID, KDSStep, PrinterID, DelayMinute, WarningTime, CriticalTime, KDSID FROM kds_productsetting ORDER BY ProductID, KDSStep;";
        readonly Browser page;

        public ReportTests()
        {
            Db.Reset();
            page = new Browser();
        }

        /// <summary>
        /// The type is posted first because it decides which lists exist; the ticks must follow
        /// that postback, since Read rebuilds the fields from its response.
        /// </summary>
        void View(string type, string list, params string[] items)
        {
            page.Set("radioUpdateType", type);
            page.PostBack("radioUpdateType_" + type);
            foreach (string item in items)
                page.Tick(list, item);
            page.Click("btnReport");
        }

        // Product 1 is in group 1 and dept 1; each view's first row shows its setting, and names show as they are stored.
        [Theory]
        [InlineData("0", "chkListGroup", "1", "2")]
        [InlineData("1", "chkListCategory", "1", "3")]
        [InlineData("2", "chkListProduct", "1", "4")]
        public void ViewShowsARowForEachTickedItemWithItsSavedSetting(string type, string list, string first, string second)
        {
            // Product 1 gets a step 2 row and a step 100 row, which the page shows as its summary;
            // names with angle brackets check that the page escapes them.
            Db.Query("INSERT INTO kds_productsetting (ProductID, ProductLevelID, KDSStep, PrinterID, DelayMinute, WarningTime, CriticalTime, KDSID) VALUES"
                + " (1, 1, 2, 1, 5, 10, 15, 2), (1, 1, 100, 2, 0, 10, 15, 1);"
                + " UPDATE productgroup SET ProductGroupName = 'Tea <L>' WHERE ProductGroupID = 1; UPDATE productdept SET ProductDeptName = 'Tea <L>' WHERE ProductDeptID = 1;"
                + " UPDATE products SET ProductName = 'Tea <L>' WHERE ProductID = 1; UPDATE productlevel SET ProductLevelName = 'Siam <L>';"
                + " UPDATE printers SET PrinterName = 'Bar <L>'; UPDATE computername SET ComputerName = 'KDS <L>';");
            // Reopening loads the inserted rows; step 4 limits the table to four step columns.
            page.Open();
            page.Set("ddListStep", "4");

            View(type, list, first, second);

            // Each row id is 1, an underscore and the item's id, one per ticked item, so a third
            // is absent.
            Assert.Equal(new[] { "1_" + first, "1_" + second }, new[] { page.Selected("hdRowID", 0), page.Selected("hdRowID", 1) });
            Assert.Throws<System.ArgumentOutOfRangeException>(() => page.Selected("hdRowID", 2));
            Assert.Contains(">Step 4</th>", page.Html);
            Assert.DoesNotContain(">Step 5</th>", page.Html);
            Assert.Equal(("5", "10", "15"), (page.Selected("txtDelay"), page.Selected("txtWarning"), page.Selected("txtCritical")));
            // Step 1 of product 1 has no row and shows KDS 0; step 2 shows KDS 2 and printer 1
            // from the inserted row.
            Assert.Equal(("0", "2", "1"), (page.Selected("kds_1"), page.Selected("kds_2"), page.Selected("printer_2")));
            Assert.Equal(("1", "2"), (page.Selected("kds_summary"), page.Selected("printer_summary")));
            // The second item has no saved setting: its delay is blank and its KDS is 0.
            Assert.Equal(("", "0"), (page.Selected("txtDelay", 1), page.Selected("kds_2", 1)));
            Assert.Contains("<td align='left' valign='top'>Tea &lt;L&gt;</td>", page.Html);
            Assert.DoesNotContain("<L>", page.Html);
        }

        [Fact]
        public void ViewWithNothingTickedAlerts()
        {
            // Nothing is ticked on a freshly opened page, so the view alerts and draws no rows.
            page.Click("btnReport");

            Assert.Contains("alert('ไม่มีการเลือกข้อมูลสินค้า');", page.Html);
            Assert.DoesNotContain("hdRowID", page.Html);
        }

        [Fact]
        public void PageTwoShowsRow151OnWithTheSelectionKept()
        {
            // seq_1_to_160 is a MariaDB sequence table, adding products 101 to 260 in dept 1,
            // making 164 with the sample's four.
            Db.Query("INSERT INTO products (ProductID, ProductCode, ProductName, ProductDeptID) SELECT 100 + seq, CONCAT('X', seq), CONCAT('สินค้า ', seq), 1 FROM seq_1_to_160;");
            page.Open();
            var products = page.Items("chkListProduct");
            Assert.Equal(164, products.Count);
            products.ForEach(product => page.Tick("chkListProduct", product));
            page.Set("ddListStep", "6");
            page.Click("btnReport");
            // 164 rows at 150 a page give a second page.
            Assert.Contains("<a href='settingKDS.aspx?page=2' onClick='submitForm();'>2</a>", page.Html);

            // Page 2 is a plain GET, so the ticks and the step must come from state the server
            // kept.
            page.Open("?page=2");

            Assert.Equal("1_" + products[150], page.Selected("hdRowID"));
            Assert.Contains("<td align='center' valign='top'>151</td>", page.Html);
            // Counts hidden row ids by splitting on their name: 164 less 150 leaves 14.
            Assert.Equal(14, page.Html.Split("name='hdRowID'").Length - 1);
            Assert.Equal("6", page.Selected("ddListStep"));
            Assert.Equal(products, page.Items("chkListProduct", tickedOnly: true));
        }

        [Fact]
        public void SaveInTheProductViewWritesEachStepAndTheSummary()
        {
            page.Set("ddListStep", "2");
            View("2", "chkListProduct", "1", "4");
            page.Set("txtDelay", "5"); page.Set("txtWarning", "10"); page.Set("txtCritical", "15");
            page.Set("kds_1", "1"); page.Set("printer_1", "1");
            page.Set("kds_summary", "2"); page.Set("printer_summary", "2");
            // Index 1 addresses the second row's controls, which belong to product 4.
            page.Set("kds_2", "2", 1); page.Set("printer_2", "2", 1);

            page.Click("btnSave1");

            Assert.Contains("alert('แก้ไขข้อมูลสำเร็จ');window.location.href='settingKDS.aspx?page=1';", page.Html);
            // Rows are ProductID, step, printer, delay, warning, critical, KDS: product 1 gets
            // step 1 and a step 100 summary with KDS 2 and printer 2; product 4 gets step 2 and a
            // step 99 row with printer -1, as its summary was left unset.
            Assert.Equal("1\t1\t1\t5\t10\t15\t1\n1\t100\t2\t0\t10\t15\t2\n4\t2\t2\t0\t0\t0\t2\n4\t99\t-1\t0\t0\t0\t0", Db.Query(Settings));
            page.Open("?page=1");
            // Reopening page 1 after the save shows the stored values; product 4's step 1 stays at
            // KDS 0.
            Assert.Equal(("5", "1", "1", "2"), (page.Selected("txtDelay"), page.Selected("kds_1"), page.Selected("printer_1"), page.Selected("kds_summary")));
            Assert.Equal(("0", "2"), (page.Selected("kds_1", 1), page.Selected("kds_2", 1)));
        }

        [Fact]
        public void SaveInTheGroupViewWritesEveryProductOfTheGroup()
        {
            page.Set("ddListStep", "1");
            View("0", "chkListGroup", "1");
            page.Set("txtWarning", "7");
            page.Set("kds_1", "2"); page.Set("printer_1", "1");

            page.Click("btnSave2");

            Assert.Contains("window.location.href='settingKDS.aspx?page=1'", page.Html);
            // Group 1 holds products 1 to 3, so each gets a step 1 row and a step 99 row, both
            // carrying warning 7.
            Assert.Equal("1\t1\t1\t0\t7\t0\t2\n1\t99\t-1\t0\t7\t0\t0\n2\t1\t1\t0\t7\t0\t2\n2\t99\t-1\t0\t7\t0\t0\n3\t1\t1\t0\t7\t0\t2\n3\t99\t-1\t0\t7\t0\t0", Db.Query(Settings));
        }

        [Fact]
        public void SaveWithATimeThatIsNotANumberSavesNothing()
        {
            Db.Query("INSERT INTO kds_productsetting (ProductID, ProductLevelID, KDSStep, PrinterID, KDSID) VALUES (1, 1, 1, 1, 1);");
            page.Set("ddListStep", "1");
            View("2", "chkListProduct", "1");
            // Taken after the view and before the bad edit, so any write made by the save would
            // show as a difference.
            string before = Db.Query(Settings);
            page.Set("txtCritical", "ten");

            page.Click("btnSave1");

            Assert.Contains(">Invalid data.</span>", page.Html);
            Assert.Equal(before, Db.Query(Settings));
        }
    }
}
