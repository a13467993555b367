/*
 * Seeds the in-memory EPiServer data at application start. Application_Start registers page types
 * 1 and 2, a web parts path definition on type 1, and the start page and waste basket references.
 * It then has SavePage save and publish four English master-language pages.
 */
using System;
using System.Web;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using WelviRa.WebParts;

namespace Example
{
    /// <summary>
    /// Does the EPiServer host's part: two page types, one with the WebPartsPath property, and a small page tree.
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            new PageType { ID = 1, Name = "Standard page", ExportableFileName = "StandardPage" }.Save();
            new PageType { ID = 2, Name = "Article", ExportableFileName = "Article" }.Save();
            new PageDefinition { PageTypeID = 1, Name = PageDataPersonalizationProvider.PROPERTY_WEBPARTS_PATH, EditCaption = "Web Parts Path" }.Save();
            PageReference.StartPage = new PageReference(1);
            PageReference.WasteBasket = new PageReference(2);
            SavePage(1, 0, 1);
            SavePage(2, 0, 1);
            SavePage(3, 1, 1);
            // Page 4 is of type 2, so GetPage gives it no web parts path property, while pages 1
            // to 3 get it from the type 1 definition saved above.
            SavePage(4, 3, 2);
        }

        private static void SavePage(int id, int parentId, int pageTypeId)
        {
            PageData page = new PageData { PageLink = new PageReference(id), ParentLink = new PageReference(parentId), PageTypeID = pageTypeId, LanguageBranch = "en", IsMasterLanguageBranch = true };
            DataFactory.Instance.Save(page, SaveAction.Save | SaveAction.Publish);
        }
    }
}
