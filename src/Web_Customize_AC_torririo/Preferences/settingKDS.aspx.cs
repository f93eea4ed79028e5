/*
 * Builds a kitchen display (KDS) settings page that lists shops, product groups, departments and
 * products from MySQL, renders an editable grid of per-step KDS and printer choices, and writes
 * the edited grid back to kds_productsetting. Page_Load fills the controls and cascades the check
 * lists, and the change handlers narrow the lower lists. createReport stores the selections in
 * Session and picks one of three grid builders (group, dept or product) by update type. saveData
 * reads the grid's repeated form fields back by row position, then deletes and re-inserts settings
 * in one batch. One connection opened in Page_Load serves every query and is closed in
 * Page_Unload.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Globalization;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Configuration;
using MySql.Data.Common;
using MySql.Data.MySqlClient;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Principal;

//My Library
using POSMySQL.POSControl;
using BackOfficeClass.Configuration;
using ClsUtils;
using ClsService;
using ClsGenTable;

public partial class Preferences_settingKDS : System.Web.UI.Page
{
    /// <summary>
    /// Replaced in Page_Load by the connection from db.EstablishConnection. Every query helper in
    /// the page passes this same instance, and Page_Unload closes it, so it lives for one request
    /// only.
    /// </summary>
    MySqlConnection conn = new MySqlConnection();
    /// <summary>
    /// Every SELECT goes through List, which returns a DataTable, and the save batch goes through
    /// sqlExecute; each of these calls passes conn.
    /// </summary>
    POSMySQL.POSControl.CDBUtil db = new POSMySQL.POSControl.CDBUtil();
    genTable generate = new genTable();
    /// <summary>
    /// Only the three grid builders use this field; each calls getProperty with db and conn before
    /// rendering.
    /// </summary>
    PropertyService property = new PropertyService();
    /// <summary>
    /// Used only for exportToExcel, when createReport is called with isExport set.
    /// </summary>
    Utils util = new Utils();
    BackOfficeClass.Configuration.CCategory getInfo = new BackOfficeClass.Configuration.CCategory();

    /// <summary>
    /// Holds the latest alert JavaScript. Each message path overwrites it and registers it at once
    /// under the key "Alert", so only the text assigned just before registration matters.
    /// </summary>
    public string script = "";
    /// <summary>
    /// Filled from the first property row on every request and read by createDDListShop to narrow
    /// the shop list. Page_Load sets it before that call, and the order must stay that way.
    /// </summary>
    public string headOrBranch = "";
    /// <summary>
    /// Read together with headOrBranch in createDDListShop; "0" and "1" pick different productlevel
    /// filters there, and any other value adds no filter.
    /// </summary>
    public string multiBranch = "";

    public string columnHeaderColor = "#507093";
    public string summaryColor = "#EBEBEB";

    /// <summary>
    /// Runs on every request. It defaults the language and update type, reapplies captions, hides
    /// the save and export controls until a builder shows them, and reads the branch settings. A
    /// first load builds every control and, with ?page=N, rebuilds the last selection from Session
    /// and renders that page. A postback only handles the custom list and clear event targets. Any
    /// exception ends up in lbError.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Cleared on every request so that a message from an earlier postback does not linger; the
        // catch below and saveData's validation fill it again when needed.
        lbError.Text = "";

        if (Session["LangID"] == null)
        {
            // Language 2 selects the lang-2 captions in setTheme and the lang-2 alert texts; every
            // other value gets the English texts.
            Session["LangID"] = 2;
        }

        if (Session["PageUpdateType"] == null)
        {
            // Defaults to "2", the radio value of the product-level update type, so a fresh
            // session shows all three lists.
            Session["PageUpdateType"] = "2";
        }

        try
        {
            string sql = "SELECT * FROM property";
            string shopId = "";
            // The defaults just above make both Session values non-null here, so ToString and
            // Convert.ToInt32 do not see null.
            string pageUpdateType = Session["PageUpdateType"].ToString();
            int lang = Convert.ToInt32(Session["LangID"]);

            setTheme(lang);

            // Hidden on every request, postbacks included. A createKDSProductSetting*Table method
            // turns them back on only when its grid has at least one item, so they appear only
            // alongside a rendered grid.
            btnSave1.Visible = false;
            btnSave2.Visible = false;
            divImportExport.Visible = false;

            // The returned connection replaces the field and serves every later query of this
            // request, including those in the event handlers.
            conn = db.EstablishConnection();
            DataTable rsProperty = db.List(sql, conn);
            // Rows[0] needs at least one property row. With an empty table the
            // IndexOutOfRangeException is caught below, and the rest of Page_Load, including the
            // shop list, is skipped.
            this.headOrBranch = rsProperty.Rows[0]["HeadOrBranch"].ToString();
            this.multiBranch = rsProperty.Rows[0]["MultiBranch"].ToString();

            if (IsPostBack == false)
            {
                // Order matters here. The branch fields above must already be set for
                // createDDListShop, and the shop list must exist before the group list is built,
                // because the product-group cascade below can fall back to the dropdown's selected
                // value.
                createDDListShop(lang);
                createDDListStep();
                createRadioUpdateType();

                // Restores the update type kept in Session, so the radio and the visible list
                // panels agree after a redirect or a pager link.
                radioUpdateType.SelectedValue = pageUpdateType;

                if (pageUpdateType == "0")
                {
                    // Type "0" (group) shows only the group list, "1" (dept) adds departments, and
                    // any other value shows all three. radioUpdateType_SelectedIndexChanged
                    // applies the same mapping when the radio changes.
                    divGroup.Visible = true; divDept.Visible = false; divProduct.Visible = false;
                }
                else if (pageUpdateType == "1")
                {
                    divGroup.Visible = true; divDept.Visible = true; divProduct.Visible = false;
                }
                else
                {
                    divGroup.Visible = true; divDept.Visible = true; divProduct.Visible = true;
                }

                if (Session["shopID"] != null)
                {
                    // A shop chosen for an earlier report wins over the dropdown default. On a
                    // fresh session the first listed shop is used, or an empty string if the list
                    // came back empty.
                    shopId = Session["shopID"].ToString();
                }
                else { shopId = ddListShop.SelectedValue; }

                //**ระบุสินค้า
                createChkListProductGroup(shopId);

                //**Click Report Automatic
                if (Request.QueryString.Get("page") != null)
                {
                    // Reached when a pager link or the post-save redirect adds ?page=N. The last
                    // selection is rebuilt from the Session keys that createReport writes. Each of
                    // those keys must exist, otherwise ToString on a null entry throws and the
                    // catch reports it.
                    int page = Convert.ToInt32(Request.QueryString.Get("page"));
                    // Overrides the fallback chosen above with the stored shop, because this path
                    // assumes a report has already been run in this session.
                    shopId = Session["shopID"].ToString();
                    string stepAmount =Session["stepAmount"].ToString();
                    // createReport stores each level as quoted IDs joined by commas, for example
                    // "'4','9'", so splitting on ',' gives "'4'" and "'9'", each still quoted.
                    String[] productGroupList = Session["productGroupID"].ToString().Split(',');
                    String[] productDeptList = Session["productDeptID"].ToString().Split(',');
                    String[] productList = Session["productID"].ToString().Split(',');
                    
                    // Both dropdowns were just filled by createDDListShop and createDDListStep, so
                    // the stored values select among those items. A value missing from either list
                    // raises an exception that the catch turns into lbError text.
                    ddListShop.SelectedValue = shopId;
                    ddListStep.SelectedValue = stepAmount;

                    // An empty stored list means nothing was ticked at this level. Split would
                    // then give one empty entry, and the Substring below would throw on a string
                    // shorter than two characters, so this guard has to stay.
                    if (Session["productGroupID"].ToString() != "")
                    {
                        // A leading "-1" entry is read as "everything" and ticks every item in the
                        // group list instead of matching IDs.
                        if (productGroupList[0] == "-1")
                        {
                            //Select All ProductGroup
                            for (int i = 0; i < chkListGroup.Items.Count; i++)
                            {
                                chkListGroup.Items[i].Selected = true;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < productGroupList.Length; i++)
                            {
                                for (int j = 0; j < chkListGroup.Items.Count; j++)
                                {
                                    // Substring(1, Length - 2) strips the surrounding quotes, so
                                    // "'12'" becomes "12", which is then compared as a string with
                                    // each item's value. For example, "'12'" ticks only the item
                                    // whose value is exactly "12".
                                    if (productGroupList[i].Substring(1, (productGroupList[i].Length - 2)) == chkListGroup.Items[j].Value)
                                    {
                                        chkListGroup.Items[j].Selected = true;
                                    }
                                }
                            }
                        }
                    }

                    // Departments are restored the same way. chkListCategory already holds every
                    // department of every group of the shop from the cascade, so stored department
                    // IDs find their items even though the group ticks are restored only just
                    // above.
                    if (Session["productDeptID"].ToString() != "")
                    {
                        if (productDeptList[0] == "-1")
                        {
                            //Select All ProductDept
                            for (int i = 0; i < chkListCategory.Items.Count; i++)
                            {
                                chkListCategory.Items[i].Selected = true;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < productDeptList.Length; i++)
                            {
                                for (int j = 0; j < chkListCategory.Items.Count; j++)
                                {
                                    if (productDeptList[i].Substring(1, (productDeptList[i].Length - 2)) == chkListCategory.Items[j].Value)
                                    {
                                        chkListCategory.Items[j].Selected = true;
                                    }
                                }
                            }
                        }
                    }

                    // Products are restored last. After the cascade, chkListProduct holds every
                    // product under the shop's departments, so each stored product ID can be
                    // matched.
                    if (Session["productID"].ToString() != "")
                    {
                        if (productList[0] == "-1")
                        {
                            //Select All Product
                            for (int i = 0; i < chkListProduct.Items.Count; i++)
                            {
                                chkListProduct.Items[i].Selected = true;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < productList.Length; i++)
                            {
                                for (int j = 0; j < chkListProduct.Items.Count; j++)
                                {
                                    if (productList[i].Substring(1,(productList[i].Length - 2)) == chkListProduct.Items[j].Value)
                                    {
                                        chkListProduct.Items[j].Selected = true;
                                    }
                                }
                            }
                        }
                    }

                    // Renders the requested page with the restored ticks, inside the page's
                    // 150-row window. Because this also rewrites the Session keys, a later pager
                    // link sees the same selection.
                    createReport(page, false);
                }
            }
            else
            {
                // On postback, custom client events arrive through the standard __EVENTTARGET
                // field, which postEventSourceID names. A missing field becomes an empty string,
                // so none of the comparisons below match.
                string eventSourceName = string.Empty;
                if (Request[postEventSourceID] == null)
                    eventSourceName = string.Empty;
                else
                    eventSourceName = Request[postEventSourceID];

                string eventArgumentValue = string.Empty;
                if (Request[postEventArgumentID] == null)
                    eventArgumentValue = string.Empty;
                else
                    eventArgumentValue = Request[postEventArgumentID];

                // ListAllProductDept lists departments for every group ID cached in
                // Session["ListAllGroup"], which createChkListProductGroup sets. Reading the key
                // with ToString requires that a first load already ran in this session.
                if (eventSourceName == "ListAllProductDept")
                {
                    if (Session["ListAllGroup"].ToString() != "")
                    {
                        createChkListProductDept(Session["ListAllGroup"].ToString());
                    }
                    else
                    {
                        // With no cached groups there are no departments to list, so both lower
                        // lists are emptied instead of being filled with every department.
                        chkListCategory.Items.Clear();
                        chkListProduct.Items.Clear();
                    }
                }
                else if (eventSourceName == "ClearAllProductDept")
                {
                    // Clearing departments also clears products, since products are listed only
                    // from departments.
                    chkListCategory.Items.Clear();
                    chkListProduct.Items.Clear();
                }

                // ListAllProduct lists products from every department ID cached in
                // Session["ListAllDept"]. Unlike the department case, an empty cache is passed
                // through, and createChkListProduct then applies no department filter and lists
                // every undeleted product.
                if (eventSourceName == "ListAllProduct")
                {
                    createChkListProduct(Session["ListAllDept"].ToString());
                }
                else if (eventSourceName == "ClearAllProduct")
                {
                    chkListProduct.Items.Clear();
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure above stops the rest of Page_Load and shows only the exception message,
            // without a stack trace.
            lbError.Text = ex.Message;
        }
    }

    protected void Page_Unload(object sender, EventArgs e)
    {
        // conn is the connection opened in Page_Load. Unload runs after the event handlers and
        // rendering, so every query of the request has finished before it is closed.
        conn.Close();
    }

    /// <summary>
    /// Language 2 gets the lang-2 captions and every other language ID gets English. Label1 and
    /// Label7 read the same in both sets.
    /// </summary>
    protected void setTheme(int lang)
    {
        if (lang == 2)
        {
            Label1.Text = "KDS Setting";
            Label2.Text = "จำนวน Step :";
            Label3.Text = "ระบุร้านค้า :";
            Label4.Text = "ระบุกลุ่มสินค้า";
            Label5.Text = "ระบุหมวดสินค้า";
            Label6.Text = "ระบุสินค้า";
            Label7.Text = "Update By";
            btnReport.Text = "เรียกดู";
        }
        else
        {
            Label1.Text = "KDS Setting";
            Label2.Text = "Step :";
            Label3.Text = "Shop :";
            Label4.Text = "Product Group";
            Label5.Text = "Product Dept";
            Label6.Text = "Product";
            Label7.Text = "Update By";
            btnReport.Text = "Create Report";
        }
    }

    /// <summary>
    /// Builds the shop dropdown from undeleted productlevel rows, filtered by the branch settings
    /// read in Page_Load. MultiBranch "0" keeps rows with IsShop = 1. MultiBranch "1" keeps rows
    /// with MasterShop &gt; 0 when HeadOrBranch is "0", and shops with MasterShop = 0 when
    /// HeadOrBranch is "1". Any other combination adds no filter. An empty result triggers a client
    /// alert asking to check HeadOrBranch.
    /// </summary>
    protected void createDDListShop(int lang)
    {
        string sql = "SELECT * FROM productlevel WHERE deleted = 0";

        if (multiBranch == "0")
        {
            sql = sql + "\r\n AND IsShop = 1";
        }
        else if (multiBranch == "1")
        {
            if (headOrBranch == "0")
            {
                sql = sql + "\r\n AND MasterShop > 0";
            }
            else if (headOrBranch == "1")
            {
                sql = sql + "\r\n AND IsShop = 1 AND MasterShop = 0";
            }
        }

        DataTable rs = db.List(sql, conn);

        // Items are inserted at their row index, so the dropdown follows the query's row order and
        // item i carries row i's ProductLevelID as its value.
        for (int i = 0; i < rs.Rows.Count; i++)
        {
            ddListShop.Items.Insert(i, rs.Rows[i]["ProductLevelName"].ToString());
            ddListShop.Items[i].Value = rs.Rows[i]["ProductLevelID"].ToString();
        }

        // With no shop the dropdown stays empty, and its SelectedValue is then an empty string,
        // which the list builders read as "no shop filter".
        if (rs.Rows.Count == 0)
        {
            if (lang == 2)
            {
                script = String.Format("alert('{0}');", "ผิดพลาด!!! กรุณาตรวจสอบการตั้งค่า HeadOrBranch");
                Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "Alert", script, true);
            }
            else
            {
                script = String.Format("alert('{0}');", "Wrong Configulation.Please check HeadOrBranch setting");
                Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "Alert", script, true);
            }
        }
    }

    /// <summary>
    /// Offers the fixed step counts 1, 2, 4, 6, 8 and 10 and preselects the first one strictly
    /// above the highest step already stored, falling back to 10. A stored maximum of 3 preselects
    /// 4, a maximum of 4 preselects 6, and an empty table (maximum 0) preselects 1.
    /// </summary>
    protected void createDDListStep()
    {
        int maxKDSStep = 0;
        int stepValue = 0;
        // saveData reads the form fields in pairs above step 2 (kds_3 with kds_4, and so on)
        // because these are the only step counts the dropdown offers.
        string[] kdsStepList = { "1", "2", "4", "6", "8" ,"10"};
        DataTable rsMaxKdsStep = new DataTable();
        bool isAutoStep = false;

        rsMaxKdsStep = getMaxKDSStepData();

        for (int i = 0; i < kdsStepList.Length; i++)
        {
            ddListStep.Items.Insert(i, kdsStepList[i]);
            ddListStep.Items[i].Value = kdsStepList[i];
        }

        // getMaxKDSStepData aggregates without GROUP BY, so it returns one row and Rows[0] exists.
        // Summary steps 99 and 100 are excluded, so they do not push the preselection up to 10.
        maxKDSStep = Convert.ToInt32(rsMaxKdsStep.Rows[0]["MaxKDSStep"]);

        for (int i = 0; i < ddListStep.Items.Count; i++)
        {
            stepValue = Convert.ToInt32(ddListStep.Items[i].Value);

            // isAutoStep stops the search at the first hit. Without it, the last item would
            // overwrite the choice with 10, because the last-index clause is true on that
            // iteration.
            if ((maxKDSStep < stepValue || i == ddListStep.Items.Count - 1) && !isAutoStep)
            {
                isAutoStep = true;
                ddListStep.SelectedValue = ddListStep.Items[i].Value;
            }
        }
    }

    /// <summary>
    /// Binds the group check list to the undeleted groups of shopId, or of all shops when shopId is
    /// "-1" or empty, then cascades. The listed group IDs are cached unquoted and comma-joined in
    /// Session["ListAllGroup"] and passed to createChkListProductDept, which lists their
    /// departments and, in turn, their products. After this call all three lists show everything
    /// under the shop, with nothing ticked.
    /// </summary>
    protected void createChkListProductGroup(string shopId)
    {
        string groupCode = "";
        string sql = "SELECT * FROM productgroup WHERE deleted = 0";

        if (shopId != "-1" && shopId != "")
        {
            // shopId is placed in the IN list as is, so one ID or a comma list both work.
            sql = sql + " and ProductLevelID in(" + shopId + ")";
        }

        DataTable rsGroup = db.List(sql, conn);

        chkListGroup.DataSource = rsGroup;
        chkListGroup.DataTextField = "ProductGroupName";
        chkListGroup.DataValueField = "ProductGroupID";
        chkListGroup.DataBind();

        // j counts the IDs written so far, so a comma goes before every ID except the first. For
        // example, rows with IDs 3, 7 and 9 give "3,7,9".
        int j = 0;

        for (int i = 0; i < rsGroup.Rows.Count; i++)
        {
            j++;

            if (j != 1)
            {
                groupCode += ",";
            }

            groupCode += rsGroup.Rows[i]["ProductGroupID"].ToString();
            // Each item's text is encoded in place after DataBind, while its value stays the raw
            // ID that the selection handlers and createReport read.
            chkListGroup.Items[i].Text = HttpUtility.HtmlEncode(chkListGroup.Items[i].Text);
        }

        // The cache is written even when empty, so a later ListAllProductDept postback clears the
        // lower lists instead of reusing a previous shop's groups.
        if (groupCode != "")
        {
            Session["ListAllGroup"] = groupCode;
            createChkListProductDept(groupCode);
        }
        else
        {
            Session["ListAllGroup"] = groupCode;
            chkListCategory.Items.Clear();
            chkListProduct.Items.Clear();
        }
    }

    /// <summary>
    /// Accepts either the unquoted list from the cascade or the quoted, escaped list from
    /// chkListGroup_SelectedIndexChanged; both go into IN(...) unchanged. "-1" or empty means no
    /// group filter. Like the group builder, it caches every listed department ID in
    /// Session["ListAllDept"] and then cascades into createChkListProduct, or clears the products
    /// when no department matched.
    /// </summary>
    protected void createChkListProductDept(string groupId)
    {
        string deptCode = "";
        string sql = "SELECT * FROM productdept WHERE deleted = 0";

        if (groupId != "-1" && groupId != "")
        {
            sql = sql + " and ProductGroupID in(" + groupId + ")";
        }

        DataTable rsDept = db.List(sql, conn);

        chkListCategory.DataSource = rsDept;
        chkListCategory.DataTextField = "ProductDeptName";
        chkListCategory.DataValueField = "ProductDeptID";
        chkListCategory.DataBind();

        int j = 0;

        for (int i = 0; i < rsDept.Rows.Count; i++)
        {
            j++;

            if (j != 1)
            {
                deptCode += ",";
            }

            deptCode += rsDept.Rows[i]["ProductDeptID"].ToString();
            chkListCategory.Items[i].Text = HttpUtility.HtmlEncode(chkListCategory.Items[i].Text);
        }

        // An empty result still overwrites the cache, so ListAllProduct postbacks and the report
        // fallbacks do not see an earlier group's departments.
        if (deptCode != "")
        {
            Session["ListAllDept"] = deptCode;
            createChkListProduct(deptCode);
        }
        else
        {
            Session["ListAllDept"] = deptCode;
            chkListProduct.Items.Clear();
        }
    }

    /// <summary>
    /// Last level of the cascade. It binds the undeleted products of the given departments (every
    /// product for "-1" or empty) and caches their IDs in Session["ListAllProduct"]. It does not
    /// cascade further or clear any list.
    /// </summary>
    protected void createChkListProduct(string deptId)
    {
        string productCode = "";
        string sql = "SELECT * FROM products WHERE deleted = 0";

        if (deptId != "-1" && deptId != "")
        {
            sql = sql + " and ProductDeptID in(" + deptId + ")";
        }

        DataTable rsProduct = db.List(sql, conn);

        chkListProduct.DataSource = rsProduct;
        chkListProduct.DataTextField = "ProductName";
        chkListProduct.DataValueField = "ProductID";
        chkListProduct.DataBind();

        int j = 0;

        for (int i = 0; i < rsProduct.Rows.Count; i++)
        {
            j++;

            if (j != 1)
            {
                productCode += ",";
            }

            productCode += rsProduct.Rows[i]["ProductID"].ToString();
            chkListProduct.Items[i].Text = HttpUtility.HtmlEncode(chkListProduct.Items[i].Text);
        }

        // Written even when empty, which replaces any list left by an earlier shop or group.
        Session["ListAllProduct"] = productCode;
    }

    /// <summary>
    /// The values "0", "1" and "2" are the item indexes, and they are the codes every other method
    /// compares pageUpdateType with: "0" for group, "1" for dept, and any other value for product.
    /// </summary>
    protected void createRadioUpdateType()
    {
        string[] radioList = { "Product Group", "Product Dept", "Product" };

        for (int i = 0; i < radioList.Length; i++)
        {
            radioUpdateType.Items.Insert(i, radioList[i]);
            radioUpdateType.Items[i].Value = i.ToString();
        }
    }

    //Event
    protected void btnReport_Click(object sender, EventArgs e)
    {
        // A fresh report starts at page 1 and renders into the page rather than exporting.
        int page = 1;
        createReport(page, false);
    }

    /// <summary>
    /// Turns the current control state into a grid. It saves shop, step and the three selections to
    /// Session, where Page_Load's ?page path and saveData read them back. It loads data by the
    /// deepest level that has a tick, then lets the update type choose the builder. With nothing
    /// ticked at any level it alerts and returns before building a grid.
    /// </summary>
    protected void createReport( int page, bool isExport)
    {
        // Cleared first, so the early return below leaves an empty grid rather than a stale one.
        showReport.InnerHtml = "";
        string shopId = "";
        string stepAmount = "";
        string groupId = "";
        string deptId = "";
        string productId = "";
        // Taken from the radio, not from Session, so the grid type follows the control. saveData
        // reads the Session copy, which the radio's change handler keeps in step.
        string pageUpdateType = radioUpdateType.SelectedValue;
        int lang = Convert.ToInt32(Session["LangID"]);

        shopId = ddListShop.SelectedValue;
        Session["shopID"] = shopId;

        //**Step
        stepAmount = ddListStep.SelectedValue;
        // saveData uses this Session value to decide which kds_N and printer_N fields to read, so
        // it has to match the step count the grid below is built with.
        Session["stepAmount"] = stepAmount;

        //**Product Group
        int j = 0;
        for (int i = 0; i < chkListGroup.Items.Count; i++)
        {
            if (chkListGroup.Items[i].Selected == true)
            {
                j++;

                if (j != 1)
                {
                    groupId += ",";
                }

                // Each ID is escaped with MySqlHelper.EscapeString and single-quoted, so ticking
                // items 5 and 12 gives "'5','12'". Page_Load's restore path depends on this exact
                // quoting when it strips the first and last character.
                groupId = groupId + "'" + MySqlHelper.EscapeString(chkListGroup.Items[i].Value) + "'";
            }
        }

        // Stored even when empty; the restore path reads an empty string as "nothing ticked at
        // this level".
        Session["productGroupID"] = groupId;

        //**Product Dept
        j = 0;
        for (int i = 0; i < chkListCategory.Items.Count; i++)
        {
            if (chkListCategory.Items[i].Selected == true)
            {
                j++;

                if (j != 1)
                {
                    deptId += ",";
                }

                deptId = deptId + "'" + MySqlHelper.EscapeString(chkListCategory.Items[i].Value) + "'";
            }
        }

        // Department ticks are stored the same way and feed both the restore path and the data
        // choice below.
        Session["productDeptID"] = deptId;

        //**Product
        j = 0;
        for (int i = 0; i < chkListProduct.Items.Count; i++)
        {
            if (chkListProduct.Items[i].Selected == true)
            {
                j++;

                if (j != 1)
                {
                    productId += ",";
                }

                productId = productId + "'" + MySqlHelper.EscapeString(chkListProduct.Items[i].Value) + "'";
            }
        }

        // Product ticks are stored last; a non-empty value here sends the report down the product
        // branch whatever the group and department ticks are.
        Session["productID"] = productId;

        DataTable rsShop = new DataTable();
        DataTable rsGroup = new DataTable();
        DataTable rsDept = new DataTable();
        DataTable rsProduct = new DataTable();
        DataTable rsKDS = new DataTable();
        DataTable rsPrinter = new DataTable();
        DataTable rs = new DataTable();
        string shopName = "";

        if (shopId != "-1")
        {
            // For a real shop its productlevel row supplies the name, and Rows[0] requires that
            // the ID exists. For "-1", rsShop stays an empty table, so each builder's per-shop
            // loop renders no item rows.
            rsShop = getProductLevelData(shopId);
            shopName = rsShop.Rows[0]["ProductLevelName"].ToString();
        }
        else
        {
            if (lang == 2)
            {
                shopName = "ทุกร้านค้า";
            }
            else
            {
                shopName = "All Shop";
            }
        }

        if (groupId != "" && deptId == "" && productId == "")
        {

            // Case 1: only groups are ticked. Departments and products are everything under the
            // ticked groups; a "-1" group list is swapped for the full cached group list.
            rsGroup = getProductGroupData(groupId);
            if (groupId == "-1")
            {
                rsDept = getProductDeptDataFromGroup(Session["ListAllGroup"].ToString());
                rsProduct = getProductDataFromGroup(Session["ListAllGroup"].ToString());
            }
            else
            {
                rsDept = getProductDeptDataFromGroup(groupId);
                rsProduct = getProductDataFromGroup(groupId);
            }
            
        }
        else if (deptId != "" && productId == "")
        {
            // Case 2: departments are ticked but no products. With no group ticked, the group
            // table falls back to every group cached for the shop. The product table is every
            // product of the ticked departments.
            if (groupId == "")
            {
                rsGroup = getProductGroupData(Session["ListAllGroup"].ToString());
            }
            else
            {
                rsGroup = getProductGroupData(groupId);
            }
            rsDept = getProductDeptData(deptId);
            rsProduct = getProductDataFromDept(deptId);
        }
        else if (productId != "")
        {
            // Case 3: products are ticked. The group and department tables fall back to the cached
            // full lists when nothing is ticked at their level, and the product table is exactly
            // the ticked products.
            if (groupId == "")
            {
                rsGroup = getProductGroupData(Session["ListAllGroup"].ToString());
            }
            else
            {
                rsGroup = getProductGroupData(groupId);
            }
            if (deptId == "")
            {
                rsDept = getProductDeptData(Session["ListAllDept"].ToString());
            }
            else
            {
                rsDept = getProductDeptData(deptId);
            }
            rsProduct = getProductData(productId);
        }
        else
        {
            // Case 4: nothing is ticked at any level. The user is alerted in the session's
            // language and the method returns, leaving the buttons hidden as Page_Load set them.
            if (lang == 2)
            {
                script = String.Format("alert('{0}');", "ไม่มีการเลือกข้อมูลสินค้า");
                Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "Alert", script, true);
            }
            else
            {
                script = String.Format("alert('{0}');", "Please select product.");
                Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "Alert", script, true);
            }

            return;
        }

        // KDS screens and printers are loaded once here and reused for every dropdown in the grid.
        rsKDS = getKDSData();
        rsPrinter = getPrinterData();

        // The update type picks both the settings query and the builder. Group mode collapses
        // settings to one row per shop, group and step, dept mode to one row per department and
        // step, and product mode keeps every row. In each mode the settings are limited to
        // rsProduct's products.
        if (pageUpdateType == "0")
        {
            rs = getKDSProductSettingWithGroupData(shopId, rsProduct);
            createKDSProductSettingWithGroupTable(rsShop, rsKDS, rsPrinter, rsGroup, rs, lang, page, shopName, Convert.ToInt32(stepAmount), isExport);
        }
        else if (pageUpdateType == "1")
        {
            rs = getKDSProductSettingWithDeptData(shopId, rsProduct);
            createKDSProductSettingWithDeptTable(rsShop, rsKDS, rsPrinter, rsDept, rs, lang, page, shopName, Convert.ToInt32(stepAmount), isExport);
        }
        else
        {
            rs = getKDSProductSettingData(shopId, rsProduct);
            createKDSProductSettingTable(rsShop, rsKDS, rsPrinter, rsProduct, rs, lang, page, shopName, Convert.ToInt32(stepAmount), isExport);
        }
    }

    /// <summary>
    /// Rebuilds all three lists for the newly chosen shop. The cascade rebinds each list, so every
    /// tick is dropped.
    /// </summary>
    protected void ddListShop_SelectedIndexChanged(object sender, EventArgs e)
    {
        string shopId = ddListShop.SelectedValue;
        createChkListProductGroup(shopId);
    }

    /// <summary>
    /// Rebuilds the products from the ticked departments only. With no department ticked, the
    /// product list is cleared rather than filled with every product.
    /// </summary>
    protected void chkListCategory_SelectedIndexChanged(object sender, EventArgs e)
    {
        string productDeptId = "";
        int j = 0;

        showReport.InnerHtml = "";

        for (int i = 0; i < chkListCategory.Items.Count; i++)
        {
            if (chkListCategory.Items[i].Selected)
            {
                j++;

                if (j != 1)
                {
                    productDeptId += ",";
                }

                // Quoted and escaped the same way as in createReport, for example "'3','8'", and
                // passed unchanged into createChkListProduct's IN clause.
                productDeptId = productDeptId + "'" + MySqlHelper.EscapeString(chkListCategory.Items[i].Value) + "'";
            }
        }

        if (productDeptId == "")
        {
            chkListProduct.Items.Clear();
        }
        else
        {
            createChkListProduct(productDeptId);
        }
    }

    /// <summary>
    /// Cascades from the ticked groups. Departments are rebuilt, and products through
    /// createChkListProductDept, and the ListAllDept and ListAllProduct caches are overwritten with
    /// the narrowed lists.
    /// </summary>
    protected void chkListGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        string productGroupId = "";
        int j = 0;

        showReport.InnerHtml = "";

        for (int i = 0; i < chkListGroup.Items.Count; i++)
        {
            if (chkListGroup.Items[i].Selected)
            {
                j++;

                if (j != 1)
                {
                    productGroupId += ",";
                }

                productGroupId = productGroupId + "'" + MySqlHelper.EscapeString(chkListGroup.Items[i].Value) + "'";
            }
        }

        // Clearing both lower lists here keeps createChkListProductDept from getting an empty
        // filter, which would list every department.
        if (productGroupId == "")
        {
            chkListCategory.Items.Clear();
            chkListProduct.Items.Clear();
        }
        else
        {
            createChkListProductDept(productGroupId);
        }
    }

    /// <summary>
    /// Saves the new type to Session before saveData or a later request reads it. It then clears
    /// the grid, whose columns no longer fit the type, and shows only the lists that type uses.
    /// </summary>
    protected void radioUpdateType_SelectedIndexChanged(object sender, EventArgs e)
    {
        string type = radioUpdateType.SelectedValue;

        Session["PageUpdateType"] = type;

        showReport.InnerHtml = "";

        switch (type)
        {
            case "0": divGroup.Visible = true; divDept.Visible = false; divProduct.Visible = false; break;
            case "1": divGroup.Visible = true; divDept.Visible = true; divProduct.Visible = false; break;
            default: divGroup.Visible = true; divDept.Visible = true; divProduct.Visible = true; break;
        }
    }

    /// <summary>
    /// Both save buttons run the same saveData.
    /// </summary>
    protected void btnSave1_Click(object sender, EventArgs e)
    {
        saveData();
    }

    protected void btnSave2_Click(object sender, EventArgs e)
    {
        saveData();
    }

    /// <summary>
    /// Shows the save and import/export controls only when rsGroup has at least one group, then
    /// builds the grid HTML. The HTML either goes into showReport or is passed to exportToExcel
    /// under a file name stamped with day, month, year, hours, minutes and seconds.
    /// </summary>
    protected void createKDSProductSettingWithGroupTable(DataTable rsShop, DataTable rsKDS, DataTable rsPrinter, DataTable rsGroup, DataTable rs, int lang, int page, string shopName, int step, bool isExport)
    {
        StringBuilder html = new StringBuilder();
        string fileName = "KDS_Group_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".xls";
        if (rsGroup.Rows.Count > 0)
        {
            btnSave1.Visible = true;
            btnSave2.Visible = true;
            divImportExport.Visible = true;
        }
        else
        {
            btnSave1.Visible = false;
            btnSave2.Visible = false;
            divImportExport.Visible = false;
        }

        html = genKDSProductSettingWithGroupTable(rsShop, rsKDS, rsPrinter, rsGroup, rs, lang, page, shopName, step);
        if (isExport)
        {
            util.exportToExcel(html.ToString(), fileName);
        }
        else
        {
            showReport.InnerHtml = html.ToString();
        }
    }
    /// <summary>
    /// Dept-mode counterpart of the group wrapper. Control visibility depends on rsDept having
    /// rows, and the export file name uses its own prefix and the same timestamp pattern.
    /// </summary>
    protected void createKDSProductSettingWithDeptTable(DataTable rsShop, DataTable rsKDS, DataTable rsPrinter, DataTable rsDept, DataTable rs, int lang, int page, string shopName, int step, bool isExport)
    {
        StringBuilder html = new StringBuilder();
        string fileName = "KD_Dept_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".xls";
        if (rsDept.Rows.Count > 0)
        {
            btnSave1.Visible = true;
            btnSave2.Visible = true;
            divImportExport.Visible = true;
        }
        else
        {
            btnSave1.Visible = false;
            btnSave2.Visible = false;
            divImportExport.Visible = false;
        }

        html = genKDSProductSettingWithDeptTable(rsShop, rsKDS, rsPrinter, rsDept, rs, lang, page, shopName, step);
        if (isExport)
        {
            util.exportToExcel(html.ToString(), fileName);
        }
        else
        {
            showReport.InnerHtml = html.ToString();
        }
    }
    /// <summary>
    /// Product-mode counterpart. Control visibility depends on rsProduct having rows, and the HTML
    /// comes from genKDSProductSettingTable.
    /// </summary>
    protected void createKDSProductSettingTable(DataTable rsShop, DataTable rsKDS, DataTable rsPrinter, DataTable rsProduct, DataTable rs, int lang, int page, string shopName, int step, bool isExport)
    {
        StringBuilder html = new StringBuilder();
        string fileName = "KDS_Product_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".xls";
        if (rsProduct.Rows.Count > 0)
        {
            btnSave1.Visible = true;
            btnSave2.Visible = true;
            divImportExport.Visible = true;
        }
        else
        {
            btnSave1.Visible = false;
            btnSave2.Visible = false;
            divImportExport.Visible = false;
        }

        html = genKDSProductSettingTable(rsShop, rsKDS, rsPrinter, rsProduct, rs, lang, page, shopName, step);
        if (isExport)
        {
            util.exportToExcel(html.ToString(), fileName);
        }
        else
        {
            showReport.InnerHtml = html.ToString();
        }
    }

    /// <summary>
    /// Saves the grid posted by the browser. Each repeated input name arrives as one comma-joined
    /// string, because ASP.NET joins same-named form values with commas. Splitting gives one array
    /// per column, and index i is row i of the grid. Once every value checks as numeric, it builds
    /// one SQL batch: a DELETE of the existing settings for the affected shop and products, then
    /// INSERTs for each row's chosen steps and summary. The whole batch runs in a single sqlExecute
    /// call.
    /// </summary>
    protected void saveData()
    {
        try
        {
            StringBuilder sql = new StringBuilder();
            string shopId = "";
            string itemId = "";
            string productId = "";
            string rowID = "";
            string delayMinute = "";
            string warningTime = "";
            string criticalTime = "";
            string kds_1 = "";
            string kds_2 = "";
            string kds_3 = "";
            string kds_4 = "";
            string kds_5 = "";
            string kds_6 = "";
            string kds_7 = "";
            string kds_8 = "";
            string kds_9 = "";
            string kds_10 = "";
            string kdsSummary = "";
            string printer_1 = "";
            string printer_2 = "";
            string printer_3 = "";
            string printer_4 = "";
            string printer_5 = "";
            string printer_6 = "";
            string printer_7 = "";
            string printer_8 = "";
            string printer_9 = "";
            string printer_10 = "";
            string printerSummary = "";
            string[] tempID = null;
            string[] tempDelay = null;
            string[] tempWarning = null;
            string[] tempCritical = null;
            string[] tempKDS1 = null;
            string[] tempKDS2 = null;
            string[] tempKDS3 = null;
            string[] tempKDS4 = null;
            string[] tempKDS5 = null;
            string[] tempKDS6 = null;
            string[] tempKDS7 = null;
            string[] tempKDS8 = null;
            string[] tempKDS9 = null;
            string[] tempKDS10 = null;
            string[] tempKDSSum = null;
            string[] tempPrinter1 = null;
            string[] tempPrinter2 = null;
            string[] tempPrinter3 = null;
            string[] tempPrinter4 = null;
            string[] tempPrinter5 = null;
            string[] tempPrinter6 = null;
            string[] tempPrinter7 = null;
            string[] tempPrinter8 = null;
            string[] tempPrinter9 = null;
            string[] tempPrinter10 = null;
            string[] tempPrinterSum = null;
            int lang = Convert.ToInt32(Session["LangID"]);
            int row = 0;
            // The step count comes from the last report in Session, not from the form, so it must
            // equal the count the grid was rendered with; otherwise the kds_N reads below miss or
            // ignore fields.
            int step = Convert.ToInt32(Session["stepAmount"]);
            string pageUpdateType = Session["PageUpdateType"].ToString();
            DataTable rs = new DataTable();
            // hdRowID is posted once per grid row as "shop_item", so two rows give something like
            // "3_15,3_16". If a field is missing, Request.Form returns null, ToString throws, and
            // the catch reports it.
            rowID = Request.Form["hdRowID"].ToString();
            delayMinute = Request.Form["txtDelay"].ToString();
            warningTime = Request.Form["txtWarning"].ToString();
            criticalTime = Request.Form["txtCritical"].ToString();

            // Only the fields the grid rendered are read. A step count of 4 renders kds_1 to
            // kds_4, so kds_3 and kds_4 are read together. Steps above the count keep empty
            // strings here, and their arrays below stay null.
            if (step >= 1) { kds_1 = Request.Form["kds_1"].ToString(); }
            if (step >= 2) { kds_2 = Request.Form["kds_2"].ToString(); }
            if (step >= 4) { kds_3 = Request.Form["kds_3"].ToString(); kds_4 = Request.Form["kds_4"].ToString(); }
            if (step >= 6) { kds_5 = Request.Form["kds_5"].ToString(); kds_6 = Request.Form["kds_6"].ToString(); }
            if (step >= 8) { kds_7 = Request.Form["kds_7"].ToString(); kds_8 = Request.Form["kds_8"].ToString(); }
            if (step >= 10) { kds_9 = Request.Form["kds_9"].ToString(); kds_10 = Request.Form["kds_10"].ToString(); }
            // The grid renders a summary cell in every row, so the summary fields are read
            // whatever the step count.
            kdsSummary = Request.Form["kds_summary"].ToString();

            if (step >= 1) { printer_1 = Request.Form["printer_1"].ToString(); }
            if (step >= 2) { printer_2 = Request.Form["printer_2"].ToString(); }
            if (step >= 4) { printer_3 = Request.Form["printer_3"].ToString(); printer_4 = Request.Form["printer_4"].ToString(); }
            if (step >= 6) { printer_5 = Request.Form["printer_5"].ToString(); printer_6 = Request.Form["printer_6"].ToString(); }
            if (step >= 8) { printer_7 = Request.Form["printer_7"].ToString(); printer_8 = Request.Form["printer_8"].ToString(); }
            if (step >= 10) { printer_9 = Request.Form["printer_9"].ToString(); printer_10 = Request.Form["printer_10"].ToString(); }
            printerSummary = Request.Form["printer_summary"].ToString();
            // Splitting every column the same way keeps the row alignment: tempDelay[i],
            // tempKDS1[i] and tempPrinter1[i] all belong to tempID[i].
            tempID = rowID.Split(',');
            tempDelay = delayMinute.Split(',');
            tempWarning = warningTime.Split(',');
            tempCritical = criticalTime.Split(',');
            if (step >= 1) { tempKDS1 = kds_1.Split(','); }
            if (step >= 2) { tempKDS2 = kds_2.Split(','); }
            if (step >= 4) { tempKDS3 = kds_3.Split(','); tempKDS4 = kds_4.Split(','); }
            if (step >= 6) { tempKDS5 = kds_5.Split(','); tempKDS6 = kds_6.Split(','); }
            if (step >= 8) { tempKDS7 = kds_7.Split(','); tempKDS8 = kds_8.Split(','); }
            if (step >= 10) { tempKDS9 = kds_9.Split(','); tempKDS10 = kds_10.Split(','); }
            tempKDSSum = kdsSummary.Split(',');
            if (step >= 1) { tempPrinter1 = printer_1.Split(','); }
            if (step >= 2) { tempPrinter2 = printer_2.Split(','); }
            if (step >= 4) { tempPrinter3 = printer_3.Split(','); tempPrinter4 = printer_4.Split(','); }
            if (step >= 6) { tempPrinter5 = printer_5.Split(','); tempPrinter6 = printer_6.Split(','); }
            if (step >= 8) { tempPrinter7 = printer_7.Split(','); tempPrinter8 = printer_8.Split(','); }
            if (step >= 10) { tempPrinter9 = printer_9.Split(','); tempPrinter10 = printer_10.Split(','); }
            tempPrinterSum = printerSummary.Split(',');

            // rowID is also split on '_' so that both the shop and item parts are checked. Null
            // arrays for unused steps pass, and so do empty entries, because blank time boxes
            // default to 0 later. Any other value that does not parse as a decimal stops the save
            // with "Invalid data." before any SQL is built.
            if (!isNumericList(rowID.Split(',', '_')) || !isNumericList(tempDelay) || !isNumericList(tempWarning) || !isNumericList(tempCritical)
                || !isNumericList(tempKDS1) || !isNumericList(tempKDS2) || !isNumericList(tempKDS3) || !isNumericList(tempKDS4) || !isNumericList(tempKDS5)
                || !isNumericList(tempKDS6) || !isNumericList(tempKDS7) || !isNumericList(tempKDS8) || !isNumericList(tempKDS9) || !isNumericList(tempKDS10)
                || !isNumericList(tempKDSSum)
                || !isNumericList(tempPrinter1) || !isNumericList(tempPrinter2) || !isNumericList(tempPrinter3) || !isNumericList(tempPrinter4) || !isNumericList(tempPrinter5)
                || !isNumericList(tempPrinter6) || !isNumericList(tempPrinter7) || !isNumericList(tempPrinter8) || !isNumericList(tempPrinter9) || !isNumericList(tempPrinter10)
                || !isNumericList(tempPrinterSum))
            {
                lbError.Text = "Invalid data.";
                return;
            }

            // The first pass collects the item IDs and takes the shop from the first row only. For
            // example, "3_15,3_16" gives shopId "3" and itemId "15,16", and the DELETE below uses
            // that one shop.
            for (int i = 0; i < tempID.Length; i++)
            {
                String[] temp2ID = tempID[i].Split('_');

                if (i == 0)
                {
                    shopId = temp2ID[0];
                }

                if (i != 0)
                {
                    itemId += ",";
                }

                itemId += temp2ID[1];
            }

            // In group and dept modes the item IDs are group or department IDs, so they are
            // expanded to product IDs before deleting. In product mode they are product IDs
            // already.
            if (pageUpdateType == "0")
            {
                rs = getProductDataFromGroup(itemId);

                for (int j = 0; j < rs.Rows.Count; j++)
                {
                    if (j != 0)
                    {
                        productId += ",";
                    }

                    productId += rs.Rows[j]["ProductID"].ToString();
                }

                // When the chosen groups have no products, no DELETE is queued; if no INSERT is
                // queued either, the batch stays empty and nothing runs.
                if (productId != "")
                {
                    sql.Append("\r\n DELETE FROM kds_productsetting WHERE 1=1 AND ProductLevelID = "+ shopId +" AND ProductID IN(" + productId + ");");
                }
            }
            else if (pageUpdateType == "1")
            {
                // Dept mode expands department IDs to products the same way, through the products
                // table's ProductDeptID.
                rs = getProductDataFromDept(itemId);

                for (int j = 0; j < rs.Rows.Count; j++)
                {
                    if (j != 0)
                    {
                        productId += ",";
                    }

                    productId += rs.Rows[j]["ProductID"].ToString();
                }

                if (productId != "")
                {
                    sql.Append("\r\n DELETE FROM kds_productsetting WHERE 1=1 AND ProductLevelID = " + shopId + " AND ProductID IN(" + productId + ");");
                }
            }
            else
            {
                // Product mode always queues this DELETE, so a save in that mode always runs. If
                // every step is left at No KDS, the save simply removes those products' settings
                // for the shop.
                sql.Append("\r\n DELETE FROM kds_productsetting WHERE 1=1 AND ProductLevelID = " + shopId + " AND ProductID IN(" + itemId + ");");
            }

            // Second pass, one iteration per grid row. row counts how many steps of this grid row
            // have a KDS chosen. It restarts at 0 for each row and decides both which step carries
            // the delay and whether a summary row follows.
            for (int i = 0; i < tempID.Length; i++)
            {
                row = 0;
                String[] temp2ID = tempID[i].Split('_');

                // Blank boxes become "0", so the INSERT value list never has an empty slot.
                if (tempDelay[i] != "")
                {
                    delayMinute = tempDelay[i];
                }
                else
                {
                    delayMinute = "0";
                }

                if (tempWarning[i] != "")
                {
                    warningTime = tempWarning[i];
                }
                else
                {
                    warningTime = "0";
                }

                if (tempCritical[i] != "")
                {
                    criticalTime = tempCritical[i];
                }
                else
                {
                    criticalTime = "0";
                }

                if (pageUpdateType == "0")
                {
                    // Group and dept rows are fanned out to every product under that group or
                    // department; rs holds those products for the step blocks below. Product mode
                    // leaves rs untouched because it inserts temp2ID[1] directly.
                    rs = getProductDataFromGroup(temp2ID[1]);
                }
                else if (pageUpdateType == "1")
                {
                    rs = getProductDataFromDept(temp2ID[1]);
                }

                // Step 1 is written only when a KDS other than 0 ("No KDS") was chosen. The four
                // branches combine two questions. Is this the first chosen step of the row, which
                // carries the entered delay? Is the mode group/dept, which writes one INSERT
                // listing every product, or product, which writes one INSERT for the item?
                if (step >= 1 && tempKDS1[i] != "0")
                {
                    row = row + 1;

                    if (row == 1 && (pageUpdateType == "0" || pageUpdateType == "1"))
                    {
                        // First chosen step in group or dept mode: one multi-row INSERT. For a
                        // group with products 21 and 22 and KDS 4, it yields a tuple for 21 and
                        // one for 22, closed with ';' after the last. If the group has no
                        // products, rs is empty and nothing is appended.
                        for (int j = 0; j < rs.Rows.Count; j++)
                        {
                            if (j == 0)
                            {
                                sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                            }
                            else
                            {
                                sql.Append("\r\n ,");
                            }

                            // Column order matters here: ProductID, ProductLevelID, KDSStep,
                            // PrinterID, DelayMinute, WarningTime, CriticalTime, KDSID, an empty
                            // KDSStepComment, then NOW() for both dates.
                            sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",1," + tempPrinter1[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS1[i] + ",'',NOW(),NOW())");

                            if (j == rs.Rows.Count - 1)
                            {
                                sql.Append(";");
                            }
                        }
                    }
                    else if (row == 1)
                    {
                        // First chosen step in product mode: a single-row INSERT whose ProductID
                        // is the posted item ID itself.
                        sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",1," + tempPrinter1[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS1[i] + ",'',NOW(),NOW());");
                    }
                    else if (pageUpdateType == "0" || pageUpdateType == "1")
                    {
                        // Later chosen steps in group or dept mode use the same fan-out but write
                        // DelayMinute as 0, so only the first chosen step of a row carries the
                        // delay.
                        for (int j = 0; j < rs.Rows.Count; j++)
                        {
                            if (j == 0)
                            {
                                sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                            }
                            else
                            {
                                sql.Append("\r\n ,");
                            }

                            sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",1," + tempPrinter1[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS1[i] + ",'',NOW(),NOW())");
                            if (j == rs.Rows.Count - 1)
                            {
                                sql.Append(";");
                            }
                        }
                    }
                    else
                    {
                        // Later chosen step in product mode, again with DelayMinute 0. For
                        // example, with KDS set on steps 2 and 3 and a delay of 5, step 2 is
                        // stored with 5 and step 3 with 0.
                        sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",1," + tempPrinter1[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS1[i] + ",'',NOW(),NOW());");
                    }
                }

                // Step 2 repeats the step 1 logic with KDSStep 2. Because row is shared, step 2
                // carries the delay whenever step 1 was left at No KDS.
                if (step >= 2 && tempKDS2[i] != "0")
                {
                    row = row + 1;

                    if (row == 1 && (pageUpdateType == "0" || pageUpdateType == "1"))
                    {
                        for (int j = 0; j < rs.Rows.Count; j++)
                        {
                            if (j == 0)
                            {
                                sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                            }
                            else
                            {
                                sql.Append("\r\n ,");
                            }

                            sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",2," + tempPrinter2[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS2[i] + ",'',NOW(),NOW())");
                            if (j == rs.Rows.Count - 1)
                            {
                                sql.Append(";");
                            }
                        }
                    }
                    else if (row == 1)
                    {
                        sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",2," + tempPrinter2[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS2[i] + ",'',NOW(),NOW());");
                    }
                    else if (pageUpdateType == "0" || pageUpdateType == "1")
                    {
                        for (int j = 0; j < rs.Rows.Count; j++)
                        {
                            if (j == 0)
                            {
                                sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                            }
                            else
                            {
                                sql.Append("\r\n ,");
                            }

                            sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",2," + tempPrinter2[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS2[i] + ",'',NOW(),NOW())");
                            if (j == rs.Rows.Count - 1)
                            {
                                sql.Append(";");
                            }
                        }
                    }
                    else
                    {
                        sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",2," + tempPrinter2[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS2[i] + ",'',NOW(),NOW());");
                    }
                }

                // Steps 3 and 4 are handled only for step counts of 4 or more, matching the grid
                // and the form reads above. Each follows the same four-branch pattern.
                if (step >= 4)
                {
                    if (tempKDS3[i] != "0")
                    {
                        row = row + 1;

                        if (row == 1 && (pageUpdateType == "0" || pageUpdateType == "1"))
                        {
                            for (int j = 0; j < rs.Rows.Count; j++)
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",3," + tempPrinter3[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS3[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                        else if (row == 1)
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",3," + tempPrinter3[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS3[i] + ",'',NOW(),NOW());");
                        }
                        else if (pageUpdateType == "0" || pageUpdateType == "1")
                        {
                            for (int j = 0; j < rs.Rows.Count; j++)
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",3," + tempPrinter3[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS3[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                        else
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",3," + tempPrinter3[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS3[i] + ",'',NOW(),NOW());");
                        }
                    }

                    // Step 4 shares the row counter with step 3, so it carries the delay only when
                    // steps 1 to 3 were all left at No KDS.
                    if (tempKDS4[i] != "0")
                    {
                        row = row + 1;

                        if (row == 1 && (pageUpdateType == "0" || pageUpdateType == "1"))
                        {
                            for (int j = 0; j < rs.Rows.Count; j++)
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",4," + tempPrinter4[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS4[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                        else if (row == 1)
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",4," + tempPrinter4[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS4[i] + ",'',NOW(),NOW());");
                        }
                        else if (pageUpdateType == "0" || pageUpdateType == "1")
                        {
                            for (int j = 0; j < rs.Rows.Count; j++)
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",4," + tempPrinter4[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS4[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                        else
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",4," + tempPrinter4[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS4[i] + ",'',NOW(),NOW());");
                        }
                    }
                }

                // Steps 5 and 6 exist only for step counts of 6 or more; their arrays are null
                // otherwise, and this guard keeps them from being indexed.
                if (step >= 6)
                {
                    if (tempKDS5[i] != "0")
                    {
                        row = row + 1;

                        if (row == 1 && (pageUpdateType == "0" || pageUpdateType == "1"))
                        {
                            for (int j = 0; j < rs.Rows.Count; j++)
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",5," + tempPrinter5[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS5[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                        else if (row == 1)
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",5," + tempPrinter5[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS5[i] + ",'',NOW(),NOW());");
                        }
                        else if (pageUpdateType == "0" || pageUpdateType == "1")
                        {
                            for (int j = 0; j < rs.Rows.Count; j++)
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",5," + tempPrinter5[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS5[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                        else
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",5," + tempPrinter5[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS5[i] + ",'',NOW(),NOW());");
                        }
                    }

                    // Step 6 takes the delay only when it is the first chosen step of the row,
                    // which requires steps 1 to 5 all at No KDS.
                    if (tempKDS6[i] != "0")
                    {
                        row = row + 1;

                        if (row == 1 && (pageUpdateType == "0" || pageUpdateType == "1"))
                        {
                            for (int j = 0; j < rs.Rows.Count; j++)
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",6," + tempPrinter6[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS6[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                        else if (row == 1)
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",6," + tempPrinter6[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS6[i] + ",'',NOW(),NOW());");
                        }
                        else if (pageUpdateType == "0" || pageUpdateType == "1")
                        {
                            for (int j = 0; j < rs.Rows.Count; j++)
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",6," + tempPrinter6[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS6[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                        else
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",6," + tempPrinter6[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS6[i] + ",'',NOW(),NOW());");
                        }
                    }
                }

                // Steps 7 and 8 exist only for step counts of 8 or more.
                if (step >= 8)
                {
                    if (tempKDS7[i] != "0")
                    {
                        row = row + 1;

                        if (row == 1 && (pageUpdateType == "0" || pageUpdateType == "1"))
                        {
                            for (int j = 0; j < rs.Rows.Count; j++)
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",7," + tempPrinter7[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS7[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                        else if (row == 1)
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",7," + tempPrinter7[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS7[i] + ",'',NOW(),NOW());");
                        }
                        else if (pageUpdateType == "0" || pageUpdateType == "1")
                        {
                            for (int j = 0; j < rs.Rows.Count; j++)
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",7," + tempPrinter7[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS7[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                        else
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",7," + tempPrinter7[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS7[i] + ",'',NOW(),NOW());");
                        }
                    }

                    // Step 8, same pattern as the other steps, with KDSStep 8 and the eighth
                    // printer column.
                    if (tempKDS8[i] != "0")
                    {
                        row = row + 1;

                        if (row == 1 && (pageUpdateType == "0" || pageUpdateType == "1"))
                        {
                            for (int j = 0; j < rs.Rows.Count; j++)
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",8," + tempPrinter8[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS8[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                        else if (row == 1)
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",8," + tempPrinter8[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS8[i] + ",'',NOW(),NOW());");
                        }
                        else if (pageUpdateType == "0" || pageUpdateType == "1")
                        {
                            for (int j = 0; j < rs.Rows.Count; j++)
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",8," + tempPrinter8[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS8[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                        else
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",8," + tempPrinter8[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS8[i] + ",'',NOW(),NOW());");
                        }
                    }
                }

                // Steps 9 and 10 exist only for the largest step count, 10.
                if (step >= 10)
                {
                    if (tempKDS9[i] != "0")
                    {
                        row = row + 1;

                        if (row == 1 && (pageUpdateType == "0" || pageUpdateType == "1"))
                        {
                            for (int j = 0; j < rs.Rows.Count; j++)
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",9," + tempPrinter9[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS9[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                        else if (row == 1)
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",9," + tempPrinter9[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS9[i] + ",'',NOW(),NOW());");
                        }
                        else if (pageUpdateType == "0" || pageUpdateType == "1")
                        {
                            for (int j = 0; j < rs.Rows.Count; j++)
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",9," + tempPrinter9[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS9[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                        else
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",9," + tempPrinter9[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS9[i] + ",'',NOW(),NOW());");
                        }
                    }

                    // Step 10 is the last numbered step. Any higher KDSStep values written by this
                    // method are the summary markers 99 and 100.
                    if (tempKDS10[i] != "0")
                    {
                        row = row + 1;

                        if (row == 1 && (pageUpdateType == "0" || pageUpdateType == "1"))
                        {
                            for (int j = 0; j < rs.Rows.Count; j++)
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",10," + tempPrinter10[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS10[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                        else if (row == 1)
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",10," + tempPrinter10[i] + "," + delayMinute + "," + warningTime + "," + criticalTime + "," + tempKDS10[i] + ",'',NOW(),NOW());");
                        }
                        else if (pageUpdateType == "0" || pageUpdateType == "1")
                        {
                            for (int j = 0; j < rs.Rows.Count; j++)
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",10," + tempPrinter10[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS10[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                        else
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",10," + tempPrinter10[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDS10[i] + ",'',NOW(),NOW());");
                        }
                    }
                }

                // A summary row is written only when at least one step was written. It is stored
                // as KDSStep 100 when a summary KDS was chosen and as 99 when the summary KDS is
                // 0, so every configured row keeps a summary marker either way. Both codes are
                // excluded from getMaxKDSStepData and handled separately by the builders.
                if (row != 0)
                {
                    if (pageUpdateType == "0" || pageUpdateType == "1")
                    {
                        // In group and dept modes the 99/100 choice is made inside the product
                        // loop, but it tests tempKDSSum[i], so every product of the row gets the
                        // same code. The VALUES header is still written only for j == 0.
                        for (int j = 0; j < rs.Rows.Count; j++)
                        {
                            if (tempKDSSum[i] != "0")
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                // Summary rows always store DelayMinute 0 and reuse the row's
                                // warning and critical times.
                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",100," + tempPrinterSum[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDSSum[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }

                            }
                            else
                            {
                                if (j == 0)
                                {
                                    sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES");
                                }
                                else
                                {
                                    sql.Append("\r\n ,");
                                }

                                sql.Append("(" + rs.Rows[j]["ProductID"].ToString() + "," + temp2ID[0] + ",99," + tempPrinterSum[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDSSum[i] + ",'',NOW(),NOW())");
                                if (j == rs.Rows.Count - 1)
                                {
                                    sql.Append(";");
                                }
                            }
                        }
                    }
                    else
                    {
                        // Product mode writes one summary row for the item, with the same 100/99
                        // rule.
                        if (tempKDSSum[i] != "0")
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",100," + tempPrinterSum[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDSSum[i] + ",'',NOW(),NOW());");
                        }
                        else
                        {
                            sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + temp2ID[1] + "," + temp2ID[0] + ",99," + tempPrinterSum[i] + ",0," + warningTime + "," + criticalTime + "," + tempKDSSum[i] + ",'',NOW(),NOW());");
                        }
                    }
                }
            }

            // Only a non-empty batch runs. On success the alert script redirects to ?page=1, so
            // Page_Load rebuilds the last selection from Session and shows the saved settings.
            if (sql.ToString() != "")
            {
                db.sqlExecute(sql.ToString(), conn);

                if (lang == 2)
                {
                    // Same redirect script as the English branch, with the lang-2 message.
                    script = String.Format("alert('{0}');window.location.href='settingKDS.aspx?page=1';", "แก้ไขข้อมูลสำเร็จ");
                    Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "Alert", script, true);
                }
                else
                {
                    script = String.Format("alert('{0}');window.location.href='settingKDS.aspx?page=1';", "Update Success.");
                    Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "Alert", script, true);
                }
            }
        }
        catch (Exception ex)
        {
            // Missing form fields, a column with fewer entries than hdRowID, and database errors
            // all end here and are shown with the stack trace. No alert or redirect is registered
            // in that case.
            lbError.Text = ex.Message + " : " + ex.StackTrace;
        }
    }

    /// <summary>
    /// Returns true for null, so the arrays of unused steps pass, and empty entries also pass.
    /// Other entries must parse as decimal with NumberStyles.Float under the invariant culture,
    /// which accepts a sign, a '.' decimal point, an exponent and surrounding spaces. So "-2.5" and
    /// "1e3" pass, while "abc" and "1 000" fail.
    /// </summary>
    protected bool isNumericList(string[] list)
    {
        if (list == null)
        {
            return true;
        }

        foreach (string item in list)
        {
            decimal number;

            if (item != "" && !decimal.TryParse(item, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return false;
            }
        }

        return true;
    }

    //Database object
    #region
    protected DataTable getProductLevelData(String shopId)
    {
        // shopId goes into IN(...) as is, so it can be one ID or a comma list; "-1" or empty
        // returns every undeleted productlevel row.
        String sql = "SELECT * FROM productlevel WHERE deleted=0";

        if (shopId != "-1" && shopId != "")
        {
            sql = sql + "\r\n AND ProductLevelID IN(" + shopId + ")";
        }

        return db.List(sql, conn);
    }

    protected DataTable getProductGroupData(String groupId)
    {
        // Accepts quoted or unquoted comma lists, because the text is placed inside IN(...)
        // unchanged; "-1" or empty returns every undeleted group.
        String sql = "SELECT * FROM productgroup WHERE deleted=0";

        if (groupId != "-1" && groupId != "")
        {
            sql = sql + "\r\n AND ProductGroupID IN(" + groupId + ")";
        }

        return db.List(sql, conn);
    }

    protected DataTable getProductDeptData(String deptId)
    {
        // Same pattern for departments, filtered by their own IDs rather than by group.
        String sql = "SELECT * FROM productdept WHERE deleted = 0";

        if (deptId != "-1" && deptId != "")
        {
            sql = sql + "\r\n AND ProductDeptID IN(" + deptId + ")";
        }

        return db.List(sql, conn);
    }

    protected DataTable getProductDeptDataFromGroup(String groupId)
    {
        // Filters departments by group. Only an empty list skips the filter; any other text, "-1"
        // included, goes into IN(...).
        String sql = "SELECT * FROM productdept WHERE deleted = 0";

        if (groupId != "")
        {
            sql = sql + "\r\n AND ProductGroupID IN(" + groupId + ")";
        }

        return db.List(sql, conn);
    }

    protected DataTable getProductData(String productId)
    {
        // Filters products by their own IDs; "-1" or empty returns every undeleted product.
        String sql = "SELECT * FROM products WHERE deleted = 0";

        if (productId != "-1" && productId != "")
        {
            sql = sql + "\r\n AND ProductID IN(" + productId + ")";
        }

        return db.List(sql, conn);
    }

    protected DataTable getProductDataFromDept(String deptId)
    {
        // Filters products by department. As in the other FromGroup and FromDept helpers, only an
        // empty list skips the filter.
        String sql = "SELECT * FROM products WHERE deleted = 0";

        if (deptId != "")
        {
            sql = sql + "\r\n AND ProductDeptID IN(" + deptId + ")";
        }

        return db.List(sql, conn);
    }

    protected DataTable getProductDataFromGroup(String groupId)
    {
        // Joins products to productdept to filter by the department's group. SELECT * returns the
        // columns of both tables, and callers read ProductID, plus ProductCode and ProductName in
        // the product grid.
        String sql = "SELECT *";
        sql += "\r\n FROM products AS p";
        sql += "\r\n JOIN productdept AS pd ON(p.ProductDeptID=pd.ProductDeptID)";
        sql += "\r\n WHERE p.deleted=0";

        if (groupId != "")
        {
            sql = sql + "\r\n AND pd.ProductGroupID IN(" + groupId + ")";
        }

        return db.List(sql, conn);
    }

    protected DataTable getPrinterData()
    {
        // AND binds tighter than OR, so a row passes when it is undeleted with a positive
        // PrinterID, or when its PrinterID is -1 whatever its Deleted flag.
        String sql = "SELECT * FROM printers WHERE Deleted = 0 AND PrinterID > 0 OR PrinterID = -1";

        return db.List(sql, conn);
    }

    protected DataTable getKDSData()
    {
        // KDS screens are computername rows of ComputerType 3. DISTINCT collapses identical
        // KDSID/name pairs, and KDSID is the value stored in kds_productsetting.KDSID and posted
        // by the kds_N dropdowns.
        String sql = "SELECT DISTINCT KDSID,ComputerName FROM computername WHERE Deleted = 0 AND ComputerType = 3";

        return db.List(sql, conn);
    }
    protected DataTable getMaxKDSStepData()
    {
        // Returns one row with MaxKDSStep, which is 0 when no numbered step is stored. The summary
        // markers 99 and 100 are left out, so the step dropdown is sized by real steps only.
        String sql = "SELECT CASE WHEN MAX(KDSStep) IS NULL THEN 0 ELSE MAX(KDSStep) END AS MaxKDSStep FROM kds_productsetting AS kds WHERE 1=1 AND KDSStep NOT IN(99,100)";

        return db.List(sql, conn);
    }

    /// <summary>
    /// Builds a comma list of rsProduct's IDs and limits the settings to them. An empty rsProduct
    /// adds no product filter, so every setting of the shop comes back. Rows are ordered by shop,
    /// product and step.
    /// </summary>
    protected DataTable getKDSProductSettingData(String shopId, DataTable rsProduct)
    {
        String sql = "";
        String productIDList = "";
        int j = 0;

        sql = "SELECT *";
        sql += "\r\n FROM kds_productsetting AS kds";
        sql += "\r\n WHERE 1=1";
        if (shopId != "-1" && shopId != "")
        {
            sql = sql + "\r\n AND kds.ProductLevelID = " + shopId;
        }

        // The list is rebuilt from the DataTable here rather than reusing the Session caches, so
        // it matches exactly the products createReport chose.
        if (rsProduct.Rows.Count > 0)
        {
            for (int i = 0; i < rsProduct.Rows.Count; i++)
            {
                j++;

                if (j != 1)
                {
                    productIDList += ",";
                }

                productIDList += rsProduct.Rows[i]["ProductID"].ToString();
            }

            sql = sql + "\r\n AND kds.ProductID IN(" + productIDList + ")";
        }

        sql += "\r\n ORDER BY kds.ProductLevelID,kds.ProductID,kds.KDSStep";

        return db.List(sql, conn);
    }
    /// <summary>
    /// Adds each setting's department and group through LEFT JOINs, so the builder can Select by
    /// ProductGroupID. GROUP BY shop, group and step leaves one row per group and step. Where the
    /// server accepts non-aggregated columns, they come from one of the grouped rows, so a group
    /// whose products differ shows only one of their values.
    /// </summary>
    protected DataTable getKDSProductSettingWithGroupData(String shopId, DataTable rsProduct)
    {
        String sql = "";
        String productIDList = "";
        int j = 0;

        sql = "SELECT kds.*,p.ProductDeptID,pd.ProductGroupID";
        sql += "\r\n FROM kds_productsetting AS kds";
        sql += "\r\n LEFT JOIN products AS p ON(kds.ProductID=p.ProductID)";
        sql += "\r\n LEFT JOIN productdept AS pd ON(p.ProductDeptID=pd.ProductDeptID)";
        sql += "\r\n WHERE 1=1";
        if (shopId != "-1" && shopId != "")
        {
            sql = sql + "\r\n AND kds.ProductLevelID = " + shopId;
        }

        if (rsProduct.Rows.Count > 0)
        {
            for (int i = 0; i < rsProduct.Rows.Count; i++)
            {
                j++;

                if (j != 1)
                {
                    productIDList += ",";
                }

                productIDList += rsProduct.Rows[i]["ProductID"].ToString();
            }

            sql = sql + "\r\n AND kds.ProductID IN(" + productIDList + ")";
        }
        sql += "\r\n GROUP BY kds.ProductLevelID,pd.ProductGroupID,kds.KDSStep";
        sql += "\r\n ORDER BY kds.ProductLevelID,pd.ProductGroupID,p.ProductDeptID,kds.ProductID,kds.KDSStep";

        return db.List(sql, conn);
    }

    /// <summary>
    /// Same shape as the group query, but grouped one level finer, by department as well, so each
    /// department and step yields one row.
    /// </summary>
    protected DataTable getKDSProductSettingWithDeptData(String shopId, DataTable rsProduct)
    {
        String sql = "";
        String productIDList = "";
        int j = 0;

        sql = "SELECT kds.*,p.ProductDeptID,pd.ProductGroupID";
        sql += "\r\n FROM kds_productsetting AS kds";
        sql += "\r\n LEFT JOIN products AS p ON(kds.ProductID=p.ProductID)";
        sql += "\r\n LEFT JOIN productdept AS pd ON(p.ProductDeptID=pd.ProductDeptID)";
        sql += "\r\n WHERE 1=1";
        if (shopId != "-1" && shopId != "")
        {
            sql = sql + "\r\n AND kds.ProductLevelID = " + shopId;
        }

        if (rsProduct.Rows.Count > 0)
        {
            for (int i = 0; i < rsProduct.Rows.Count; i++)
            {
                j++;

                if (j != 1)
                {
                    productIDList += ",";
                }

                productIDList += rsProduct.Rows[i]["ProductID"].ToString();
            }

            sql = sql + "\r\n AND kds.ProductID IN(" + productIDList + ")";
        }
        sql += "\r\n GROUP BY kds.ProductLevelID,pd.ProductGroupID,p.ProductDeptID,kds.KDSStep";
        sql += "\r\n ORDER BY kds.ProductLevelID,pd.ProductGroupID,p.ProductDeptID,kds.ProductID,kds.KDSStep";

        return db.List(sql, conn);
    }

    /// <summary>
    /// Renders the group-mode grid. It has a header with six fixed columns, one column per step and
    /// a Summary column. For each shop in rsShop there is a banner row and one editable row per
    /// group, limited to the current page's 150-row window, followed by a pager when there are more
    /// than 150 groups. Input names match what saveData reads, and stored settings are preselected.
    /// </summary>
    protected StringBuilder genKDSProductSettingWithGroupTable(DataTable rsShop, DataTable rsKDS, DataTable rsPrinter, DataTable rsGroup, DataTable rs, int lang, int page, string shopName, int step)
    {
        StringBuilder html = new StringBuilder();
        string value = "No data.";
        string temp;
        string kdsList = "";
        string printerList = "";
        string delay = "";
        string warning = "";
        string critical = "";
        string rowColor = "";
        int showPerPage = 150;
        int totalPage = 0;
        int pageStart = 0;
        int pageEnd = 0;
        // The window is in absolute row numbers: page 1 covers rows 0 to 149 and page 2 covers 150
        // to 299. With one shop and 320 groups, page 3 covers rows 300 to 319.
        int rowStart = page * showPerPage - showPerPage;
        int rowEnd = page * showPerPage;
        int rowIndex = 0;
        bool isMatch = false;
        DataRow[] tempRow = null;
        property.getProperty(db, conn);

        // The ceiling of groups divided by 150, based on the group count alone. For 320 groups,
        // the division gives 2 and the remainder check raises it to 3.
        totalPage = rsGroup.Rows.Count / showPerPage;

        if (rsGroup.Rows.Count % showPerPage != 0)
        {
            totalPage++;
        }

        if (lang == 2)
        {
            value = "ไม่มีข้อมูล";         
        }

        // The default option lists are built once. "No KDS" with value 0 comes first, so an
        // untouched dropdown posts 0 and saveData skips that step. The printer list has no empty
        // entry, so an untouched printer dropdown posts the first printer's ID.
        kdsList += "<option value='0'>No KDS</option>";

        for (int i = 0; i < rsKDS.Rows.Count; i++)
        {
            kdsList += "<option value='" + rsKDS.Rows[i]["KDSID"].ToString() + "'>" + HttpUtility.HtmlEncode(rsKDS.Rows[i]["ComputerName"].ToString()) + "</option>";
        }

        for (int i = 0; i < rsPrinter.Rows.Count; i++)
        {
            printerList += "<option value='" + rsPrinter.Rows[i]["PrinterID"].ToString() + "'>" + HttpUtility.HtmlEncode(rsPrinter.Rows[i]["PrinterName"].ToString()) + "</option>";
        }

        html.Append("<table>");

        if (lang == 2)
        {
            html.Append("<tr class='smallTdHeader' style='min-width: 800px; color: White; background-color: #507093;font-weight: bold; height: 40px;'>");
            html.Append("<th align='center' style='min-width: 40px;'>#</th>");
            html.Append("<th align='center' style='min-width: 80px;'>รหัสกลุ่ม</th>");
            html.Append("<th align='center' style='min-width: 180px;'>ชื่อกลุ่มสินค้า</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Delay Time(Min.)</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Warning Time(Min.)</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Critical Time(Min.)</th>");
            for (int i = 1; i <= step; i++)
            {
                html.Append("<th align='center' style='min-width: 100px;'>Step " + i + "</th>");
            }
            html.Append("<th align='center' style='min-width: 100px;'>Summary</th>");
            html.Append("</tr>");
        }
        else
        {
            html.Append("<tr class='smallTdHeader' style='min-width: 800px; color: White; background-color: #507093;font-weight: bold; height: 40px;'>");
            html.Append("<th align='center' style='min-width: 40px;'>#</th>");
            html.Append("<th align='center' style='min-width: 80px;'>Group Code</th>");
            html.Append("<th align='center' style='min-width: 180px;'>Product Group Name</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Delay Time(Min.)</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Warning Time(Min.)</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Critical Time(Min.)</th>");
            for (int i = 1; i <= step; i++)
            {
                html.Append("<th align='center' style='min-width: 100px;'>Step " + i + "</th>");
            }
            html.Append("<th align='center' style='min-width: 100px;'>Summary</th>");
            html.Append("</tr>");
        }

        if (rsGroup.Rows.Count == 0)
        {
            html.Append("<tr style='min-width:980px;height: 23px;'>");
            // colspan 7 + step spans #, code, name, the three time columns, each step and Summary;
            // for 4 steps that is 11 columns.
            html.Append("<td colspan='" + ( 7 + step ) + "' align='center'>" + value + "</td>");
            html.Append("</tr>");
        }
        else
        {
            for (int i = 0; i < rsShop.Rows.Count; i++)
            {
                if (rowIndex >= rowStart && rowIndex < rowEnd)
                {
                    // The shop banner is written only if the shop's first row index falls inside
                    // the page window.
                    html.Append("<tr style='min-width:980px;height: 23px; color: White; background-color: #507093;'>");
                    html.Append("<td colspan='" + (7 + step) + "' align='left'>Shop : " + HttpUtility.HtmlEncode(rsShop.Rows[i]["ProductLevelCode"].ToString()) + " " + HttpUtility.HtmlEncode(rsShop.Rows[i]["ProductLevelName"].ToString()) + "</td>");
                    html.Append("</tr>");
                }

                for (int j = 0; j < rsGroup.Rows.Count; j++)
                {
                    // Even indexes (the first, third and so on) get the light blue background. j
                    // restarts at 0 for each shop, so each shop's first row is blue.
                    if (j % 2 != 0)
                    {
                        rowColor = "";
                    }
                    else
                    {
                        rowColor = "style='background-color:#ADD8E6;'";
                    }

                    if (rowIndex >= rowStart && rowIndex < rowEnd)
                    {
                        // A DataTable.Select filter such as "ProductLevelID = 3 AND ProductGroupID
                        // = 12". The first match supplies the delay, warning and critical values
                        // shown in the boxes, passed through decimal for display.
                        temp = "ProductLevelID = " + rsShop.Rows[i]["ProductLevelID"].ToString();
                        temp += " AND ProductGroupID = " + rsGroup.Rows[j]["ProductGroupID"].ToString();
                        tempRow = rs.Select(temp);

                        // GetUpperBound(0) is Length - 1, so >= 0 means at least one matching
                        // setting; without one, the boxes start blank.
                        if (tempRow.GetUpperBound(0) >= 0)
                        {
                            delay = Convert.ToDecimal(tempRow[0]["DelayMinute"]).ToString();
                            warning = Convert.ToDecimal(tempRow[0]["WarningTime"]).ToString();
                            critical = Convert.ToDecimal(tempRow[0]["CriticalTime"]).ToString();
                        }
                        else
                        {
                            delay = "";
                            warning = "";
                            critical = "";
                        }

                        html.Append("<tr " + rowColor + ">");
                        html.Append("<td align='center' valign='top'>" + ( j + 1 )+ "</td>");

                        html.Append("<td align='left' valign='top'>" + HttpUtility.HtmlEncode(rsGroup.Rows[j]["ProductGroupCode"].ToString()) + "</td>");
                        html.Append("<td align='left' valign='top'>" + HttpUtility.HtmlEncode(rsGroup.Rows[j]["ProductGroupName"].ToString()) + "</td>");

                        // The hidden hdRowID sits in the delay cell, so each rendered row posts
                        // exactly one "shop_group" pair such as "3_12". saveData pairs it by
                        // position with txtDelay, txtWarning, txtCritical and the step fields.
                        html.Append("<td align='center' valign='top'><input type='text' id='txtDelay' name='txtDelay' style='width:40px;' value='" + delay + "' /><input type='hidden' id='hdRowID' name='hdRowID' value='" + rsShop.Rows[i]["ProductLevelID"].ToString() + "_" + rsGroup.Rows[j]["ProductGroupID"].ToString() + "' /></td>");

                        html.Append("<td align='center' valign='top'><input type='text' id='txtWarning' name='txtWarning' style='width:40px;' value='" + warning + "' /></td>");

                        html.Append("<td align='center' valign='top'><input type='text' id='txtCritical' name='txtCritical' style='width:40px;' value='" + critical + "' /></td>");

                        // Rows with stored settings get dropdowns with the saved choices
                        // preselected. Rows with no setting fall to the else branch and get the
                        // default lists.
                        if (tempRow.GetUpperBound(0) >= 0)
                        {
                            temp = "ProductLevelID = " + rsShop.Rows[i]["ProductLevelID"].ToString();
                            temp += " AND ProductGroupID = " + rsGroup.Rows[j]["ProductGroupID"].ToString();
                            // 99 and 100 are the summary markers written by saveData. Excluding
                            // them leaves only numbered steps for the per-step cells.
                            temp += " AND KDSStep <> 99";
                            temp += " AND KDSStep <> 100";
                            tempRow = rs.Select(temp);

                            if (tempRow.GetUpperBound(0) >= 0)
                            {
                                // For each step column k, the loop looks for a stored row with
                                // KDSStep k. A hit renders dropdowns with that row's KDS and
                                // printer marked selected, and a miss renders the default lists.
                                // Either way each row gets exactly one cell per step, named kds_k
                                // and printer_k.
                                for (int k = 1; k <= step; k++)
                                {
                                    isMatch = false;
                                    for (int L = 0; L < tempRow.Length; L++)
                                    {
                                        if (k == Convert.ToInt32(tempRow[L]["KDSStep"]))
                                        {
                                            html.Append("<td align='left' valign='top'>");
                                            // The name uses the stored KDSStep, which equals k at
                                            // this point, so it lines up with the kds_k names of
                                            // the default cells.
                                            html.Append("<select name='kds_" + tempRow[L]["KDSStep"].ToString() + "' style='width:100px;'>");
                                            html.Append("<option value='0'>No KDS</option>");

                                            for (int m = 0; m < rsKDS.Rows.Count; m++)
                                            {
                                                temp = "";
                                                if (tempRow[L]["KDSID"].ToString() == rsKDS.Rows[m]["KDSID"].ToString())
                                                {
                                                    temp = "selected";
                                                }

                                                html.Append("<option value='" + rsKDS.Rows[m]["KDSID"].ToString() + "' " + temp + ">" + HttpUtility.HtmlEncode(rsKDS.Rows[m]["ComputerName"].ToString()) + "</option>");
                                            }

                                            html.Append("</select><br />");

                                            html.Append("<select name='printer_" + tempRow[L]["KDSStep"].ToString() + "' style='width:100px;'>");

                                            for (int m = 0; m < rsPrinter.Rows.Count; m++)
                                            {
                                                temp = "";
                                                if (tempRow[L]["PrinterID"].ToString() == rsPrinter.Rows[m]["PrinterID"].ToString())
                                                {
                                                    temp = "selected";
                                                }

                                                html.Append("<option value='" + rsPrinter.Rows[m]["PrinterID"].ToString() + "' " + temp + ">" + HttpUtility.HtmlEncode(rsPrinter.Rows[m]["PrinterName"].ToString()) + "</option>");
                                            }

                                            html.Append("</select><br />");

                                            html.Append("</td>");

                                            isMatch = true;

                                            break;
                                        }
                                    }

                                    if (isMatch == false)
                                    {
                                        html.Append("<td align='left' valign='top'>");
                                        html.Append("<select name='kds_" + k + "' style='width:100px;'>" + kdsList + "</select><br />");
                                        html.Append("<select name='printer_" + k + "' style='width:100px;'>" + printerList + "</select><br />");
                                        html.Append("</td>");
                                    }
                                }
                            }
                            else
                            {
                                // Settings exist for the group but none has a numbered step (only
                                // a summary row), so every step cell gets the default lists.
                                for (int k = 1; k <= step; k++)
                                {
                                    html.Append("<td align='left' valign='top'>");
                                    html.Append("<select name='kds_" + k + "' style='width:100px;'>" + kdsList + "</select><br />");
                                    html.Append("<select name='printer_" + k + "' style='width:100px;'>" + printerList + "</select><br />");
                                    html.Append("</td>");
                                }
                            }

                            // The summary cell preselects the first stored 99 or 100 row. The
                            // group grid writes exactly one summary cell per row whether or not
                            // such a row exists.
                            temp = "ProductLevelID = " + rsShop.Rows[i]["ProductLevelID"].ToString();
                            temp += " AND ProductGroupID = " + rsGroup.Rows[j]["ProductGroupID"].ToString();
                            temp += " AND (KDSStep = 99";
                            temp += " OR KDSStep = 100)";
                            tempRow = rs.Select(temp);

                            if (tempRow.GetUpperBound(0) >= 0)
                            {
                                html.Append("<td align='left' valign='top'>");
                                html.Append("<select name='kds_summary' style='width:100px;'>");
                                html.Append("<option value='0'>No KDS</option>");

                                for (int m = 0; m < rsKDS.Rows.Count; m++)
                                {
                                    temp = "";
                                    if (tempRow[0]["KDSID"].ToString() == rsKDS.Rows[m]["KDSID"].ToString())
                                    {
                                        temp = "selected";
                                    }

                                    html.Append("<option value='" + rsKDS.Rows[m]["KDSID"].ToString() + "' " + temp + ">" + HttpUtility.HtmlEncode(rsKDS.Rows[m]["ComputerName"].ToString()) + "</option>");
                                }

                                html.Append("</select><br />");

                                html.Append("<select name='printer_summary' style='width:100px;'>");

                                for (int m = 0; m < rsPrinter.Rows.Count; m++)
                                {
                                    temp = "";
                                    if (tempRow[0]["PrinterID"].ToString() == rsPrinter.Rows[m]["PrinterID"].ToString())
                                    {
                                        temp = "selected";
                                    }

                                    html.Append("<option value='" + rsPrinter.Rows[m]["PrinterID"].ToString() + "' " + temp + ">" + HttpUtility.HtmlEncode(rsPrinter.Rows[m]["PrinterName"].ToString()) + "</option>");
                                }

                                html.Append("</select><br />");

                                html.Append("</td>");
                            }
                            else
                            {
                                html.Append("<td align='left' valign='top'>");
                                html.Append("<select name='kds_summary' style='width:100px;'>" + kdsList + "</select><br />");
                                html.Append("<select name='printer_summary' style='width:100px;'>" + printerList + "</select><br />");
                                html.Append("</td>");
                            }
                        }
                        else
                        {
                            // Rows with no stored settings at all get default step and summary
                            // cells.
                            if (rowIndex >= rowStart && rowIndex < rowEnd)
                            {
                                for (int k = 1; k <= step; k++)
                                {
                                    html.Append("<td align='left' valign='top'>");
                                    html.Append("<select name='kds_" + k + "' style='width:100px;'>" + kdsList + "</select><br />");
                                    html.Append("<select name='printer_" + k + "' style='width:100px;'>" + printerList + "</select><br />");
                                    html.Append("</td>");
                                }

                                html.Append("<td align='left' valign='top'>");
                                html.Append("<select name='kds_summary' style='width:100px;'>" + kdsList + "</select><br />");
                                html.Append("<select name='printer_summary' style='width:100px;'>" + printerList + "</select><br />");
                                html.Append("</td>");
                            }
                        }

                        html.Append("</tr>");
                    }

                    // Incremented for every group of every shop, rendered or not, so the page
                    // window counts the skipped rows too.
                    rowIndex++;
                }
            }

            // Shown only when there are more than 150 groups. The visible block holds five page
            // numbers: for page 7, 7 % 5 = 2, so pageStart = 6 and pageEnd = 10; for page 5,
            // pageStart = 1 and pageEnd = 5.
            if (rsGroup.Rows.Count > showPerPage)
            {
                if (page % 5 != 0)
                {
                    pageStart = 5 * (page / 5) + 1;
                    pageEnd = 5 * (page / 5) + 5;
                }
                else
                {
                    pageStart = page - 5 + 1;
                    pageEnd = page;
                }
                html.Append("<tr><td align='right' colspan='" + (7 + step) + "'>");
                for (int i = 1; i <= totalPage; i++)
                {
                    // "first" and "..." (to the previous block) come before a block that does not
                    // start at 1, and "..." and "last" follow a block that does not end at
                    // totalPage. Each link is a GET to ?page=N, which Page_Load's restore path
                    // handles.
                    if (i > 5 && i == pageStart)
                    {
                        html.Append("<a href='settingKDS.aspx?page=" + 1 + "' onClick='submitForm();'>first </a>");
                        html.Append("<a href='settingKDS.aspx?page=" + (pageStart - 1) + "' onClick='submitForm();'>... </a>");
                    }

                    if (i >= pageStart && i <= pageEnd)
                    {
                        if (i != page)
                        {
                            html.Append("<a href='settingKDS.aspx?page=" + i + "' onClick='submitForm();'>" + i + "</a>");
                        }
                        else
                        {
                            // The current page is written as plain text rather than a link.
                            html.Append(i);
                        }
                    }

                    if (i == pageEnd && i != totalPage)
                    {
                        html.Append("<a href='settingKDS.aspx?page=" + (pageEnd + 1) + "' onClick='submitForm();'> ...</a>");
                        html.Append("<a href='settingKDS.aspx?page=" + totalPage + "' onClick='submitForm();'> last</a>");
                    }

                    if (i != totalPage)
                    {
                        html.Append(" ");
                    }
                }

                html.Append("</td></tr>");
            }
        }

        html.Append("</table>");

        return html;
    }

    /// <summary>
    /// Dept-mode grid, built like the group grid but with one row per department in rsDept. hdRowID
    /// holds "shop_department", and settings are matched on ProductDeptID.
    /// </summary>
    protected StringBuilder genKDSProductSettingWithDeptTable(DataTable rsShop, DataTable rsKDS, DataTable rsPrinter, DataTable rsDept, DataTable rs, int lang, int page, string shopName, int step)
    {
        StringBuilder html = new StringBuilder();
        string value = "No data.";
        string temp;
        string kdsList = "";
        string printerList = "";
        string delay = "";
        string warning = "";
        string critical = "";
        string rowColor = "";
        int showPerPage = 150;
        int totalPage = 0;
        int pageStart = 0;
        int pageEnd = 0;
        int rowStart = page * showPerPage - showPerPage;
        int rowEnd = page * showPerPage;
        int rowIndex = 0;
        bool isMatch = false;
        DataRow[] tempRow = null;
        property.getProperty(db, conn);

        // Page count comes from the department count: 151 departments give 1 and then 2 after the
        // remainder check.
        totalPage = rsDept.Rows.Count / showPerPage;

        if (rsDept.Rows.Count % showPerPage != 0)
        {
            totalPage++;
        }

        if (lang == 2)
        {
            value = "ไม่มีข้อมูล";
        }

        kdsList += "<option value='0'>No KDS</option>";

        for (int i = 0; i < rsKDS.Rows.Count; i++)
        {
            kdsList += "<option value='" + rsKDS.Rows[i]["KDSID"].ToString() + "'>" + HttpUtility.HtmlEncode(rsKDS.Rows[i]["ComputerName"].ToString()) + "</option>";
        }

        for (int i = 0; i < rsPrinter.Rows.Count; i++)
        {
            printerList += "<option value='" + rsPrinter.Rows[i]["PrinterID"].ToString() + "'>" + HttpUtility.HtmlEncode(rsPrinter.Rows[i]["PrinterName"].ToString()) + "</option>";
        }

        html.Append("<table>");

        if (lang == 2)
        {
            html.Append("<tr class='smallTdHeader' style='min-width: 800px; color: White; background-color: #507093;font-weight: bold; height: 40px;'>");
            html.Append("<th align='center' style='min-width: 40px;'>#</th>");
            html.Append("<th align='center' style='min-width: 80px;'>รหัสหมวด</th>");
            html.Append("<th align='center' style='min-width: 180px;'>ชื่อหมวดสินค้า</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Delay Time(Min.)</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Warning Time(Min.)</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Critical Time(Min.)</th>");
            for (int i = 1; i <= step; i++)
            {
                html.Append("<th align='center' style='min-width: 100px;'>Step " + i + "</th>");
            }
            html.Append("<th align='center' style='min-width: 100px;'>Summary</th>");
            html.Append("</tr>");
        }
        else
        {
            html.Append("<tr class='smallTdHeader' style='min-width: 800px; color: White; background-color: #507093;font-weight: bold; height: 40px;'>");
            html.Append("<th align='center' style='min-width: 40px;'>#</th>");
            html.Append("<th align='center' style='min-width: 80px;'>Dept Code</th>");
            html.Append("<th align='center' style='min-width: 180px;'>Product Dept Name</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Delay Time(Min.)</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Warning Time(Min.)</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Critical Time(Min.)</th>");
            for (int i = 1; i <= step; i++)
            {
                html.Append("<th align='center' style='min-width: 100px;'>Step " + i + "</th>");
            }
            html.Append("<th align='center' style='min-width: 100px;'>Summary</th>");
            html.Append("</tr>");
        }

        if (rsDept.Rows.Count == 0)
        {
            html.Append("<tr style='min-width:980px;height: 23px;'>");
            html.Append("<td colspan='" + (7 + step) + "' align='center'>" + value + "</td>");
            html.Append("</tr>");
        }
        else
        {
            for (int i = 0; i < rsShop.Rows.Count; i++)
            {
                if (rowIndex >= rowStart && rowIndex < rowEnd)
                {
                    html.Append("<tr style='min-width:980px;height: 23px; color: White; background-color: #507093;'>");
                    html.Append("<td colspan='" + (7 + step) + "' align='left'>Shop : " + HttpUtility.HtmlEncode(rsShop.Rows[i]["ProductLevelCode"].ToString()) + " " + HttpUtility.HtmlEncode(rsShop.Rows[i]["ProductLevelName"].ToString()) + "</td>");
                    html.Append("</tr>");
                }

                for (int j = 0; j < rsDept.Rows.Count; j++)
                {
                    if (j % 2 != 0)
                    {
                        rowColor = "";
                    }
                    else
                    {
                        rowColor = "style='background-color:#ADD8E6;'";
                    }

                    if (rowIndex >= rowStart && rowIndex < rowEnd)
                    {
                        // The filter matches on ProductDeptID, which the dept-mode query adds to
                        // each setting through its join.
                        temp = "ProductLevelID = " + rsShop.Rows[i]["ProductLevelID"].ToString();
                        temp += " AND ProductDeptID = " + rsDept.Rows[j]["ProductDeptID"].ToString();
                        tempRow = rs.Select(temp);

                        if (tempRow.GetUpperBound(0) >= 0)
                        {
                            delay = Convert.ToDecimal(tempRow[0]["DelayMinute"]).ToString();
                            warning = Convert.ToDecimal(tempRow[0]["WarningTime"]).ToString();
                            critical = Convert.ToDecimal(tempRow[0]["CriticalTime"]).ToString();
                        }
                        else
                        {
                            delay = "";
                            warning = "";
                            critical = "";
                        }

                        html.Append("<tr " + rowColor + ">");
                        html.Append("<td align='center' valign='top'>" + (j + 1) + "</td>");

                        html.Append("<td align='left' valign='top'>" + HttpUtility.HtmlEncode(rsDept.Rows[j]["ProductDeptCode"].ToString()) + "</td>");
                        html.Append("<td align='left' valign='top'>" + HttpUtility.HtmlEncode(rsDept.Rows[j]["ProductDeptName"].ToString()) + "</td>");

                        // hdRowID carries "shop_department", which saveData expands to the
                        // department's products when pageUpdateType is "1".
                        html.Append("<td align='center' valign='top'><input type='text' id='txtDelay' name='txtDelay' style='width:40px;' value='" + delay + "' /><input type='hidden' id='hdRowID' name='hdRowID' value='" + rsShop.Rows[i]["ProductLevelID"].ToString() + "_" + rsDept.Rows[j]["ProductDeptID"].ToString() + "' /></td>");

                        html.Append("<td align='center' valign='top'><input type='text' id='txtWarning' name='txtWarning' style='width:40px;' value='" + warning + "' /></td>");

                        html.Append("<td align='center' valign='top'><input type='text' id='txtCritical' name='txtCritical' style='width:40px;' value='" + critical + "' /></td>");

                        if (tempRow.GetUpperBound(0) >= 0)
                        {
                            temp = "ProductLevelID = " + rsShop.Rows[i]["ProductLevelID"].ToString();
                            temp += " AND ProductDeptID = " + rsDept.Rows[j]["ProductDeptID"].ToString();
                            temp += " AND KDSStep <> 99";
                            temp += " AND KDSStep <> 100";
                            // Numbered steps only; the summary markers are looked up separately
                            // below.
                            tempRow = rs.Select(temp);

                            if (tempRow.GetUpperBound(0) >= 0)
                            {
                                for (int k = 1; k <= step; k++)
                                {
                                    isMatch = false;
                                    for (int L = 0; L < tempRow.Length; L++)
                                    {
                                        if (k == Convert.ToInt32(tempRow[L]["KDSStep"]))
                                        {
                                            html.Append("<td align='left' valign='top'>");
                                            html.Append("<select name='kds_" + tempRow[L]["KDSStep"].ToString() + "' style='width:100px;'>");
                                            html.Append("<option value='0'>No KDS</option>");

                                            for (int m = 0; m < rsKDS.Rows.Count; m++)
                                            {
                                                temp = "";
                                                if (tempRow[L]["KDSID"].ToString() == rsKDS.Rows[m]["KDSID"].ToString())
                                                {
                                                    temp = "selected";
                                                }

                                                html.Append("<option value='" + rsKDS.Rows[m]["KDSID"].ToString() + "' " + temp + ">" + HttpUtility.HtmlEncode(rsKDS.Rows[m]["ComputerName"].ToString()) + "</option>");
                                            }

                                            html.Append("</select><br />");

                                            html.Append("<select name='printer_" + tempRow[L]["KDSStep"].ToString() + "' style='width:100px;'>");

                                            for (int m = 0; m < rsPrinter.Rows.Count; m++)
                                            {
                                                temp = "";
                                                if (tempRow[L]["PrinterID"].ToString() == rsPrinter.Rows[m]["PrinterID"].ToString())
                                                {
                                                    temp = "selected";
                                                }

                                                html.Append("<option value='" + rsPrinter.Rows[m]["PrinterID"].ToString() + "' " + temp + ">" + HttpUtility.HtmlEncode(rsPrinter.Rows[m]["PrinterName"].ToString()) + "</option>");
                                            }

                                            html.Append("</select><br />");

                                            html.Append("</td>");

                                            isMatch = true;

                                            break;
                                        }
                                    }

                                    if (isMatch == false)
                                    {
                                        html.Append("<td align='left' valign='top'>");
                                        html.Append("<select name='kds_" + k + "' style='width:100px;'>" + kdsList + "</select><br />");
                                        html.Append("<select name='printer_" + k + "' style='width:100px;'>" + printerList + "</select><br />");
                                        html.Append("</td>");
                                    }
                                }
                            }
                            else
                            {
                                for (int k = 1; k <= step; k++)
                                {
                                    html.Append("<td align='left' valign='top'>");
                                    html.Append("<select name='kds_" + k + "' style='width:100px;'>" + kdsList + "</select><br />");
                                    html.Append("<select name='printer_" + k + "' style='width:100px;'>" + printerList + "</select><br />");
                                    html.Append("</td>");
                                }
                            }

                            // As in the group grid, one summary cell is written per row,
                            // preselected from the first stored 99 or 100 row.
                            temp = "ProductLevelID = " + rsShop.Rows[i]["ProductLevelID"].ToString();
                            temp += " AND ProductDeptID = " + rsDept.Rows[j]["ProductDeptID"].ToString();
                            temp += " AND (KDSStep = 99";
                            temp += " OR KDSStep = 100)";
                            tempRow = rs.Select(temp);

                            if (tempRow.GetUpperBound(0) >= 0)
                            {
                                html.Append("<td align='left' valign='top'>");
                                html.Append("<select name='kds_summary' style='width:100px;'>");
                                html.Append("<option value='0'>No KDS</option>");

                                for (int m = 0; m < rsKDS.Rows.Count; m++)
                                {
                                    temp = "";
                                    if (tempRow[0]["KDSID"].ToString() == rsKDS.Rows[m]["KDSID"].ToString())
                                    {
                                        temp = "selected";
                                    }

                                    html.Append("<option value='" + rsKDS.Rows[m]["KDSID"].ToString() + "' " + temp + ">" + HttpUtility.HtmlEncode(rsKDS.Rows[m]["ComputerName"].ToString()) + "</option>");
                                }

                                html.Append("</select><br />");

                                html.Append("<select name='printer_summary' style='width:100px;'>");

                                for (int m = 0; m < rsPrinter.Rows.Count; m++)
                                {
                                    temp = "";
                                    if (tempRow[0]["PrinterID"].ToString() == rsPrinter.Rows[m]["PrinterID"].ToString())
                                    {
                                        temp = "selected";
                                    }

                                    html.Append("<option value='" + rsPrinter.Rows[m]["PrinterID"].ToString() + "' " + temp + ">" + HttpUtility.HtmlEncode(rsPrinter.Rows[m]["PrinterName"].ToString()) + "</option>");
                                }

                                html.Append("</select><br />");

                                html.Append("</td>");
                            }
                            else
                            {
                                html.Append("<td align='left' valign='top'>");
                                html.Append("<select name='kds_summary' style='width:100px;'>" + kdsList + "</select><br />");
                                html.Append("<select name='printer_summary' style='width:100px;'>" + printerList + "</select><br />");
                                html.Append("</td>");
                            }
                        }
                        else
                        {
                            if (rowIndex >= rowStart && rowIndex < rowEnd)
                            {
                                for (int k = 1; k <= step; k++)
                                {
                                    html.Append("<td align='left' valign='top'>");
                                    html.Append("<select name='kds_" + k + "' style='width:100px;'>" + kdsList + "</select><br />");
                                    html.Append("<select name='printer_" + k + "' style='width:100px;'>" + printerList + "</select><br />");
                                    html.Append("</td>");
                                }

                                html.Append("<td align='left' valign='top'>");
                                html.Append("<select name='kds_summary' style='width:100px;'>" + kdsList + "</select><br />");
                                html.Append("<select name='printer_summary' style='width:100px;'>" + printerList + "</select><br />");
                                html.Append("</td>");
                            }
                        }

                        html.Append("</tr>");
                    }

                    rowIndex++;
                }
            }

            // Same five-page pager, driven by the department count.
            if (rsDept.Rows.Count > showPerPage)
            {
                if (page % 5 != 0)
                {
                    pageStart = 5 * (page / 5) + 1;
                    pageEnd = 5 * (page / 5) + 5;
                }
                else
                {
                    pageStart = page - 5 + 1;
                    pageEnd = page;
                }
                html.Append("<tr><td align='right' colspan='" + (7 + step) + "'>");
                for (int i = 1; i <= totalPage; i++)
                {
                    if (i > 5 && i == pageStart)
                    {
                        html.Append("<a href='settingKDS.aspx?page=" + 1 + "' onClick='submitForm();'>first </a>");
                        html.Append("<a href='settingKDS.aspx?page=" + (pageStart - 1) + "' onClick='submitForm();'>... </a>");
                    }

                    if (i >= pageStart && i <= pageEnd)
                    {
                        if (i != page)
                        {
                            html.Append("<a href='settingKDS.aspx?page=" + i + "' onClick='submitForm();'>" + i + "</a>");
                        }
                        else
                        {
                            html.Append(i);
                        }
                    }

                    if (i == pageEnd && i != totalPage)
                    {
                        html.Append("<a href='settingKDS.aspx?page=" + (pageEnd + 1) + "' onClick='submitForm();'> ...</a>");
                        html.Append("<a href='settingKDS.aspx?page=" + totalPage + "' onClick='submitForm();'> last</a>");
                    }

                    if (i != totalPage)
                    {
                        html.Append(" ");
                    }
                }

                html.Append("</td></tr>");
            }
        }

        html.Append("</table>");

        return html;
    }

    /// <summary>
    /// Product-mode grid: one row per product in rsProduct, with hdRowID holding "shop_product" and
    /// settings matched on ProductID. The header, page window, step cells and pager follow the
    /// group grid.
    /// </summary>
    protected StringBuilder genKDSProductSettingTable(DataTable rsShop, DataTable rsKDS, DataTable rsPrinter, DataTable rsProduct, DataTable rs, int lang, int page, string shopName, int step)
    {
        StringBuilder html = new StringBuilder();
        string value = "No data.";
        string temp;
        string kdsList = "";
        string printerList = "";
        string delay = "";
        string warning = "";
        string critical = "";
        string rowColor = "";
        int showPerPage = 150;
        int totalPage = 0;
        int pageStart = 0;
        int pageEnd = 0;
        int rowStart = page * showPerPage - showPerPage;
        int rowEnd = page * showPerPage;
        int rowIndex = 0;
        bool isMatch = false;
        DataRow[] tempRow = null;
        property.getProperty(db, conn);
        
        // The page count comes from the product count, so 300 products give exactly 2 pages with
        // no remainder.
        totalPage = rsProduct.Rows.Count / showPerPage;

        if (rsProduct.Rows.Count % showPerPage != 0)
        {
            totalPage++;
        }

        if (lang == 2)
        {
            value = "ไม่มีข้อมูล";
        }

        kdsList += "<option value='0'>No KDS</option>";

        for (int i = 0; i < rsKDS.Rows.Count; i++)
        {
            kdsList += "<option value='" + rsKDS.Rows[i]["KDSID"].ToString() + "'>" + HttpUtility.HtmlEncode(rsKDS.Rows[i]["ComputerName"].ToString()) + "</option>";
        }

        for (int i = 0; i < rsPrinter.Rows.Count; i++)
        {
            printerList += "<option value='" + rsPrinter.Rows[i]["PrinterID"].ToString() + "'>" + HttpUtility.HtmlEncode(rsPrinter.Rows[i]["PrinterName"].ToString()) + "</option>";
        }

        html.Append("<table>");

        if (lang == 2)
        {
            html.Append("<tr class='smallTdHeader' style='min-width: 800px; color: White; background-color: #507093;font-weight: bold; height: 40px;'>");
            html.Append("<th align='center' style='min-width: 40px;'>#</th>");
            html.Append("<th align='center' style='min-width: 80px;'>รหัส</th>");
            html.Append("<th align='center' style='min-width: 180px;'>ชื่อสินค้า</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Delay Time(Min.)</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Warning Time(Min.)</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Critical Time(Min.)</th>");
            for (int i = 1; i <= step; i++)
            {
                html.Append("<th align='center' style='min-width: 100px;'>Step " + i + "</th>");
            }
            html.Append("<th align='center' style='min-width: 100px;'>Summary</th>");
            html.Append("</tr>");
        }
        else
        {
            html.Append("<tr class='smallTdHeader' style='min-width: 800px; color: White; background-color: #507093;font-weight: bold; height: 40px;'>");
            html.Append("<th align='center' style='min-width: 40px;'>#</th>");
            html.Append("<th align='center' style='min-width: 80px;'>Code</th>");
            html.Append("<th align='center' style='min-width: 180px;'>Product Name</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Delay Time(Min.)</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Warning Time(Min.)</th>");
            html.Append("<th align='center' style='min-width: 40px;'>Critical Time(Min.)</th>");
            for (int i = 1; i <= step; i++)
            {
                html.Append("<th align='center' style='min-width: 100px;'>Step " + i + "</th>");
            }
            html.Append("<th align='center' style='min-width: 100px;'>Summary</th>");
            html.Append("</tr>");
        }

        if (rsProduct.Rows.Count == 0)
        {
            html.Append("<tr style='min-width:980px;height: 23px;'>");
            html.Append("<td colspan='" + (7 + step) + "' align='center'>" + value + "</td>");
            html.Append("</tr>");
        }
        else
        {
            for (int i = 0; i < rsShop.Rows.Count; i++)
            {
                if (rowIndex >= rowStart && rowIndex < rowEnd)
                {
                    html.Append("<tr style='min-width:980px;height: 23px; color: White; background-color: #507093;'>");
                    html.Append("<td colspan='" + (7 + step) + "' align='left'>Shop : " + HttpUtility.HtmlEncode(rsShop.Rows[i]["ProductLevelCode"].ToString()) + " " + HttpUtility.HtmlEncode(rsShop.Rows[i]["ProductLevelName"].ToString()) + "</td>");
                    html.Append("</tr>");
                }

                for (int j = 0; j < rsProduct.Rows.Count; j++)
                {
                    if (j % 2 != 0)
                    {
                        rowColor = "";
                    }
                    else
                    {
                        rowColor = "style='background-color:#ADD8E6;'";
                    }

                    if (rowIndex >= rowStart && rowIndex < rowEnd)
                    {
                        // The filter matches on ProductID directly, since product-mode settings
                        // are not grouped.
                        temp = "ProductLevelID = " + rsShop.Rows[i]["ProductLevelID"].ToString();
                        temp += " AND ProductID = " + rsProduct.Rows[j]["ProductID"].ToString();
                        tempRow = rs.Select(temp);

                        if (tempRow.GetUpperBound(0) >= 0)
                        {
                            delay = Convert.ToDecimal(tempRow[0]["DelayMinute"]).ToString();
                            warning = Convert.ToDecimal(tempRow[0]["WarningTime"]).ToString();
                            critical = Convert.ToDecimal(tempRow[0]["CriticalTime"]).ToString();
                        }
                        else
                        {
                            delay = "";
                            warning = "";
                            critical = "";
                        }

                        html.Append("<tr " +rowColor + ">");
                        html.Append("<td align='center' valign='top'>" + (j + 1) + "</td>");

                        html.Append("<td align='left' valign='top'>" + HttpUtility.HtmlEncode(rsProduct.Rows[j]["ProductCode"].ToString()) + "</td>");
                        html.Append("<td align='left' valign='top'>" + HttpUtility.HtmlEncode(rsProduct.Rows[j]["ProductName"].ToString()) + "</td>");

                        // hdRowID carries "shop_product"; in product mode saveData inserts the
                        // item part as ProductID.
                        html.Append("<td align='center' valign='top'><input type='text' id='txtDelay' name='txtDelay' style='width:40px;' value='" + delay + "' /><input type='hidden' id='hdRowID' name='hdRowID' value='" + rsShop.Rows[i]["ProductLevelID"].ToString() + "_" + rsProduct.Rows[j]["ProductID"].ToString() + "' /></td>");

                        html.Append("<td align='center' valign='top'><input type='text' id='txtWarning' name='txtWarning' style='width:40px;' value='" + warning + "' /></td>");

                        html.Append("<td align='center' valign='top'><input type='text' id='txtCritical' name='txtCritical' style='width:40px;' value='" + critical + "' /></td>");

                        if (tempRow.GetUpperBound(0) >= 0)
                        {
                            temp = "ProductLevelID = " + rsShop.Rows[i]["ProductLevelID"].ToString();
                            temp += " AND ProductID = " + rsProduct.Rows[j]["ProductID"].ToString();
                            temp += " AND KDSStep <> 99";
                            temp += " AND KDSStep <> 100";
                            tempRow = rs.Select(temp);

                            if (tempRow.GetUpperBound(0) >= 0)
                            {
                                for (int k = 1; k <= step; k++)
                                {
                                    isMatch = false;
                                    for (int L = 0; L < tempRow.Length; L++)
                                    {
                                        if (k == Convert.ToInt32(tempRow[L]["KDSStep"]))
                                        {
                                            html.Append("<td align='left' valign='top'>");
                                            html.Append("<select name='kds_" + tempRow[L]["KDSStep"].ToString() + "' style='width:100px;'>");
                                            html.Append("<option value='0'>No KDS</option>");

                                            for (int m = 0; m < rsKDS.Rows.Count; m++)
                                            {
                                                temp = "";
                                                if (tempRow[L]["KDSID"].ToString() == rsKDS.Rows[m]["KDSID"].ToString())
                                                {
                                                    temp = "selected";
                                                }

                                                html.Append("<option value='" + rsKDS.Rows[m]["KDSID"].ToString() + "' " + temp + ">" + HttpUtility.HtmlEncode(rsKDS.Rows[m]["ComputerName"].ToString()) + "</option>");
                                            }

                                            html.Append("</select><br />");

                                            html.Append("<select name='printer_" + tempRow[L]["KDSStep"].ToString() + "' style='width:100px;'>");

                                            for (int m = 0; m < rsPrinter.Rows.Count; m++)
                                            {
                                                temp = "";
                                                if (tempRow[L]["PrinterID"].ToString() == rsPrinter.Rows[m]["PrinterID"].ToString())
                                                {
                                                    temp = "selected";
                                                }

                                                html.Append("<option value='" + rsPrinter.Rows[m]["PrinterID"].ToString() + "' " + temp + ">" + HttpUtility.HtmlEncode(rsPrinter.Rows[m]["PrinterName"].ToString()) + "</option>");
                                            }

                                            html.Append("</select><br />");

                                            html.Append("</td>");

                                            isMatch = true;

                                            break;
                                        }
                                    }

                                    if (isMatch == false)
                                    {
                                        html.Append("<td align='left' valign='top'>");
                                        html.Append("<select name='kds_" + k + "' style='width:100px;'>" + kdsList + "</select><br />");
                                        html.Append("<select name='printer_" + k + "' style='width:100px;'>" + printerList + "</select><br />");
                                        html.Append("</td>");
                                    }
                                }
                            }
                            else
                            {
                                for (int k = 1; k <= step; k++)
                                {
                                    html.Append("<td align='left' valign='top'>");
                                    html.Append("<select name='kds_" + k + "' style='width:100px;'>" + kdsList + "</select><br />");
                                    html.Append("<select name='printer_" + k + "' style='width:100px;'>" + printerList + "</select><br />");
                                    html.Append("</td>");
                                }
                            }

                            temp = "ProductLevelID = " + rsShop.Rows[i]["ProductLevelID"].ToString();
                            temp += " AND ProductID = " + rsProduct.Rows[j]["ProductID"].ToString();
                            temp += " AND (KDSStep = 99";
                            temp += " OR KDSStep = 100)";
                            tempRow = rs.Select(temp);

                            if (tempRow.GetUpperBound(0) >= 0)
                            {
                                // Writes one summary cell for each stored 99 or 100 row matching
                                // the product, each preselected from its own row.
                                for (int n = 0; n < tempRow.Length; n++)
                                {
                                    html.Append("<td align='left' valign='top'>");
                                    html.Append("<select name='kds_summary' style='width:100px;'>");
                                    html.Append("<option value='0'>No KDS</option>");

                                    for (int m = 0; m < rsKDS.Rows.Count; m++)
                                    {
                                        temp = "";
                                        if (tempRow[n]["KDSID"].ToString() == rsKDS.Rows[m]["KDSID"].ToString())
                                        {
                                            temp = "selected";
                                        }

                                        html.Append("<option value='" + rsKDS.Rows[m]["KDSID"].ToString() + "' " + temp + ">" + HttpUtility.HtmlEncode(rsKDS.Rows[m]["ComputerName"].ToString()) + "</option>");
                                    }

                                    html.Append("</select><br />");

                                    html.Append("<select name='printer_summary' style='width:100px;'>");

                                    for (int m = 0; m < rsPrinter.Rows.Count; m++)
                                    {
                                        temp = "";
                                        if (tempRow[n]["PrinterID"].ToString() == rsPrinter.Rows[m]["PrinterID"].ToString())
                                        {
                                            temp = "selected";
                                        }

                                        html.Append("<option value='" + rsPrinter.Rows[m]["PrinterID"].ToString() + "' " + temp + ">" + HttpUtility.HtmlEncode(rsPrinter.Rows[m]["PrinterName"].ToString()) + "</option>");
                                    }

                                    html.Append("</select><br />");

                                    html.Append("</td>");
                                }
                            }
                            else
                            {
                                html.Append("<td align='left' valign='top'>");
                                html.Append("<select name='kds_summary' style='width:100px;'>" + kdsList + "</select><br />");
                                html.Append("<select name='printer_summary' style='width:100px;'>" + printerList + "</select><br />");
                                html.Append("</td>");
                            }
                        }
                        else
                        {
                            if (rowIndex >= rowStart && rowIndex < rowEnd)
                            {
                                for (int k = 1; k <= step; k++)
                                {
                                    html.Append("<td align='left' valign='top'>");
                                    html.Append("<select name='kds_" + k + "' style='width:100px;'>" + kdsList + "</select><br />");
                                    html.Append("<select name='printer_" + k + "' style='width:100px;'>" + printerList + "</select><br />");
                                    html.Append("</td>");
                                }

                                html.Append("<td align='left' valign='top'>");
                                html.Append("<select name='kds_summary' style='width:100px;'>" + kdsList + "</select><br />");
                                html.Append("<select name='printer_summary' style='width:100px;'>" + printerList + "</select><br />");
                                html.Append("</td>");
                            }
                        }

                        html.Append("</tr>");
                    }

                    rowIndex++;
                }
            }

            // Same five-page pager, driven by the product count.
            if (rsProduct.Rows.Count > showPerPage)
            {
                if (page % 5 != 0)
                {
                    pageStart = 5 * (page / 5) + 1;
                    pageEnd = 5 * (page / 5) + 5;
                }
                else
                {
                    pageStart = page - 5 + 1;
                    pageEnd = page;
                }
                html.Append("<tr><td align='right' colspan='" + (7 + step) + "'>");
                for (int i = 1; i <= totalPage; i++)
                {
                    if (i > 5 && i == pageStart)
                    {
                        html.Append("<a href='settingKDS.aspx?page=" + 1 + "' onClick='submitForm();'>first </a>");
                        html.Append("<a href='settingKDS.aspx?page=" + (pageStart - 1) + "' onClick='submitForm();'>... </a>");
                    }

                    if (i >= pageStart && i <= pageEnd)
                    {
                        if (i != page)
                        {
                            html.Append("<a href='settingKDS.aspx?page=" + i + "' onClick='submitForm();'>" + i + "</a>");
                        }
                        else
                        {
                            html.Append(i);
                        }
                    }

                    if (i == pageEnd && i != totalPage)
                    {
                        html.Append("<a href='settingKDS.aspx?page=" + (pageEnd + 1) + "' onClick='submitForm();'> ...</a>");
                        html.Append("<a href='settingKDS.aspx?page=" + totalPage + "' onClick='submitForm();'> last</a>");
                    }

                    if (i != totalPage)
                    {
                        html.Append(" ");
                    }
                }

                html.Append("</td></tr>");
            }
        }

        html.Append("</table>");

        return html;
    }
    #endregion

    protected void linkImport_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Exports page 1 only. createReport with isExport set builds the same grid and passes it to
    /// exportToExcel instead of showing it, refreshing the selection Session keys as a normal
    /// report does.
    /// </summary>
    protected void linkExport_Click(object sender, EventArgs e)
    {
        int page = 1;
        createReport(page, true);
    }
}
