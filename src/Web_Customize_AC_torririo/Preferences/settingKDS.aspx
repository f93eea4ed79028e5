<%@ Page Language="C#" AutoEventWireup="true" CodeFile="settingKDS.aspx.cs" Inherits="Preferences_settingKDS" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>KDS Setting</title>
    <script type="text/javascript">
        function checkAll(listId, isChecked, eventName) {
            var boxes = document.getElementById(listId).getElementsByTagName('input');
            for (var i = 0; i < boxes.length; i++) {
                boxes[i].checked = isChecked;
            }
            __doPostBack(eventName, '');
        }

        function submitForm() {
            return true;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h2><asp:Label ID="Label1" runat="server" /></h2>
        <asp:Label ID="lbError" runat="server" ForeColor="Red" />
        <table>
            <tr>
                <td><asp:Label ID="Label3" runat="server" /></td>
                <td><asp:DropDownList ID="ddListShop" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddListShop_SelectedIndexChanged" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label2" runat="server" /></td>
                <td><asp:DropDownList ID="ddListStep" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label7" runat="server" /></td>
                <td><asp:RadioButtonList ID="radioUpdateType" runat="server" AutoPostBack="true" RepeatDirection="Horizontal" OnSelectedIndexChanged="radioUpdateType_SelectedIndexChanged" /></td>
            </tr>
        </table>
        <div id="divGroup" runat="server">
            <asp:Label ID="Label4" runat="server" />
            <a href="javascript:checkAll('chkListGroup', true, 'ListAllProductDept');">All</a> |
            <a href="javascript:checkAll('chkListGroup', false, 'ClearAllProductDept');">None</a>
            <asp:CheckBoxList ID="chkListGroup" runat="server" AutoPostBack="true" RepeatColumns="4" OnSelectedIndexChanged="chkListGroup_SelectedIndexChanged" />
        </div>
        <div id="divDept" runat="server">
            <asp:Label ID="Label5" runat="server" />
            <a href="javascript:checkAll('chkListCategory', true, 'ListAllProduct');">All</a> |
            <a href="javascript:checkAll('chkListCategory', false, 'ClearAllProduct');">None</a>
            <asp:CheckBoxList ID="chkListCategory" runat="server" AutoPostBack="true" RepeatColumns="4" OnSelectedIndexChanged="chkListCategory_SelectedIndexChanged" />
        </div>
        <div id="divProduct" runat="server">
            <asp:Label ID="Label6" runat="server" />
            <asp:CheckBoxList ID="chkListProduct" runat="server" RepeatColumns="4" />
        </div>
        <asp:Button ID="btnReport" runat="server" OnClick="btnReport_Click" />
        <asp:Button ID="btnSave1" runat="server" Text="บันทึก" OnClick="btnSave1_Click" />
        <div id="divImportExport" runat="server">
            <asp:LinkButton ID="linkExport" runat="server" Text="Export Excel" OnClick="linkExport_Click" />
        </div>
        <div id="showReport" runat="server"></div>
        <asp:Button ID="btnSave2" runat="server" Text="บันทึก" OnClick="btnSave2_Click" />
    </form>
</body>
</html>
