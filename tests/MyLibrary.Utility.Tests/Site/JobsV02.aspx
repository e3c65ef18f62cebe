<%@ Page Language="C#" Inherits="MyLibrary.Utility.Tests.JobsPageV02, MyLibrary.Utility.Tests" %>
<html>
<head runat="server"><asp:Literal ID="ltrHead" runat="server" /></head>
<body><form id="frmJobs" runat="server"><asp:Label ID="lblOut" runat="server" /></form></body>
</html>
