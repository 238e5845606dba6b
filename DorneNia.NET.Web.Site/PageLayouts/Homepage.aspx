<%@ Page Language="C#" Inherits="DorneNia.NET.Web.Site.Pages.Homepage, DorneNia.NET.Web.Site" LinePragmas="false" %>
<%@ Register TagPrefix="dn" Namespace="DorneNia.NET.Web.Controls" Assembly="DorneNia.NET.Web" %>
<%@ Register TagPrefix="dn" TagName="PageEditingToolbar" Src="~/_controltemplates/PageEditingToolbar.ascx" %>
<asp:Content ID="main" ContentPlaceHolderID="PlaceHolderMain" runat="server">
    <dn:PageEditingToolbar ID="pageEditingToolbar" runat="server" />
    <div id="Homepage">
        <h1><dn:FieldViewer ID="fldTitle" runat="server" FieldName="Title" FieldDisplayName="Title" /></h1>
        <p><dn:FieldViewer ID="fldDescription" runat="server" FieldName="DorneNiaNETMetaDescription" FieldDisplayName="Meta Description" /></p>
        <p><dn:ResourceFileLiteral ID="resPageViews" runat="server" KeyName="PageViews" />: <asp:Literal ID="litPageViews" runat="server" /></p>
        <p><dn:ResourceFileLiteral ID="resDownloads" runat="server" KeyName="Downloads" />: <asp:Literal ID="litDownloads" runat="server" /></p>
    </div>
</asp:Content>
