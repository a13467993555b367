// Stand-in for the part of the ASP.NET web part framework that Mono lacks: the catalog of the web parts
// that can be added to a page. It has no catalog display mode, so its zone renders nothing.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Web.UI.WebControls.WebParts
{
    public class WebPartDescription
    {
        public WebPartDescription(WebPart part)
        {
            ID = part.ID;
            Title = part.Title;
            Description = part.Description;
        }

        public string ID { get; }
        public string Title { get; }
        public string Description { get; }
    }

    public class WebPartDescriptionCollection : ReadOnlyCollectionBase
    {
        public WebPartDescriptionCollection(ICollection descriptions)
        {
            InnerList.AddRange(descriptions);
        }
    }

    public class CatalogPartCollection : ReadOnlyCollectionBase
    {
        public CatalogPartCollection(ICollection catalogParts)
        {
            InnerList.AddRange(catalogParts);
        }
    }

    /// <summary>
    /// A catalog part. Mono's Part can't be derived from outside System.Web, so it is a plain web control here.
    /// </summary>
    public abstract class CatalogPart : WebControl
    {
        public abstract WebPartDescriptionCollection GetAvailableWebPartDescriptions();
        public abstract WebPart GetWebPart(WebPartDescription description);
    }

    public class DeclarativeCatalogPart : CatalogPart
    {
        public ITemplate WebPartsTemplate { get; set; }

        public override WebPartDescriptionCollection GetAvailableWebPartDescriptions()
        {
            return new WebPartDescriptionCollection(GenericWebPart.CreateWebParts(WebPartsTemplate).ConvertAll(p => new WebPartDescription(p)));
        }

        /// <summary>
        /// A new instance of the described part each time.
        /// </summary>
        public override WebPart GetWebPart(WebPartDescription description)
        {
            return GenericWebPart.CreateWebParts(WebPartsTemplate).Find(p => p.ID == description.ID);
        }
    }

    public abstract class CatalogZoneBase : WebZone
    {
        /// <summary>
        /// Builds a new collection from a fresh instance of the template on every access; ASP.NET's
        /// CatalogZoneBase builds it once and keeps it.
        /// </summary>
        public CatalogPartCollection CatalogParts => CreateCatalogParts();

        protected abstract CatalogPartCollection CreateCatalogParts();

        protected override void Render(HtmlTextWriter writer)
        {
        }
    }

    public class CatalogZone : CatalogZoneBase
    {
        public virtual ITemplate ZoneTemplate { get; set; }

        protected override CatalogPartCollection CreateCatalogParts()
        {
            Control container = new Control();
            ZoneTemplate?.InstantiateIn(container);
            return new CatalogPartCollection(container.Controls.OfType<CatalogPart>().ToList());
        }
    }
}
