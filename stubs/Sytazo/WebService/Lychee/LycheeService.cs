// Stand-in for the maker's Lychee share client (Sytazo.WebService.Lychee), which uploads pictures and
// answers a link to them; the share service is not here: nothing is sent and nothing is published.
using System.Collections.Generic;
using System.Threading;

namespace Sytazo.WebService
{
    public class PublicInfo
    {
        public string Author { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Width over height of the pictures.
        /// </summary>
        public double Scale { get; set; }
    }
}

namespace Sytazo.WebService.Lychee
{
    public class LycheeService
    {
        public LycheeService(string host, string appId, string key)
        {
        }

        /// <summary>
        /// Publishes nothing: false, with an empty <paramref name="url"/>.
        /// </summary>
        public bool Publish(IList<string> files, PublicInfo info, CancellationToken cancellationToken, out string url)
        {
            url = string.Empty;
            return false;
        }
    }
}
