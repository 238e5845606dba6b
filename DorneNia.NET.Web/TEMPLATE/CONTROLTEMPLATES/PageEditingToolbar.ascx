<%@ Control Language="C#" Inherits="DorneNia.NET.Web.UserControls.PageEditingToolbar, DorneNia.NET.Web" %>
<%@ Register TagPrefix="dn" Namespace="DorneNia.NET.Web.Controls" Assembly="DorneNia.NET.Web" %>
<div id="pageEditingToolbar">
    <asp:LinkButton ID="btnHideToolbar" runat="server" Text="Hide/show toolbar" />
    <asp:PlaceHolder ID="plcToolbar" runat="server">
        <p>
            Status: <asp:Literal ID="litStatus" runat="server" />
            | Version: <asp:Literal ID="litVersion" runat="server" />
            | Content type: <asp:Literal ID="litContentType" runat="server" />
            | Page layout: <asp:Literal ID="litCurrentPageLayout" runat="server" />
            | <asp:HyperLink ID="lnkVersionHistory" runat="server" Text="Version history" />
            | <asp:HyperLink ID="lnkViewRecycleBin" runat="server" Text="Recycle bin" />
        </p>
        <asp:Literal ID="litPageFirstCreated" runat="server" Visible="false" Text="<p>This page has just been created and is checked out to you.</p>" />
        <p>
            <asp:Button ID="btnCheckin" runat="server" Text="Check in" Visible="false" />
            <asp:Button ID="btnPublish" runat="server" Text="Publish" Visible="false" />
            <asp:Button ID="btnUndoCheckout" runat="server" Text="Undo check-out" Visible="false" />
            <asp:Button ID="btnDelete" runat="server" Text="Delete" Visible="false" />
        </p>
        <dn:FieldViewer ID="fldPageLayout" runat="server" FieldName="DorneNiaNETPageLayout" FieldDisplayName="Page Layout" ShowOnlyInEdit="true" />
        <dn:FieldViewer ID="fldIsWelcomePage" runat="server" FieldName="DorneNiaNETWelcomePage" FieldDisplayName="Welcome Page" ShowOnlyInEdit="true" />
        <dn:FieldViewer ID="fldIsEnabled" runat="server" FieldName="DorneNiaNETEnabled" FieldDisplayName="Enabled" ShowOnlyInEdit="true" />
        <dn:FieldViewer ID="fldIsVisible" runat="server" FieldName="DorneNiaNETVisible" FieldDisplayName="Visible" ShowOnlyInEdit="true" />
        <dn:FieldViewer ID="fldAlwaysPublished" runat="server" FieldName="DorneNiaNETAlwaysPublished" FieldDisplayName="Always Published" ShowOnlyInEdit="true" />
        <dn:FieldViewer ID="fldNeverExpired" runat="server" FieldName="DorneNiaNETNeverExpired" FieldDisplayName="Never Expired" ShowOnlyInEdit="true" />
        <dn:FieldViewer ID="fldPublishingStartDate" runat="server" FieldName="DorneNiaNETPublishingStartDate" FieldDisplayName="Publishing Start Date" ShowOnlyInEdit="true" />
        <dn:FieldViewer ID="fldPublishingEndDate" runat="server" FieldName="DorneNiaNETPublishingEndDate" FieldDisplayName="Publishing End Date" ShowOnlyInEdit="true" />
        <dn:FieldViewer ID="fldMetaKeywords" runat="server" FieldName="DorneNiaNETMetaKeywords" FieldDisplayName="Meta Keywords" ShowOnlyInEdit="true" />
        <dn:FieldViewer ID="fldMetaDescription" runat="server" FieldName="DorneNiaNETMetaDescription" FieldDisplayName="Meta Description" ShowOnlyInEdit="true" />
    </asp:PlaceHolder>
    <asp:PlaceHolder ID="plcJavascriptSetEditMode" runat="server" Visible="false">
        <script type="text/javascript">window.onload = function () { __doPostBack('', ''); };</script>
    </asp:PlaceHolder>
</div>
