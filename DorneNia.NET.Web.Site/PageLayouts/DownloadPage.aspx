<%@ Page Language="C#" Inherits="DorneNia.NET.Web.Site.Pages.DownloadPage, DorneNia.NET.Web.Site" LinePragmas="false" %>
<%@ Register TagPrefix="dn" Namespace="DorneNia.NET.Web.Controls" Assembly="DorneNia.NET.Web" %>
<%@ Register TagPrefix="dn" TagName="PageEditingToolbar" Src="~/_controltemplates/PageEditingToolbar.ascx" %>
<asp:Content ID="main" ContentPlaceHolderID="PlaceHolderMain" runat="server">
    <dn:PageEditingToolbar ID="pageEditingToolbar" runat="server" />
    <div id="DownloadPage">
        <h1><dn:FieldViewer ID="fldTitle" runat="server" FieldName="Title" FieldDisplayName="Title" /></h1>
        <p><dn:FieldViewer ID="fldDescription" runat="server" FieldName="DorneNiaNETMetaDescription" FieldDisplayName="Meta Description" /></p>
        <p><dn:ResourceFileLiteral ID="resDownloadCounted" runat="server" KeyName="DownloadCounted" /></p>
    </div>
</asp:Content>
