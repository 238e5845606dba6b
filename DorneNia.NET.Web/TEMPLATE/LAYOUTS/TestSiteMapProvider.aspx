<%@ Page Language="C#" Inherits="DorneNia.NET.Web.Pages.TestSiteMapProvider, DorneNia.NET.Web" %>
<html>
<head runat="server"><title>Site map</title></head>
<body>
    <form id="siteMapForm" runat="server">
        <asp:SiteMapDataSource ID="siteMapDataSource" runat="server" />
        <asp:TreeView ID="siteMapTree" runat="server" DataSourceID="siteMapDataSource" />
    </form>
</body>
</html>
