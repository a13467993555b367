// Stand-in for the part of the ASP.NET web part framework that Mono lacks: the personalization providers.
// SqlPersonalizationProvider keeps the blobs in memory, by path and user, in place of SQL Server.
using System.Collections.Generic;
using System.Configuration.Provider;

namespace System.Web.UI.WebControls.WebParts
{
    public abstract class PersonalizationProvider : ProviderBase
    {
        protected abstract void LoadPersonalizationBlobs(WebPartManager webPartManager, string path, string userName, ref byte[] sharedDataBlob, ref byte[] userDataBlob);
        protected abstract void SavePersonalizationBlob(WebPartManager webPartManager, string path, string userName, byte[] dataBlob);
        protected abstract void ResetPersonalizationBlob(WebPartManager webPartManager, string path, string userName);

        public byte[] LoadSharedBlob(WebPartManager webPartManager, string path)
        {
            byte[] sharedDataBlob = null, userDataBlob = null;
            LoadPersonalizationBlobs(webPartManager, path, null, ref sharedDataBlob, ref userDataBlob);
            return sharedDataBlob;
        }

        public void SaveSharedBlob(WebPartManager webPartManager, string path, byte[] dataBlob)
        {
            SavePersonalizationBlob(webPartManager, path, null, dataBlob);
        }
    }

    public class SqlPersonalizationProvider : PersonalizationProvider
    {
        /// <summary>
        /// Being static, the dictionary is shared by every provider instance and lasts only as long
        /// as the process, so saved personalization is gone once the site stops, whereas the real
        /// provider keeps it in its SQL Server database.
        /// </summary>
        private static readonly Dictionary<string, byte[]> blobs = new Dictionary<string, byte[]>();

        protected override void LoadPersonalizationBlobs(WebPartManager webPartManager, string path, string userName, ref byte[] sharedDataBlob, ref byte[] userDataBlob)
        {
            lock (blobs)
            {
                blobs.TryGetValue(path + "|", out sharedDataBlob);
                if (userName != null)
                {
                    blobs.TryGetValue(path + "|" + userName, out userDataBlob);
                }
            }
        }

        protected override void SavePersonalizationBlob(WebPartManager webPartManager, string path, string userName, byte[] dataBlob)
        {
            lock (blobs)
            {
                blobs[path + "|" + userName] = dataBlob;
            }
        }

        protected override void ResetPersonalizationBlob(WebPartManager webPartManager, string path, string userName)
        {
            lock (blobs)
            {
                blobs.Remove(path + "|" + userName);
            }
        }
    }
}
