// Stand-in for EPiServer CMS 5 (EPiServer, EPiServer.DataAccess, EPiServer.DataAbstraction), which can't be had here:
// the page store, page types and property definitions live in memory, seeded by the site.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web.UI;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;

namespace EPiServer
{
    public class DataFactory
    {
        private static readonly Dictionary<int, PageData> pages = new Dictionary<int, PageData>();

        public static DataFactory Instance { get; } = new DataFactory();

        /// <summary>
        /// A copy of the stored page, carrying the property definitions of its page type.
        /// </summary>
        public PageData GetPage(PageReference pageLink)
        {
            PageData page;
            lock (pages)
            {
                // An unknown id throws KeyNotFoundException in this stub, where EPiServer's
                // DataFactory throws PageNotFoundException.
                page = pages[pageLink.ID].CreateWritableClone();
            }
            foreach (PageDefinition definition in PageDefinition.ForPageType(page.PageTypeID))
            {
                if (page.Property[definition.Name] == null)
                {
                    page.Property.Add(definition.Name, new PropertyData { Name = definition.Name });
                }
            }
            return page;
        }

        public PageReference Save(PageData page, SaveAction action)
        {
            PageData stored = page.CreateWritableClone();
            // Only Publish is acted on and the stored page is replaced, so ForceNewVersion is
            // ignored and no versions are kept, unlike EPiServer.
            if ((action & SaveAction.Publish) != 0)
            {
                stored.Status = VersionStatus.Published;
            }
            lock (pages)
            {
                pages[page.PageLink.ID] = stored;
            }
            return page.PageLink;
        }
    }

    public class PageBase : Page
    {
        /// <summary>
        /// The page that the query string's id names ("5", or "5_12" for a version of it), else the start page.
        /// </summary>
        public virtual PageData CurrentPage
        {
            get
            {
                string id = Request.QueryString["id"];
                // The part after '_' is dropped, so "5_12" loads stored page 5, not version 12 as
                // EPiServer would.
                return DataFactory.Instance.GetPage(id == null ? PageReference.StartPage : new PageReference(int.Parse(id.Split('_')[0])));
            }
        }
    }

    public class UserControlBase : UserControl
    {
    }
}

namespace EPiServer.DataAccess
{
    [System.Flags]
    public enum SaveAction
    {
        Save = 1,
        Publish = 2,
        ForceNewVersion = 4
    }
}

namespace EPiServer.DataAbstraction
{
    public class PageType
    {
        private static readonly Dictionary<int, PageType> pageTypes = new Dictionary<int, PageType>();

        public int ID { get; set; }
        public string Name { get; set; }
        public string ExportableFileName { get; set; }

        public static PageType Load(int id)
        {
            lock (pageTypes)
            {
                return pageTypes.TryGetValue(id, out PageType pageType) ? pageType : null;
            }
        }

        public void Save()
        {
            lock (pageTypes)
            {
                pageTypes[ID] = this;
            }
        }
    }

    public class PageDefinition
    {
        private static readonly List<PageDefinition> definitions = new List<PageDefinition>();

        public bool DisplayEditUI { get; set; }
        public int PageTypeID { get; set; }
        public string Name { get; set; }
        public string EditCaption { get; set; }
        public bool LanguageSpecific { get; set; }
        public PageDefinitionType Type { get; set; }

        /// <summary>
        /// Pages of the definition's page type have the property from now on.
        /// </summary>
        public void Save()
        {
            lock (definitions)
            {
                definitions.Add(this);
            }
        }

        internal static List<PageDefinition> ForPageType(int pageTypeId)
        {
            lock (definitions)
            {
                return definitions.FindAll(d => d.PageTypeID == pageTypeId);
            }
        }
    }

    public class PageDefinitionType
    {
        public string Name { get; set; }

        public static PageDefinitionTypeCollection List()
        {
            // Only String and Boolean are listed in this stub; EPiServer lists every registered
            // property type.
            return new PageDefinitionTypeCollection { new PageDefinitionType { Name = "String" }, new PageDefinitionType { Name = "Boolean" } };
        }
    }

    public class PageDefinitionTypeCollection : Collection<PageDefinitionType>
    {
    }
}
