<%@ Page Language="C#" %>
<%@ Import Namespace="DALNOTIX.SP.EVNEREL.EnhancedContentQueryWebPart" %>
<%@ Import Namespace="Microsoft.SharePoint.WebPartPages" %>
<script runat="server">
  // Does SharePoint's part: keeps one web part for the application, standing in for the web part
  // that SharePoint stores, and shows the tool pane with that web part selected.
  protected void Page_Init(object sender, EventArgs e)
  {
    Application.Lock();
    if (Application["WebPart"] == null) Application["WebPart"] = new EnhancedContentQueryWebPart();
    Application.UnLock();
    ToolPane toolPane = new ToolPane();
    toolPane.ID = "ToolPane";
    toolPane.SelectedWebPart = (EnhancedContentQueryWebPart)Application["WebPart"];
    form1.Controls.Add(toolPane);
  }
</script>
<!DOCTYPE html>
<html>
<head><title>Enhanced Content Query Web Part: tool pane</title></head>
<body>
  <form id="form1" runat="server"></form>
</body>
</html>
