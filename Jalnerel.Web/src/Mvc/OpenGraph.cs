namespace Jalnerel.Web.Mvc
{
    using System.Text;
    using System.Web;

    /// <summary>
    /// OpenGraph can be used to share to facebook with image thumbnails
    /// </summary>
    public static class OpenGraph
    {
        /// <summary>
        /// Check's the ViewBag for Facebook OpenGraph keys
        /// </summary>
        /// <param name="viewBag">The ViewBag</param>
        /// <returns>True if the ViewBag contains the Open Graph keys</returns>
        public static bool IsDataAvailable(dynamic viewBag)
        {
            // Both values must be strings; a missing ViewBag entry is null, which fails the test.
            return viewBag.OGTitle is string && viewBag.OGImage is string;
        }

        /// <summary>
        /// Renders Meta Tags based on the values in ViewBag
        /// </summary>
        /// <param name="viewBag">The ViewBag</param>
        /// <param name="url">The URL of the page being shared</param>
        /// <returns>String containing the meta tags, ready for writing out</returns>
        /// <example>When in your view html ensure you do this -</example>
        /// <code>
        /// @OpenGraph.GetMetaTags(ViewBag, Request.Url.AbsoluteUri)
        /// </code>
        public static IHtmlString GetMetaTags(dynamic viewBag, string url)
        {
            if (IsDataAvailable(viewBag))
            {
                var sb = new StringBuilder();
                // Encoded because the values are placed inside a double-quoted attribute.
                object title = HttpUtility.HtmlEncode(viewBag.OGTitle);
                object image = HttpUtility.HtmlEncode(viewBag.OGImage);
                sb.AppendLine(string.Format("<meta property=\"og:title\" content=\"{0}\" />", title))
                  .AppendLine("<meta property=\"og:type\" content=\"website\" />")
                  .AppendLine(string.Format("<meta property=\"og:image\" content=\"{0}\" />", image))
                  .AppendLine(string.Format("<meta property=\"og:url\" content=\"{0}\" />", HttpUtility.HtmlEncode(url)));
                // Returned as HtmlString so that Razor writes it without encoding it a second
                // time.
                return new HtmlString(sb.ToString());
            }

            // An empty string lets the view write the result unconditionally.
            return new HtmlString("");
        }

        /// <summary>
        /// When setting the dynamic viewbag for open graph, use this
        /// </summary>
        /// <param name="viewBag">The ViewBag</param>
        /// <param name="title">The OpenGraph title</param>
        /// <param name="image">The OpenGraph image</param>
        public static void Setup(dynamic viewBag, string title, string image)
        {
            viewBag.OGTitle = title;
            viewBag.OGImage = image;
        }
        
    }
}
