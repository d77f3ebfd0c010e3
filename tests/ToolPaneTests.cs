/*
 * Drives the example page over HTTP to check the tool pane end to end. Helpers pull inputs out of
 * the returned HTML with regular expressions: a section text box by its name suffix ICBQToolPart
 * plus field plus TextBox, a flat text box by its bold label, and a check box by its label.
 * ApplyAll reads a fresh page, fills every field and posts the whole form back through the Apply
 * button. The tests then fetch the page again to see what was stored, how bad input is saved, and
 * which builder-button markup each browser user agent gets.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace DALNOTIX.SP.EVNEREL.EnhancedContentQueryWebPart.Tests
{
    /// <summary>
    /// Runs against the example page served by nginx and Mono's FastCGI host (tests/run starts
    /// them), at EXAMPLE_URL or http://127.0.0.1:8080/.
    /// </summary>
    public class ToolPaneTests
    {
        private static readonly string Url = Environment.GetEnvironmentVariable("EXAMPLE_URL") ?? "http://127.0.0.1:8080/";
        private static readonly string[] SectionFields =
        {
            "QueryOverride", "ListsOverride", "CommonViewFields", "DataColumnRenames",
            "ItemXslLink", "HeaderXslLink", "MainXslLink"
        };
        private static readonly string[] CheckBoxes =
        {
            "Show Context Menus", "Force Checkout", "Show Tool Bar", "Show Errors"
        };
        /// <summary>
        /// Settings the page shows twice: once in the enhanced tool part's sections and once as a
        /// text box under a bold label.
        /// </summary>
        private static readonly Dictionary<string, string> FlatTwins = new Dictionary<string, string>
        {
            { "CommonViewFields", "Common View Fields:" }, { "QueryOverride", "Query Override:" },
            { "MainXslLink", "Main XSL Link:" }, { "ItemXslLink", "Item XSL Link:" },
            { "HeaderXslLink", "Header XSL Link:" }
        };
        private readonly HttpClient client = new HttpClient();

        /// <summary>
        /// The default user agent is neither Internet Explorer nor Firefox, so it gets the markup
        /// for other browsers.
        /// </summary>
        private string Get(string userAgent = "curl/7.88.1")
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, Url);
            request.Headers.TryAddWithoutValidation("User-Agent", userAgent);
            return Send(request);
        }

        private string Send(HttpRequestMessage request)
        {
            // Blocks on the async calls; a failing status fails the test, with the response body
            // as the message.
            HttpResponseMessage response = client.SendAsync(request).Result;
            string body = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, body);
            return body;
        }

        private static string Attribute(string tag, string name)
        {
            Match match = Regex.Match(tag, "\\b" + name + "=\"([^\"]*)\"");
            // Values come back HTML-decoded. A missing attribute gives null, which the tests rely
            // on for unchecked boxes and which Apply uses to skip unnamed inputs.
            return match.Success ? HttpUtility.HtmlDecode(match.Groups[1].Value) : null;
        }

        private static string SectionField(string page, string field)
        {
            // ASP.NET joins the IDs of naming containers with "$" in the name attribute, so the
            // match is on the end of the full posted name.
            return Regex.Match(page, "<input [^>]*name=\"[^\"]*\\$ICBQToolPart" + field + "TextBox\"[^>]*/>").Value;
        }

        private static string FlatTextBox(string page, string label)
        {
            // The lazy .*? stops at the first input after the label. Without
            // RegexOptions.Singleline the dot does not cross line breaks, so the label and its box
            // must be on one line.
            return Regex.Match(page, "<b>" + Regex.Escape(label) + "</b></div>.*?(<input [^>]*/>)").Groups[1].Value;
        }

        private static string CheckBox(string page, string label)
        {
            // The label must follow the check box directly, as the check box control renders it.
            return Regex.Match(page, "(<input [^>]*type=\"checkbox\"[^>]*/>)<label[^>]*>" + label).Groups[1].Value;
        }

        /// <summary>
        /// Posts the page's form back through its Apply button, with the given text values (by
        /// input name) and only the given check boxes checked.
        /// </summary>
        private string Apply(string page, Dictionary<string, string> values, IEnumerable<string> checkedBoxes)
        {
            List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
            foreach (Match input in Regex.Matches(page, "<input [^>]*/>"))
            {
                string name = Attribute(input.Value, "name");
                string type = Attribute(input.Value, "type");
                // A browser does not post an unchecked box at all, so check boxes are left out
                // here and added back below only when listed. Submit buttons are left out so that
                // only Apply is posted.
                if (name == null || type == "checkbox" || type == "submit") continue;
                form.Add(new KeyValuePair<string, string>(name,
                    values.ContainsKey(name) ? values[name] : Attribute(input.Value, "value") ?? ""));
            }
            foreach (string box in checkedBoxes) form.Add(new KeyValuePair<string, string>(box, "on"));
            // Posting the Apply button's unique name raises its click, which makes the pane call
            // ApplyChanges on each tool part.
            form.Add(new KeyValuePair<string, string>("ToolPane$Apply", "Apply"));
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Url);
            request.Content = new FormUrlEncodedContent(form);
            return Send(request);
        }

        private string ApplyAll(string pageSize, string pagingParameterName, string text, bool boxesChecked)
        {
            // Input names are taken from the current markup, so a fresh page is read first.
            string page = Get();
            Dictionary<string, string> values = new Dictionary<string, string>
            {
                { Attribute(SectionField(page, "PageSize"), "name"), pageSize },
                { Attribute(SectionField(page, "PagingParameterName"), "name"), pagingParameterName },
                { Attribute(FlatTextBox(page, "Data Source String:"), "name"), text + " sources" },
                { Attribute(FlatTextBox(page, "Data Source ID:"), "name"), text + " source id" }
            };
            // Each section field gets the run's text plus its own name, so two fields saved into
            // each other's places would show.
            foreach (string field in SectionFields) values[Attribute(SectionField(page, field), "name")] = text + " " + field;
            List<string> boxes = new List<string>();
            if (boxesChecked) foreach (string box in CheckBoxes) boxes.Add(Attribute(CheckBox(page, box), "name"));
            return Apply(page, values, boxes);
        }

        [Fact]
        public void ApplySavesEveryFieldAndTheNextRequestShowsIt()
        {
            // A random text per run keeps values saved by an earlier run from passing the test.
            string text = "v" + Guid.NewGuid().ToString("N").Substring(0, 8);
            ApplyAll("25", "page", text, true);

            string page = Get();
            Assert.Contains("<h3 class=\"ms-TPHeader\">Enhanced Content Query Web Part</h3>", page);
            Assert.Matches("<details id=\"[^\"]*ConfigureQuery\"[^>]*><summary[^>]*>Query</summary>", page);
            Assert.Matches("<details id=\"[^\"]*ConfigurePresentation\"[^>]*><summary[^>]*>Presentation</summary>", page);
            Assert.Equal("25", Attribute(SectionField(page, "PageSize"), "value"));
            Assert.Equal("page", Attribute(SectionField(page, "PagingParameterName"), "value"));
            foreach (string field in SectionFields)
            {
                Assert.Equal(text + " " + field, Attribute(SectionField(page, field), "value"));
                // The flat twin was posted with its old rendered value yet must show the new one,
                // so the value from the section field is the one that is kept.
                if (FlatTwins.ContainsKey(field)) Assert.Equal(text + " " + field, Attribute(FlatTextBox(page, FlatTwins[field]), "value"));
            }
            Assert.Equal(text + " sources", Attribute(FlatTextBox(page, "Data Source String:"), "value"));
            Assert.Equal(text + " source id", Attribute(FlatTextBox(page, "Data Source ID:"), "value"));
            foreach (string box in CheckBoxes) Assert.Equal("checked", Attribute(CheckBox(page, box), "checked"));
        }

        [Fact]
        public void ApplyGivesZeroForABadPageSizeAndPForAnEmptyParameterName()
        {
            // The first apply stores valid values and checks every box, so the second one's
            // effects can be seen: "abc" cannot be parsed and is stored as 0, an empty parameter
            // name falls back to "p", and posting no boxes clears all four.
            ApplyAll("25", "page", "before", true);
            ApplyAll("abc", "", "after", false);

            string page = Get();
            Assert.Equal("0", Attribute(SectionField(page, "PageSize"), "value"));
            Assert.Equal("p", Attribute(SectionField(page, "PagingParameterName"), "value"));
            foreach (string box in CheckBoxes) Assert.Null(Attribute(CheckBox(page, box), "checked"));
        }

        [Fact]
        public void BuilderButtonsFollowTheBrowser()
        {
            // An MSIE user agent gets a builder button right after each section field, with the id
            // suffix _Builder and an onfocusout handler.
            string internetExplorer = Get("Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)");
            foreach (string field in SectionFields)
            {
                string id = Attribute(SectionField(internetExplorer, field), "id");
                Assert.Matches(Regex.Escape("id=\"" + id + "\"") + "[^>]*/>&nbsp;<input [^>]*id=\"" + id + "_Builder\"[^>]*onfocusout=", internetExplorer);
            }
            // Firefox gets an onblur handler that hides the element instead.
            Assert.Contains("onblur=\"this.style.display='none';\"",
                Get("Mozilla/5.0 (Windows; U; Windows NT 5.1; en-US; rv:1.8.1) Gecko/20061010 Firefox/2.0"));
            string other = Get();
            Assert.Contains("_Builder\"", other);
            // Any other agent still gets the builder buttons, shown inline and with neither
            // handler.
            Assert.DoesNotMatch("onfocusout=\"this|onblur=", other);
            Assert.Contains("style=\"display: inline\" />", other);
        }
    }
}
