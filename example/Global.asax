<%@ Application Language="C#" %>
<script runat="server">
    // The host's part: the site's content is created once, when the application starts.
    void Application_Start(object sender, EventArgs e)
    {
        Seed.Run(Environment.GetEnvironmentVariable("SITE_URL"), System.Web.Hosting.HostingEnvironment.MapPath("~/_catalogs/masterpage"));
    }
</script>
