/*
 * Builds the tool pane editor for an EnhancedContentQueryWebPart and copies its settings in both
 * directions. OnInit binds the web part being edited and throws for anything else.
 * CreateChildControls then builds two collapsible sections, Query and Presentation, made of
 * HtmlInputText groups, followed by a flat table of check boxes and ASP.NET TextBox rows, and
 * keeps every control in a field. OnPreRender loads the web part's current values into the
 * HtmlInputText boxes, and ApplyChanges writes the posted box values and check box states back
 * onto the web part. The fields are the state shared by creation, population and ApplyChanges, so
 * the controls must be created before either of the other two runs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.ComponentModel;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Publishing.WebControls;

namespace DALNOTIX.SP.EVNEREL.EnhancedContentQueryWebPart {
  /// <summary>
  /// Tool pane editor tied to one EnhancedContentQueryWebPart per request; each settings control is
  /// recreated in CreateChildControls and its reference kept in one of the fields below.
  /// </summary>
  public class EnhancedContentQueryToolPart : ToolPart {
    #region Private fields

    /// <summary>
    /// Check boxes for the web part's boolean flags; each Get...Row method creates one pre-checked
    /// from the web part, and ApplyChanges writes its Checked state back.
    /// </summary>
    private CheckBox showToolbar = null;
    private CheckBox showContextMenus = null;
    private CheckBox showErrors = null;
    /// <summary>
    /// ASP.NET TextBox controls for the flat tool panel table, each filled by its Get...Row method
    /// with the current property value, or an empty string when that value is null or empty.
    /// </summary>
    private TextBox commonViewFields = null;
    private TextBox dataSourcesString = null;
    private TextBox itemXslLink = null;
    private TextBox headerXslLink = null;
    private TextBox mainXslLink = null;
    private TextBox dataSourceID = null;
    private TextBox queryOverride = null;
    private CheckBox forceCheckout = null;
    /// <summary>
    /// Outer spacing panel and the table of flat settings rows it wraps, both built through
    /// createControls and GetToolPanel.
    /// </summary>
    private Panel toolPanel = null;
    private Table toolPanelTable = null;
    /// <summary>
    /// HtmlInputText boxes from the create...Group methods; populateControls fills them at
    /// prerender and ApplyChanges reads their Value, so both depend on CreateChildControls having
    /// run first.
    /// </summary>
    private HtmlInputText commonViewFieldsTextBox = null;
    /// <summary>
    /// Web part under edit, taken from the tool pane in OnInit; the row builders, populateControls
    /// and ApplyChanges dereference it without a null check and rely on OnInit having thrown when
    /// binding failed.
    /// </summary>
    private EnhancedContentQueryWebPart cqwp = null;
    private HtmlInputText dataColumnRenamesTextBox = null;
    private HtmlInputText headerXslLinkTextBox = null;
    private HtmlInputText itemXslLinkTextBox = null;
    private HtmlInputText listsOverrideTextBox = null;
    private HtmlInputText mainXslLinkTextBox = null;
    private HtmlInputText pageSizeTextBox = null;
    private HtmlInputText pagingParameterNameTextBox = null;
    /// <summary>
    /// Collapsible category containers returned by CmsDataFormWebPart.CreateToolPartToggleSwitch;
    /// each section's table is added into its container.
    /// </summary>
    private HtmlGenericControl presentationSection = null;
    private HtmlInputText queryOverrideTextBox = null;
    private HtmlGenericControl querySection = null;

    #endregion
    #region Protected methods

    /// <summary>
    /// Binds the tool part before child controls exist, because the row builders read cqwp while
    /// creating their check boxes and text boxes.
    /// </summary>
    protected override void OnInit(EventArgs e) {
      this.Title = "Enhanced Content Query Web Part";

      // The as-cast yields null both when no web part is selected and when the selected part is
      // not an EnhancedContentQueryWebPart.
      this.cqwp = this.ParentToolPane.SelectedWebPart as EnhancedContentQueryWebPart;

      // Throwing here stops the tool part from loading, rather than letting later members fail on
      // a null reference.
      if (this.cqwp == null) {
        throw new ContentByQueryWebPartException("Wrong Content Query Web Part");
      }

      base.OnInit(e);
    }

    /// <summary>
    /// Prerender runs after postback data and ApplyChanges have been processed, so the
    /// HtmlInputText boxes show the web part's stored values, not the raw posted text; check boxes
    /// and TextBox rows are set only when created.
    /// </summary>
    protected override void OnPreRender(EventArgs e) {
      this.populateControls();
      base.OnPreRender(e);
    }

    /// <summary>
    /// Wraps a control in one table row styled as a tool pane section: a bold heading made from
    /// label plus a colon, the control inside the body divs, then a dotted divider. For label
    /// "Paging" the heading reads "Paging:" above the paging table.
    /// </summary>
    private static void addToolPaneControl(Table sectionTable, string label, Control newControl) {
      /*
      <div class="UserSectionHead"><b>Label:</b></div>
      <div class="UserSectionBody">
        <div class="UserControlGroup">
          <nobr>
            {newControl}
          </nobr>
        </div>
      </div>
      <div style='width:100%' class='UserDottedLine'></div>
      */

      TableRow row = new TableRow();
      TableCell cell = new TableCell();

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionHead\">"));

      var sectionLabel = new Label();
      // The label text is HTML-encoded, while the LiteralControl fragments around it are emitted
      // verbatim, so their opening and closing tags must stay balanced across the calls below.
      sectionLabel.Text = SPHttpUtility.HtmlEncode(label);
      cell.Controls.Add(new LiteralControl("<b>"));
      cell.Controls.Add(sectionLabel);
      cell.Controls.Add(new LiteralControl(":"));
      cell.Controls.Add(new LiteralControl("</b>"));

      cell.Controls.Add(new LiteralControl("</div>"));
      // The divs and nobr opened here are closed by the literal two calls later, so newControl
      // renders inside them and does not wrap.
      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionBody\"><div class=\"UserControlGroup\"><nobr>"));
      cell.Controls.Add(newControl);
      cell.Controls.Add(new LiteralControl("</nobr></div></div>"));
      cell.Controls.Add(new LiteralControl("<div style='width:100%' class='UserDottedLine'></div>"));
      row.Cells.Add(cell);

      sectionTable.Rows.Add(row);
    }

    /// <summary>
    /// Copies every edited value onto the web part. Text values go across exactly as posted, with
    /// no trimming or validation, except page size, which is parsed, and paging parameter name,
    /// which falls back to a default.
    /// </summary>
    public override void ApplyChanges() {
      base.ApplyChanges();

      // Starts at 0, so an empty box leaves the page size at 0 without any parsing.
      int pageSize = 0;
      // attempt to get page size from string
      bool pageSizeStringEmptyOrNumeric = String.IsNullOrEmpty(this.pageSizeTextBox.Value) || Int32.TryParse(this.pageSizeTextBox.Value, out pageSize);
      // if not a int, set to 0
      if ( !pageSizeStringEmptyOrNumeric ) {
        // TryParse already leaves 0 on failure; this line keeps that rule explicit. Examples: "25"
        // gives 25, "abc" gives 0, "99999999999" overflows Int32 and gives 0, and "-5" gives -5.
        pageSize = 0;
      }
      // The value is stored even when it is 0, so clearing the box sets CustomPageSize to 0.
      this.cqwp.CustomPageSize = pageSize;

      // An empty or null box falls back to "p" instead of clearing the setting, so the web part
      // never receives an empty name; whitespace-only input is not empty and is stored as typed.
      string pagingParameterName = "p";
      if ( !String.IsNullOrEmpty(this.pagingParameterNameTextBox.Value) ) pagingParameterName = this.pagingParameterNameTextBox.Value;
      this.cqwp.PagingParameterName = pagingParameterName;

      ((CmsDataFormWebPart)this.cqwp).ItemXslLink = this.itemXslLinkTextBox.Value;
      ((CmsDataFormWebPart)this.cqwp).HeaderXslLink = this.headerXslLinkTextBox.Value;
      ((CmsDataFormWebPart)this.cqwp).MainXslLink = this.mainXslLinkTextBox.Value;
      // The override and column strings are copied exactly as posted; populateControls shows these
      // same values again at prerender.
      this.cqwp.QueryOverride = this.queryOverrideTextBox.Value;
      this.cqwp.ListsOverride = this.listsOverrideTextBox.Value;
      this.cqwp.CommonViewFields = this.commonViewFieldsTextBox.Value;
      this.cqwp.DataColumnRenames = this.dataColumnRenamesTextBox.Value;


      // Each flag has its own try block, so an exception from one property setter is discarded and
      // the remaining assignments still run.
      try
      {
        this.cqwp.ShowContextMenus = this.showContextMenus.Checked;
      }
      catch (Exception)
      {
      }
      try
      {
        this.cqwp.ShowToolbar = this.showToolbar.Checked;
      }
      catch (Exception)
      {
      }
      try
      {
        this.cqwp.ShowErrors = this.showErrors.Checked;
      }
      catch (Exception)
      {
      }
      try
      {
        this.cqwp.ForceCheckout = this.forceCheckout.Checked;
      }
      catch (Exception)
      {
      }
      // Data source string and ID come from the ASP.NET TextBox rows of the flat table, not from
      // the HtmlInputText groups; the cast assigns the members as declared on DataFormWebPart.
      try
      {
        ((DataFormWebPart)this.cqwp).DataSourcesString = this.dataSourcesString.Text;
      }
      catch (Exception)
      {
      }

      try
      {
        ((DataFormWebPart)this.cqwp).DataSourceID = this.dataSourceID.Text;
      }
      catch (Exception)
      {
      }

    }

    /// <summary>
    /// Builds all controls before base.CreateChildControls, so the fields are set before
    /// populateControls or ApplyChanges dereference them.
    /// </summary>
    protected override void CreateChildControls() {
      this.createControls();

      base.CreateChildControls();
    }

    #endregion
    #region Private methods

    /// <summary>
    /// Adds a spacing panel, then the Query and Presentation toggle sections, then the flat tool
    /// panel, in that order.
    /// </summary>
    private void createControls() {
      Panel toolSection = new Panel();
      toolSection.CssClass = "ms-ToolPartSpacing";
      this.Controls.Add(toolSection);

      // Query comes before Presentation; each call also assigns its section field and the
      // HtmlInputText fields that populateControls and ApplyChanges use.
      this.createQuerySection();
      this.createPresentationSection();

      // Wraps the flat settings table in its own spacing panel, appended after both toggle
      // sections.
      this.toolPanel = new Panel();
this.toolPanel.CssClass = "ms-ToolPartSpacing";
      this.toolPanel.Controls.Add(this.GetToolPanel());
      this.Controls.Add(this.toolPanel);
    }

    /// <summary>
    /// Returns a two-row table for page size and paging parameter name. Each label's
    /// AssociatedControlID must match its box ID exactly, because Label looks the control up by
    /// that ID when it renders.
    /// </summary>
    private Control createPagingGroup() {
      var table = new Table(); table.ID = "pagingGroup"; table.Width = Unit.Percentage(100);
      TableRow row1 = new TableRow(); TableCell cell1 = new TableCell(); cell1.VerticalAlign = VerticalAlign.Top;
      this.pageSizeTextBox = new HtmlInputText();
      this.pageSizeTextBox.ID = "ICBQToolPartPageSizeTextBox";
      this.pageSizeTextBox.Attributes["class"] = "UserInput";
      // The paging boxes stretch to the full cell width, unlike the fixed 176px boxes in the
      // groups that carry a builder button.
      this.pageSizeTextBox.Style.Add(HtmlTextWriterStyle.Width, "100%");
      Panel panel1 = new Panel();
      Label label1 = new Label(); label1.Text = "Page Size:"; label1.AssociatedControlID = "ICBQToolPartPageSizeTextBox";
      cell1.Controls.Add(label1);
      cell1.Controls.Add(panel1);
      panel1.Controls.Add(this.pageSizeTextBox);

      row1.Cells.Add(cell1);
      table.Rows.Add(row1);

      TableRow row2 = new TableRow(); TableCell cell2 = new TableCell(); cell2.VerticalAlign = VerticalAlign.Top;
      this.pagingParameterNameTextBox = new HtmlInputText();
      this.pagingParameterNameTextBox.ID = "ICBQToolPartPagingParameterNameTextBox";
      this.pagingParameterNameTextBox.Attributes["class"] = "UserInput";
      this.pagingParameterNameTextBox.Style.Add(HtmlTextWriterStyle.Width, "100%");
      Panel panel2 = new Panel();
      Label label2 = new Label(); label2.Text = "Paging Parameter Name:"; label2.AssociatedControlID = "ICBQToolPartPagingParameterNameTextBox";
      cell2.Controls.Add(label2);
      cell2.Controls.Add(panel2);
      panel2.Controls.Add(this.pagingParameterNameTextBox);

      row2.Cells.Add(cell2);
      table.Rows.Add(row2);

      return table;
    }

    /// <summary>
    /// Returns three rows, item, header and main XSL link, each an HtmlInputText with a builder
    /// button. The focus handlers and the button markup are generated from the same ClientID and
    /// box ID pair, so each box's ID has to be set before these calls.
    /// </summary>
    private Control createXsltGroup() {
      var table = new Table(); table.ID = "xsltGroup"; table.Width = Unit.Percentage(100);
      TableRow row0 = new TableRow(); TableCell cell0 = new TableCell(); cell0.VerticalAlign = VerticalAlign.Top;
      this.itemXslLinkTextBox = new HtmlInputText();
      this.itemXslLinkTextBox.ID = "ICBQToolPartItemXslLinkTextBox";
      this.itemXslLinkTextBox.Style.Add(HtmlTextWriterStyle.Width, "176px");
      this.itemXslLinkTextBox.Attributes["class"] = "UserInput";
      // The onfocusin and ondeactivate client events run the script calls returned by
      // BuilderButton for this box.
      this.itemXslLinkTextBox.Attributes["onfocusin"] = BuilderButton.GetBuilderVisibilityFunctionCall(this.ClientID, this.itemXslLinkTextBox.ID);
      this.itemXslLinkTextBox.Attributes["ondeactivate"] = BuilderButton.GetDeactivateBuilderFunctionCall(this.ClientID, this.itemXslLinkTextBox.ID);
      Panel panel0 = new Panel();
      Label label0 = new Label(); label0.Text = "Item XSL Link:";label0.AssociatedControlID = "ICBQToolPartItemXslLinkTextBox";
      cell0.Controls.Add(label0);
      cell0.Controls.Add(panel0);
      panel0.Controls.Add(this.itemXslLinkTextBox);
      // The button markup depends on the requesting browser through Context.Request.Browser, so
      // this group can only be built while an HTTP context exists.
      panel0.Controls.Add(new LiteralControl(BuilderButton.GetBuilderButtonMarkup(
        BuilderButton.DynamicBuilderButtons(Context.Request.Browser),
        this.ClientID, this.itemXslLinkTextBox.ID, this.Context)));

      row0.Cells.Add(cell0);
      table.Rows.Add(row0);
     
      TableRow row1 = new TableRow(); TableCell cell1 = new TableCell(); cell1.VerticalAlign = VerticalAlign.Top;
      this.headerXslLinkTextBox = new HtmlInputText();
      this.headerXslLinkTextBox.ID = "ICBQToolPartHeaderXslLinkTextBox";
      this.headerXslLinkTextBox.Style.Add(HtmlTextWriterStyle.Width, "176px");
      this.headerXslLinkTextBox.Attributes["class"] = "UserInput";
      this.headerXslLinkTextBox.Attributes["onfocusin"] = BuilderButton.GetBuilderVisibilityFunctionCall(this.ClientID, this.headerXslLinkTextBox.ID);
      this.headerXslLinkTextBox.Attributes["ondeactivate"] = BuilderButton.GetDeactivateBuilderFunctionCall(this.ClientID, this.headerXslLinkTextBox.ID);
      Panel panel1 = new Panel();
      Label label1 = new Label(); label1.Text = "Header XSL Link:"; label1.AssociatedControlID = "ICBQToolPartHeaderXslLinkTextBox";
      cell1.Controls.Add(label1);
      cell1.Controls.Add(panel1);
      panel1.Controls.Add(this.headerXslLinkTextBox);
      // Same builder button pattern as the item row, keyed to the header box ID.
      panel1.Controls.Add(new LiteralControl(BuilderButton.GetBuilderButtonMarkup(
        BuilderButton.DynamicBuilderButtons(Context.Request.Browser),
        this.ClientID, this.headerXslLinkTextBox.ID, this.Context)));

      row1.Cells.Add(cell1);
      table.Rows.Add(row1);

      TableRow row2 = new TableRow(); TableCell cell2 = new TableCell(); cell2.VerticalAlign = VerticalAlign.Top;
      this.mainXslLinkTextBox = new HtmlInputText();
      this.mainXslLinkTextBox.ID = "ICBQToolPartMainXslLinkTextBox";
      this.mainXslLinkTextBox.Style.Add(HtmlTextWriterStyle.Width, "176px");
      this.mainXslLinkTextBox.Attributes["class"] = "UserInput";
      this.mainXslLinkTextBox.Attributes["onfocusin"] = BuilderButton.GetBuilderVisibilityFunctionCall(this.ClientID, this.mainXslLinkTextBox.ID);
      this.mainXslLinkTextBox.Attributes["ondeactivate"] = BuilderButton.GetDeactivateBuilderFunctionCall(this.ClientID, this.mainXslLinkTextBox.ID);
      Panel panel2 = new Panel();
      Label label2 = new Label(); label2.Text = "Main XSL Link:";label2.AssociatedControlID = "ICBQToolPartMainXslLinkTextBox";
      cell2.Controls.Add(label2);
      cell2.Controls.Add(panel2);
      panel2.Controls.Add(this.mainXslLinkTextBox);
      // Same builder button pattern again, keyed to the main box ID.
      panel2.Controls.Add(new LiteralControl(BuilderButton.GetBuilderButtonMarkup(
        BuilderButton.DynamicBuilderButtons(Context.Request.Browser),
        this.ClientID, this.mainXslLinkTextBox.ID, this.Context)));

      row2.Cells.Add(cell2);
      table.Rows.Add(row2);

      return table;
    }

    /// <summary>
    /// Same row and builder button pattern as the XSL group, for query override and lists override;
    /// ApplyChanges copies these to QueryOverride and ListsOverride.
    /// </summary>
    private Control createQueryGroup() {
      var table = new Table(); table.ID = "queryGroup"; table.Width = Unit.Percentage(100);
      TableRow row0 = new TableRow(); TableCell cell0 = new TableCell(); cell0.VerticalAlign = VerticalAlign.Top;
      this.queryOverrideTextBox = new HtmlInputText();
      this.queryOverrideTextBox.ID = "ICBQToolPartQueryOverrideTextBox";
      this.queryOverrideTextBox.Style.Add(HtmlTextWriterStyle.Width, "176px");
      this.queryOverrideTextBox.Attributes["class"] = "UserInput";
      this.queryOverrideTextBox.Attributes["onfocusin"] = BuilderButton.GetBuilderVisibilityFunctionCall(this.ClientID, this.queryOverrideTextBox.ID);
      this.queryOverrideTextBox.Attributes["ondeactivate"] = BuilderButton.GetDeactivateBuilderFunctionCall(this.ClientID, this.queryOverrideTextBox.ID);
      Panel panel0 = new Panel();
      Label label0 = new Label(); label0.Text = "Query Override:";label0.AssociatedControlID = "ICBQToolPartQueryOverrideTextBox";
      cell0.Controls.Add(label0);
      cell0.Controls.Add(panel0);
      panel0.Controls.Add(this.queryOverrideTextBox);
      panel0.Controls.Add(new LiteralControl(BuilderButton.GetBuilderButtonMarkup(
        BuilderButton.DynamicBuilderButtons(Context.Request.Browser),
        this.ClientID, this.queryOverrideTextBox.ID, this.Context)));

      row0.Cells.Add(cell0);
      table.Rows.Add(row0);
     
      TableRow row1 = new TableRow(); TableCell cell1 = new TableCell(); cell1.VerticalAlign = VerticalAlign.Top;
      this.listsOverrideTextBox = new HtmlInputText();
      this.listsOverrideTextBox.ID = "ICBQToolPartListsOverrideTextBox";
      this.listsOverrideTextBox.Style.Add(HtmlTextWriterStyle.Width, "176px");
      this.listsOverrideTextBox.Attributes["class"] = "UserInput";
      this.listsOverrideTextBox.Attributes["onfocusin"] = BuilderButton.GetBuilderVisibilityFunctionCall(this.ClientID, this.listsOverrideTextBox.ID);
      this.listsOverrideTextBox.Attributes["ondeactivate"] = BuilderButton.GetDeactivateBuilderFunctionCall(this.ClientID, this.listsOverrideTextBox.ID);
      Panel panel1 = new Panel();
      Label label1 = new Label(); label1.Text = "Lists Override:"; label1.AssociatedControlID = "ICBQToolPartListsOverrideTextBox";
      cell1.Controls.Add(label1);
      cell1.Controls.Add(panel1);
      panel1.Controls.Add(this.listsOverrideTextBox);
      panel1.Controls.Add(new LiteralControl(BuilderButton.GetBuilderButtonMarkup(
        BuilderButton.DynamicBuilderButtons(Context.Request.Browser),
        this.ClientID, this.listsOverrideTextBox.ID, this.Context)));

      row1.Cells.Add(cell1);
      table.Rows.Add(row1);

      return table;
    }

    /// <summary>
    /// Same pattern for common view fields and data column renames, which ApplyChanges copies to
    /// CommonViewFields and DataColumnRenames.
    /// </summary>
    private Control createColumnsGroup() {
      var table = new Table(); table.ID = "columnsGroup"; table.Width = Unit.Percentage(100);
      TableRow row0 = new TableRow(); TableCell cell0 = new TableCell(); cell0.VerticalAlign = VerticalAlign.Top;
      this.commonViewFieldsTextBox = new HtmlInputText();
      this.commonViewFieldsTextBox.ID = "ICBQToolPartCommonViewFieldsTextBox";
      this.commonViewFieldsTextBox.Style.Add(HtmlTextWriterStyle.Width, "176px");
      this.commonViewFieldsTextBox.Attributes["class"] = "UserInput";
      this.commonViewFieldsTextBox.Attributes["onfocusin"] = BuilderButton.GetBuilderVisibilityFunctionCall(this.ClientID, this.commonViewFieldsTextBox.ID);
      this.commonViewFieldsTextBox.Attributes["ondeactivate"] = BuilderButton.GetDeactivateBuilderFunctionCall(this.ClientID, this.commonViewFieldsTextBox.ID);
      Panel panel0 = new Panel();
      Label label0 = new Label(); label0.Text = "Common View Fields:";label0.AssociatedControlID = "ICBQToolPartCommonViewFieldsTextBox";
      cell0.Controls.Add(label0);
      cell0.Controls.Add(panel0);
      panel0.Controls.Add(this.commonViewFieldsTextBox);
      panel0.Controls.Add(new LiteralControl(BuilderButton.GetBuilderButtonMarkup(
        BuilderButton.DynamicBuilderButtons(Context.Request.Browser),
        this.ClientID, this.commonViewFieldsTextBox.ID, this.Context)));

      row0.Cells.Add(cell0);
      table.Rows.Add(row0);

      TableRow row1 = new TableRow(); TableCell cell1 = new TableCell(); cell1.VerticalAlign = VerticalAlign.Top;
      this.dataColumnRenamesTextBox = new HtmlInputText();
      this.dataColumnRenamesTextBox.ID = "ICBQToolPartDataColumnRenamesTextBox";
      this.dataColumnRenamesTextBox.Style.Add(HtmlTextWriterStyle.Width, "176px");
      this.dataColumnRenamesTextBox.Attributes["class"] = "UserInput";
      this.dataColumnRenamesTextBox.Attributes["onfocusin"] = BuilderButton.GetBuilderVisibilityFunctionCall(this.ClientID, this.dataColumnRenamesTextBox.ID);
      this.dataColumnRenamesTextBox.Attributes["ondeactivate"] = BuilderButton.GetDeactivateBuilderFunctionCall(this.ClientID, this.dataColumnRenamesTextBox.ID);
      Panel panel1 = new Panel();
      Label label1 = new Label(); label1.Text = "Data Column Renames:"; label1.AssociatedControlID = "ICBQToolPartDataColumnRenamesTextBox";
      cell1.Controls.Add(label1);
      cell1.Controls.Add(panel1);
      panel1.Controls.Add(this.dataColumnRenamesTextBox);
      panel1.Controls.Add(new LiteralControl(BuilderButton.GetBuilderButtonMarkup(
        BuilderButton.DynamicBuilderButtons(Context.Request.Browser),
        this.ClientID, this.dataColumnRenamesTextBox.ID, this.Context)));

      row1.Cells.Add(cell1);
      table.Rows.Add(row1);

      return table;
    }

    /// <summary>
    /// Creates the Presentation toggle section and fills a full-width, collapsed-border table with
    /// the Paging and XSL groups, each wrapped by addToolPaneControl.
    /// </summary>
    private void createPresentationSection() {
      this.presentationSection = CmsDataFormWebPart.CreateToolPartToggleSwitch(this,
        "Expand Category: Presentation", "Collapse Category: Presentation",
        "Presentation", "ConfigurePresentation", null, true);
      Table presentationTable = new Table();
      presentationTable.CellPadding = 0;
      presentationTable.CellSpacing = 0;
      presentationTable.Style["border-collapse"] = "collapse";
      presentationTable.Attributes.Add("width", "100%");

      addToolPaneControl(presentationTable, "Paging", this.createPagingGroup());
      addToolPaneControl(presentationTable, "XSL", this.createXsltGroup());

      this.presentationSection.Controls.Add(presentationTable);
    }

    /// <summary>
    /// Mirror of createPresentationSection for the Query and Columns groups; it passes false
    /// instead of true as the last toggle-switch argument.
    /// </summary>
    private void createQuerySection() {
      this.querySection = CmsDataFormWebPart.CreateToolPartToggleSwitch(this,
        "Expand Category: Query", "Collapse Category: Query",
        "Query", "ConfigureQuery", null, false);
      Table queryTable = new Table();
      queryTable.CellPadding = 0;
      queryTable.CellSpacing = 0;
      queryTable.Style["border-collapse"] = "collapse";
      queryTable.Attributes.Add("width", "100%");

      addToolPaneControl(queryTable, "Query", this.createQueryGroup());
      addToolPaneControl(queryTable, "Columns", this.createColumnsGroup());

      this.querySection.Controls.Add(queryTable);
    }

    /// <summary>
    /// Copies web part properties into the HtmlInputText boxes. A page size of 0 shows as "0",
    /// which ApplyChanges parses back to 0; a null string property leaves its box empty.
    /// </summary>
    private void populateControls() {
      this.pageSizeTextBox.Value = this.cqwp.CustomPageSize.ToString();
      this.pagingParameterNameTextBox.Value = this.cqwp.PagingParameterName;
      // Casting picks the members as declared on CmsDataFormWebPart, the same ones ApplyChanges
      // assigns.
      this.itemXslLinkTextBox.Value = ((CmsDataFormWebPart)this.cqwp).ItemXslLink;
      this.headerXslLinkTextBox.Value = ((CmsDataFormWebPart)this.cqwp).HeaderXslLink;
      this.mainXslLinkTextBox.Value = ((CmsDataFormWebPart)this.cqwp).MainXslLink;
      this.queryOverrideTextBox.Value = this.cqwp.QueryOverride;
      this.listsOverrideTextBox.Value = this.cqwp.ListsOverride;
      this.commonViewFieldsTextBox.Value = this.cqwp.CommonViewFields;
      this.dataColumnRenamesTextBox.Value = this.cqwp.DataColumnRenames;
    }

    /// <summary>
    /// Builds the flat settings table; rows render in the order they are added, and separator rows
    /// set the tool bar and debugging check boxes apart from the rest.
    /// </summary>
    private Control GetToolPanel()
    {
      this.toolPanelTable = new Table();
      this.toolPanelTable.CellPadding = 0;
      this.toolPanelTable.CellSpacing = 0;

      this.toolPanelTable.Attributes.Add("width", "100%");

      // The force-checkout row has no heading of its own, so it appears under the Context Menus
      // heading.
      this.toolPanelTable.Rows.Add(this.GetShowContextMenusSettingsRow());
      this.toolPanelTable.Rows.Add(this.GetForceCheckoutSettingsRow());

      this.toolPanelTable.Rows.Add(this.GetCommonViewFieldsRow());

      this.toolPanelTable.Rows.Add(this.GetQueryOverrideStringRow());
      this.toolPanelTable.Rows.Add(this.GetDataSourcesStringRow());
      this.toolPanelTable.Rows.Add(this.GetDataSourceIDStringRow());

      this.toolPanelTable.Rows.Add(this.GetMainXslLinkRow());
      this.toolPanelTable.Rows.Add(this.GetItemXslLinkRow());
      this.toolPanelTable.Rows.Add(this.GetHeaderXslLinkRow());

      // Each GetSeperatorRow call returns a new row, because one control instance can have only
      // one parent and so cannot be added in three places.
      this.toolPanelTable.Rows.Add(this.GetSeperatorRow());

      this.toolPanelTable.Rows.Add(this.GetShowToolBarSettingsRow());

      this.toolPanelTable.Rows.Add(this.GetSeperatorRow());

      this.toolPanelTable.Rows.Add(this.GetDebuggingSettingsRow());

      this.toolPanelTable.Rows.Add(this.GetSeperatorRow());

      return this.toolPanelTable;
    }

    /// <summary>
    /// Heading plus one check box pre-checked from ShowContextMenus. CheckBox.Text is rendered
    /// without encoding, so the &lt;br/&gt; breaks the label onto two lines.
    /// </summary>
    private TableRow GetShowContextMenusSettingsRow()
    {

      TableRow row = new TableRow();
      TableCell cell = new TableCell();

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionHead\"><b>" + "Context Menus Settings:" + "</b></div>"));

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionBody\"><div class=\"UserControlGroup\"><nobr>"));

      this.showContextMenus = new CheckBox();
      this.showContextMenus.Checked = this.cqwp.ShowContextMenus;
      this.showContextMenus.Text = "Show Context Menus for Items?<br/>(Requires an xslt that can support it)";
      cell.Controls.Add(this.showContextMenus);

      cell.Controls.Add(new LiteralControl("</nobr></div></div>"));

      row.Cells.Add(cell);

      return row;
    }

    /// <summary>
    /// Unlike the other check box rows, this one emits only the body divs and no section heading.
    /// </summary>
    private TableRow GetForceCheckoutSettingsRow()
    {

      TableRow row = new TableRow();
      TableCell cell = new TableCell();

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionBody\"><div class=\"UserControlGroup\"><nobr>"));

      this.forceCheckout = new CheckBox();
      this.forceCheckout.Checked = this.cqwp.ForceCheckout;
      this.forceCheckout.Text = "Force Checkout for Documents<br/>";

      cell.Controls.Add(this.forceCheckout);
      cell.Controls.Add(new LiteralControl("</nobr></div></div>"));

      row.Cells.Add(cell);

      return row;
    }

    /// <summary>
    /// Tool bar heading and a check box pre-checked from ShowToolbar, which ApplyChanges writes
    /// back.
    /// </summary>
    private TableRow GetShowToolBarSettingsRow()
    {

      TableRow row = new TableRow();
      TableCell cell = new TableCell();

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionHead\"><b>" + "Tool Bar Settings:" + "</b></div>"));

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionBody\"><div class=\"UserControlGroup\"><nobr>"));

      this.showToolbar = new CheckBox();
      this.showToolbar.Checked = this.cqwp.ShowToolbar;
      this.showToolbar.Text = "Show Tool Bar?<br/>(only in single document library mode)";
      cell.Controls.Add(this.showToolbar);

      cell.Controls.Add(new LiteralControl("</nobr></div></div>"));

      row.Cells.Add(cell);

      return row;
    }

    /// <summary>
    /// Debugging heading and a check box pre-checked from ShowErrors, which ApplyChanges writes
    /// back.
    /// </summary>
    private TableRow GetDebuggingSettingsRow()
    {
      TableRow row = new TableRow();
      TableCell cell = new TableCell();

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionHead\"><b>" + "Debugging Settings:" + "</b></div>"));

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionBody\"><div class=\"UserControlGroup\"><nobr>"));

      this.showErrors = new CheckBox();
      this.showErrors.Checked = this.cqwp.ShowErrors;
      this.showErrors.Text = "Show Errors?";
      cell.Controls.Add(this.showErrors);

      cell.Controls.Add(new LiteralControl("</nobr></div></div>"));

      row.Cells.Add(cell);

      return row;
    }

    /// <summary>
    /// Creates a TextBox holding CommonViewFields, or an empty string when the property is null or
    /// empty, so Text is never assigned null.
    /// </summary>
    private TableRow GetCommonViewFieldsRow()
    {

      TableRow row = new TableRow();
      TableCell cell = new TableCell();

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionHead\"><b>" + "Common View Fields:" + "</b></div>"));

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionBody\"><div class=\"UserControlGroup\"><nobr>"));

      this.commonViewFields = new TextBox();
      if (!String.IsNullOrEmpty(this.cqwp.CommonViewFields))
      {
        this.commonViewFields.Text = this.cqwp.CommonViewFields;
      }
      else
      {
        this.commonViewFields.Text = "";
      }
      cell.Controls.Add(this.commonViewFields);

      cell.Controls.Add(new LiteralControl("</nobr></div></div>"));

      row.Cells.Add(cell);

      return row;
    }

    /// <summary>
    /// TextBox filled from DataSourcesString by the same null-or-empty rule; ApplyChanges reads
    /// this box's Text back.
    /// </summary>
    private TableRow GetDataSourcesStringRow()
    {

      TableRow row = new TableRow();
      TableCell cell = new TableCell();

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionHead\"><b>" + "Data Source String:" + "</b></div>"));

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionBody\"><div class=\"UserControlGroup\"><nobr>"));

      this.dataSourcesString = new TextBox();
      if (!String.IsNullOrEmpty(((DataFormWebPart)this.cqwp).DataSourcesString))
      {
        this.dataSourcesString.Text = ((DataFormWebPart)this.cqwp).DataSourcesString;
      }
      else
      {
        this.dataSourcesString.Text = "";
      }
      cell.Controls.Add(this.dataSourcesString);

      cell.Controls.Add(new LiteralControl("</nobr></div></div>"));

      row.Cells.Add(cell);

      return row;
    }

    /// <summary>
    /// TextBox filled from QueryOverride by the same null-or-empty rule.
    /// </summary>
    private TableRow GetQueryOverrideStringRow()
    {

      TableRow row = new TableRow();
      TableCell cell = new TableCell();

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionHead\"><b>" + "Query Override:" + "</b></div>"));

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionBody\"><div class=\"UserControlGroup\"><nobr>"));

      this.queryOverride = new TextBox();
      if (!String.IsNullOrEmpty(this.cqwp.QueryOverride))
      {
        this.queryOverride.Text = this.cqwp.QueryOverride;
      }
      else
      {
        this.queryOverride.Text = "";
      }

      cell.Controls.Add(this.queryOverride);

      cell.Controls.Add(new LiteralControl("</nobr></div></div>"));

      row.Cells.Add(cell);

      return row;
    }
    /// <summary>
    /// TextBox filled from DataSourceID by the same rule; ApplyChanges reads this box's Text back.
    /// </summary>
    private TableRow GetDataSourceIDStringRow()
    {

      TableRow row = new TableRow();
      TableCell cell = new TableCell();

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionHead\"><b>" + "Data Source ID:" + "</b></div>"));

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionBody\"><div class=\"UserControlGroup\"><nobr>"));

      this.dataSourceID = new TextBox();
      if (!String.IsNullOrEmpty(((DataFormWebPart)this.cqwp).DataSourceID))
      {
        this.dataSourceID.Text = ((DataFormWebPart)this.cqwp).DataSourceID;
      }
      else
      {
        this.dataSourceID.Text = "";
      }
      cell.Controls.Add(this.dataSourceID);

      cell.Controls.Add(new LiteralControl("</nobr></div></div>"));

      row.Cells.Add(cell);

      return row;
    }

    /// <summary>
    /// TextBox filled from ItemXslLink, read through the CmsDataFormWebPart cast.
    /// </summary>
    private TableRow GetItemXslLinkRow()
    {

      TableRow row = new TableRow();
      TableCell cell = new TableCell();

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionHead\"><b>" + "Item XSL Link:" + "</b></div>"));

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionBody\"><div class=\"UserControlGroup\"><nobr>"));

      this.itemXslLink = new TextBox();
      if (!String.IsNullOrEmpty(((CmsDataFormWebPart)this.cqwp).ItemXslLink))
      {
        this.itemXslLink.Text = ((CmsDataFormWebPart)this.cqwp).ItemXslLink;
      }
      else
      {
        this.itemXslLink.Text = "";
      }
      cell.Controls.Add(this.itemXslLink);

      cell.Controls.Add(new LiteralControl("</nobr></div></div>"));

      row.Cells.Add(cell);

      return row;
    }

    /// <summary>
    /// TextBox filled from HeaderXslLink, read through the CmsDataFormWebPart cast.
    /// </summary>
    private TableRow GetHeaderXslLinkRow()
    {

      TableRow row = new TableRow();
      TableCell cell = new TableCell();

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionHead\"><b>" + "Header XSL Link:" + "</b></div>"));

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionBody\"><div class=\"UserControlGroup\"><nobr>"));

      this.headerXslLink = new TextBox();
      if (!String.IsNullOrEmpty(((CmsDataFormWebPart)this.cqwp).HeaderXslLink))
      {
        this.headerXslLink.Text = ((CmsDataFormWebPart)this.cqwp).HeaderXslLink;
      }
      else
      {
        this.headerXslLink.Text = "";
      }
      cell.Controls.Add(this.headerXslLink);

      cell.Controls.Add(new LiteralControl("</nobr></div></div>"));

      row.Cells.Add(cell);

      return row;
    }

    /// <summary>
    /// TextBox filled from MainXslLink, read through the CmsDataFormWebPart cast.
    /// </summary>
    private TableRow GetMainXslLinkRow()
    {

      TableRow row = new TableRow();
      TableCell cell = new TableCell();

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionHead\"><b>" + "Main XSL Link:" + "</b></div>"));

      cell.Controls.Add(new LiteralControl("<div class=\"UserSectionBody\"><div class=\"UserControlGroup\"><nobr>"));

      this.mainXslLink = new TextBox();
      if (!String.IsNullOrEmpty(((CmsDataFormWebPart)this.cqwp).MainXslLink))
      {
        this.mainXslLink.Text = ((CmsDataFormWebPart)this.cqwp).MainXslLink;
      }
      else
      {
        this.mainXslLink.Text = "";
      }
      cell.Controls.Add(this.mainXslLink);

      cell.Controls.Add(new LiteralControl("</nobr></div></div>"));

      row.Cells.Add(cell);

      return row;
    }

    /// <summary>
    /// Returns a new one-cell row that draws a dotted divider across the full width.
    /// </summary>
    private TableRow GetSeperatorRow()
    {

      TableRow row = new TableRow();
      TableCell cell = new TableCell();

      cell.Controls.Add(new LiteralControl("<div style='width:100%' class='UserDottedLine'></div>"));

      row.Cells.Add(cell);

      return row;
    }
    #endregion
  }
}
