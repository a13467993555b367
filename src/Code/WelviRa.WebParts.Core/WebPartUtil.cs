using EPiServer.Core;

namespace WelviRa.WebParts
{
    public static class WebPartUtil
    {
        /// <summary>
        /// Translates the key through EPiServer's language files, or gives the fallback.
        /// </summary>
        public static string TranslateFallback(string key, string fallback)
        {
            return LanguageManager.Instance.TranslateFallback(key, fallback);
        }
    }
}
