/*
 * Reads the webPartFramework section into a settings object. The configuration system calls Create
 * with the section's XML, which parses four boolean attributes, the default pattern and each add
 * element. Instance asks for the section on every access.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web.Configuration;
using System.Xml;

namespace WelviRa.WebParts
{
    /// <summary>
    /// Settings of the web part framework, from the webPartFramework section of the site's web.config:
    /// &lt;webPartFramework CacheWebPartsBlobs="true" ShowWebPartsSourceOnEdit="true" DefaultWebPartsPathPattern="%inherit%"&gt;
    ///   &lt;add pattern="%pageid%" name="This page" /&gt;
    /// &lt;/webPartFramework&gt;
    /// Flags not given are off; the patterns, web parts path to display name, keep their order.
    /// </summary>
    public class WebPartFrameworkSettings : IConfigurationSectionHandler
    {
        public static WebPartFrameworkSettings Instance
        {
            // With no such section, or one handled by another type, the as cast gives null, and a
            // new object is returned with every flag false, a null default pattern and no
            // patterns.
            get { return WebConfigurationManager.GetSection("webPartFramework") as WebPartFrameworkSettings ?? new WebPartFrameworkSettings(); }
        }

        public bool CacheWebPartsBlobs { get; private set; }
        public bool LegacyWebPartsPaths { get; private set; }
        public bool ShowWebPartsSourceOnEdit { get; private set; }
        public bool ShowWebPartsPathOnEdit { get; private set; }
        public string DefaultWebPartsPathPattern { get; private set; }
        public Dictionary<string, string> WebPartsPathPatterns { get; } = new Dictionary<string, string>();

        public object Create(object parent, object configContext, XmlNode section)
        {
            WebPartFrameworkSettings settings = new WebPartFrameworkSettings();
            settings.CacheWebPartsBlobs = Flag(section, "CacheWebPartsBlobs");
            settings.LegacyWebPartsPaths = Flag(section, "LegacyWebPartsPaths");
            settings.ShowWebPartsSourceOnEdit = Flag(section, "ShowWebPartsSourceOnEdit");
            settings.ShowWebPartsPathOnEdit = Flag(section, "ShowWebPartsPathOnEdit");
            settings.DefaultWebPartsPathPattern = section.Attributes["DefaultWebPartsPathPattern"]?.Value;
            foreach (XmlNode pattern in section.SelectNodes("add"))
            {
                // Dictionary.Add throws on a repeated pattern, and a missing pattern or name
                // attribute throws NullReferenceException, so such an add element makes the whole
                // section fail.
                settings.WebPartsPathPatterns.Add(pattern.Attributes["pattern"].Value, pattern.Attributes["name"].Value);
            }
            return settings;
        }

        private static bool Flag(XmlNode section, string name)
        {
            XmlAttribute attribute = section.Attributes[name];
            // A missing attribute counts as false. A present one must parse as "true" or "false"
            // in any case, or Boolean.Parse throws FormatException.
            return attribute != null && Boolean.Parse(attribute.Value);
        }
    }
}
