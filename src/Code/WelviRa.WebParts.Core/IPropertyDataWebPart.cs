using EPiServer.Core;

namespace WelviRa.WebParts
{
    /// <summary>
    /// A web part whose settings are EPiServer properties, edited right after it is added.
    /// </summary>
    public interface IPropertyDataWebPart
    {
        PropertyDataCollection EditableProperties { get; }
        bool IsNew { get; set; }
        bool IsValid();
    }
}
