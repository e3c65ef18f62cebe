<%@ Page Language="C#" Inherits="MyLibrary.Utility.Tests.JobsPage, MyLibrary.Utility.Tests" %>
<%@ Register TagPrefix="tm" Namespace="TM.ServerControl" Assembly="WebTools" %>
<html>
<head runat="server"><asp:Literal ID="ltrHead" runat="server" /></head>
<body>
<form id="frmJobs" runat="server">
<asp:Panel ID="pnlLoan" runat="server">
  <asp:TextBox ID="txtTitle" runat="server" />
  <asp:TextBox ID="txtDue" runat="server" />
  <tm:DatePickerTextBox ID="dtpLoaned" runat="server" />
  <asp:CheckBox ID="chkRenewed" runat="server" />
  <asp:DropDownList ID="ddlShelf" runat="server" />
  <asp:ListBox ID="lstTags" runat="server" SelectionMode="Multiple" />
  <asp:HiddenField ID="hidId" runat="server" />
  <asp:Label ID="lblTitle" runat="server" />
</asp:Panel>
<asp:DropDownList ID="ddlYear" runat="server" />
<asp:RadioButtonList ID="rblRenew" runat="server" />
<asp:GridView ID="gvLoans" runat="server" AutoGenerateColumns="false">
  <Columns><asp:BoundField DataField="Title" /><asp:BoundField DataField="Due" /></Columns>
</asp:GridView>
<asp:FormView ID="fvLoan" runat="server"><ItemTemplate>[<%# Eval("Title") %>]</ItemTemplate></asp:FormView>
<asp:ListView ID="lvLoans" runat="server">
  <LayoutTemplate><ul><li runat="server" id="itemPlaceholder" /></ul></LayoutTemplate>
  <ItemTemplate><li><%# Eval("Title") %></li></ItemTemplate>
</asp:ListView>
<asp:Label ID="lblOut" runat="server" />
</form>
</body>
</html>
