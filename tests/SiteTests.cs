/*
 * End-to-end tests that start a fresh Site for each case and change web parts through real
 * postbacks. The editor Browser switches a page to edit view, adds catalog parts through a zone's
 * add button and posts verb arguments such as "minimize:welcome" to a zone. A new Browser without
 * cookies then fetches the page, so the assertions see only what the site kept, not what a single
 * response showed. Several steps post back the page returned by the previous post, so the hidden
 * inputs stay those of the latest form.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace WelviRa.WebParts.Tests
{
    /// <summary>
    /// Each test starts the example site afresh, whose pages are: 1 the start page, 3 a page under it (both of the page type
    /// with the WebPartsPath property) and 4 a child of page 3 (of the page type without it).
    /// </summary>
    public class SiteTests
    {
        /// <summary>
        /// The text part is added ahead of Welcome, so it renders as the first part and Welcome as
        /// the last. Delete is absent in browse view because it applies only in edit display mode.
        /// </summary>
        [Fact]
        public void BrowseViewShowsThePartsWithoutTablesInTheZoneTemplates()
        {
            using (Site site = new Site())
            {
                Browser editor = site.Editor();
                editor.Add(editor.EditView(3), "mainZone", "text");
                string page = new Browser(site).Get("Default.aspx?id=3");
                Assert.DoesNotContain("<table", page);
                Assert.Contains("<div class=\"zoneheader\">Main zone</div><div class=\"webpart first vertical\"><div class=\"webpartheader\"></div>", page);
                Assert.Contains("<div class=\"webpart last vertical\">", page);
                Assert.Contains("<div class=\"zonefooter\">End of the main zone</div>", page);
                Assert.Contains("<div class=\"zonefooter\">End of the foot zone</div>", page);
                Assert.Contains("minimize:welcome", page);
                Assert.DoesNotContain("delete:welcome", page);

                // Once Welcome is minimized, the test expects the text part to render as "single",
                // so a minimized part does not count toward the first, last or single position,
                // and its contents are hidden.
                editor.Post(editor.EditView(3), "mainZone", "minimize:welcome");
                page = new Browser(site).Get("Default.aspx?id=3");
                Assert.Contains("<div class=\"webpart single vertical\">", page);
                Assert.DoesNotContain("Welcome to the example site.", page);
            }
        }

        [Fact]
        public void EditViewShowsTheAddPanelTheWebPartsSourceAndTheVerbs()
        {
            using (Site site = new Site())
            {
                Browser editor = site.Editor();
                string page = editor.Get("Default.aspx?id=3");
                // &#39; is the encoded apostrophe around the postback argument in the menu link's
                // script.
                Assert.Matches("&#39;webPartsEditView&#39;\\)\">Edit \\w+ Web Parts<", page);
                page = editor.Post(page, "__Page", "webPartsEditView");
                Assert.Contains("<option value=\"text\" title=\"\">Text</option>", page);
                Assert.Contains("<option value=\"heading\" title=\"\">Heading</option>", page);
                Assert.Matches("Web Parts Source:</span> <span[^>]*>Inherited from parent page<", page);
                Assert.Matches("Edited Parts:</span> <span[^>]*>%root%<", page);
                // A part in the normal chrome state, in edit mode, keeps minimize, edit and
                // delete, in the order the chrome lists them. Restore applies only to a minimized
                // part, and close is left out.
                MatchCollection verbs = Regex.Matches(page, "&#39;(\\w+):welcome&#39;\\)\" title=\"\\w+ &#39;Welcome&#39;\"><img src=\"([^\"]+)\"");
                Assert.Contains("alt=\"Delete\" /></a><span>Welcome</span>", page);
                Assert.Equal(new[] { "minimize", "edit", "delete" }, verbs.Cast<Match>().Select(m => m.Groups[1].Value));
                foreach (Match verb in verbs)
                {
                    // Each verb image must come back as image/png, the type the WebResource
                    // attributes declare.
                    Assert.Equal("image/png", editor.GetResponse(WebUtility.HtmlDecode(verb.Groups[2].Value)).Content.Headers.ContentType.MediaType);
                }
            }
        }

        [Fact]
        public void AddedPartComesFirstSelectedAndStaysOnThePageAndItsInheritingChild()
        {
            using (Site site = new Site())
            {
                Browser editor = site.Editor();
                string page = editor.Add(editor.EditView(3), "mainZone", "heading");
                // The match stops at the first closing span, so the Heading title must lie inside
                // the selected div.
                Assert.Matches("(?s)<div class=\"webpartselected\">(?:(?!</span>).)*<span>Heading</span>", page);
                foreach (string path in new[] { "Default.aspx?id=3", "Default.aspx?id=4" })
                {
                    page = new Browser(site).Get(path);
                    // The range 0 up to the Welcome index requires the heading to be present and
                    // to come before Welcome, on page 3 and on page 4, which inherits from it.
                    Assert.InRange(page.IndexOf("<h2>A heading</h2>"), 0, page.IndexOf("Welcome to the example site."));
                }
            }
        }

        [Fact]
        public void SwitchingSetsSavesThePathAndEnablingAddsTheSwitch()
        {
            using (Site site = new Site())
            {
                Browser editor = site.Editor();
                Browser visitor = new Browser(site);
                // A visitor who has not signed in posts the switch argument, and the next
                // assertion shows that page 3 still inherits.
                visitor.Post(visitor.Get("Default.aspx?id=3"), "__Page", "%pageid%");
                Assert.Matches("Web Parts Source:</span> <span[^>]*>Inherited from parent page<", editor.EditView(3));
                // While page 3 inherits, its edited set is the root set, so the heading goes
                // there. After the switch, page 3 edits set "3" without the heading, while start
                // page 1 still shows it from the root set.
                editor.Add(editor.EditView(3), "mainZone", "heading");
                editor.Post(editor.Get("Default.aspx?id=3"), "__Page", "%pageid%");
                string page = editor.EditView(3);
                Assert.Matches("Web Parts Source:</span> <span[^>]*>This page<", page);
                Assert.Matches("Edited Parts:</span> <span[^>]*>3<", page);
                Assert.DoesNotContain("A heading", page);
                Assert.Contains("A heading", new Browser(site).Get("Default.aspx?id=1"));

                page = editor.Get("Default.aspx?id=4");
                // Page 4's page type lacks the WebPartsPath property, so its menu offers to enable
                // the switch instead.
                Assert.Contains("&#39;WebPartsPathEnableForPageType&#39;)\">Enable switch on this page type<", page);
                page = editor.Post(page, "__Page", "WebPartsPathEnableForPageType");
                // The image path is the one CreateRighClickMenuItem builds from "/Tools/" and the
                // Default system theme.
                Assert.Contains("&#39;%inherit%&#39;)\"><img src=\"/App_Themes/Default/Images/Tools/CheckOff.gif\" alt=\"\" />Use Parts from parent page<", page);
                Assert.DoesNotContain("Enable switch", page);
            }
        }

        [Fact]
        public void PartAddedByAVisitorWhoHasNotSignedInIsNotKept()
        {
            using (Site site = new Site())
            {
                Browser visitor = new Browser(site);
                // The response to the add itself shows the heading, but a fresh request for the
                // page no longer does.
                Assert.Contains("<h2>A heading</h2>", visitor.Add(visitor.EditView(3), "mainZone", "heading"));
                Assert.DoesNotContain("<h2>A heading</h2>", visitor.Get("Default.aspx?id=3"));
            }
        }

        [Fact]
        public void AddWithNoPartChosenAddsNothing()
        {
            using (Site site = new Site())
            {
                Browser editor = site.Editor();
                // No list field is sent, because the copied form holds only hidden inputs, so the
                // zone reports that no part was chosen.
                Assert.Contains("Choose a web part from the list above", editor.Post(editor.EditView(3), "sideZone", "addWebPartButton"));
            }
        }

        [Fact]
        public void PageInheritingUpToTheStartPageUsesTheRootSet()
        {
            using (Site site = new Site())
            {
                Browser editor = site.Editor();
                // Page 4 inherits through page 3 up to the start page, so it edits the root set,
                // and start page 1 shows the added text.
                Assert.Matches("Edited Parts:</span> <span[^>]*>%root%<", editor.Add(editor.EditView(4), "sideZone", "text"));
                Assert.Contains("Some text.", new Browser(site).Get("Default.aspx?id=1"));
            }
        }

        [Fact]
        public void VerbsHideAMinimizedPartsContentsRestoreThemAndDeleteThePart()
        {
            using (Site site = new Site())
            {
                Browser editor = site.Editor();
                string page = editor.Add(editor.EditView(3), "sideZone", "text");
                // The new part's ID, "wp" followed by word characters, is read from the minimize
                // link that follows its Text title.
                string part = Regex.Match(page, "<span>Text</span><a href=\"[^\"]*minimize:(wp\\w+)").Groups[1].Value;
                page = editor.Post(page, "sideZone", "minimize:" + part);
                string browse = new Browser(site).Get("Default.aspx?id=3");
                Assert.Contains("restore:" + part, browse);
                Assert.DoesNotContain("Some text.", browse);
                page = editor.Post(page, "sideZone", "restore:" + part);
                Assert.Contains("Some text.", new Browser(site).Get("Default.aspx?id=3"));
                editor.Post(page, "sideZone", "delete:" + part);
                // After the delete, the part's ID appears nowhere on the page, not even in a verb
                // link.
                Assert.DoesNotContain(part, new Browser(site).Get("Default.aspx?id=3"));
            }
        }
    }
}
