// Stand-in for EPiServer CMS 5 (EPiServer.Core), which can't be had here: pages and their properties, in memory.
using System.Collections.Specialized;

namespace EPiServer.Core
{
    public enum VersionStatus
    {
        NotCreated,
        Published,
        PreviouslyPublished
    }

    public class PageReference
    {
        public PageReference(int id)
        {
            ID = id;
        }

        public int ID { get; }
        public static PageReference StartPage { get; set; }
        public static PageReference WasteBasket { get; set; }
    }

    public class PropertyData
    {
        public string Name { get; set; }
        public object Value { get; set; }

        internal PropertyData Copy() => (PropertyData)MemberwiseClone();
    }

    public class PropertyBoolean : PropertyData
    {
        public bool Boolean
        {
            get { return Value is bool value && value; }
            set { Value = value; }
        }
    }

    public class PropertyDateTime : PropertyData
    {
    }

    public class PropertyDataCollection : NameObjectCollectionBase
    {
        public PropertyData this[string name] => (PropertyData)BaseGet(name);

        public void Add(string name, PropertyData value) => BaseAdd(name, value);
    }

    public class PageData
    {
        public PropertyDataCollection Property { get; private set; } = new PropertyDataCollection();
        public PageReference PageLink { get; set; }
        public PageReference ParentLink { get; set; }
        public int PageTypeID { get; set; }
        public string LanguageBranch { get; set; }
        public bool IsMasterLanguageBranch { get; set; }
        public VersionStatus Status { get; set; }

        /// <summary>
        /// The value of the named property, null for a property the page lacks; setting adds or updates it.
        /// </summary>
        public object this[string name]
        {
            get { return Property[name]?.Value; }
            set
            {
                if (Property[name] == null)
                {
                    Property.Add(name, new PropertyData { Name = name });
                }
                Property[name].Value = value;
            }
        }

        public PageData CreateWritableClone()
        {
            PageData clone = (PageData)MemberwiseClone();
            clone.Property = new PropertyDataCollection();
            foreach (string name in Property.Keys)
            {
                clone.Property.Add(name, Property[name].Copy());
            }
            return clone;
        }
    }

    public class LanguageManager
    {
        public static LanguageManager Instance { get; } = new LanguageManager();

        /// <summary>
        /// No language file holds the key here, so this gives the fallback, as EPiServer does then.
        /// </summary>
        public string TranslateFallback(string key, string fallback) => fallback;
    }
}
