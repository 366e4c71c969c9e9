namespace Jalnerel.Web.Social
{
    /// <summary>
    /// Formats text to 140 characters
    /// </summary>
    public class TweetTextFormatter
    {
        private const int MAX_TWEET_LENGTH = 140;
        private const int FIXED_URL_LENGTH = 23;

        public TweetTextFormatter()
        {

        }

        /// <summary>
        /// A null text throws here. Text of exactly 140 characters is returned unchanged.
        /// </summary>
        public string Format(string text)
        {
            // Truncate the text to 137 chars, leaving space for the ellipsis
            if (text.Length > MAX_TWEET_LENGTH)
            {
                // 137 kept characters plus the three-character ellipsis gives exactly 140.
                return text.Substring(0, 137) + "...";
            }
            return text;
        }

        /// <summary>
        /// The shortUrl argument is never appended; the caller is expected to add the link after
        /// the returned dash.
        /// </summary>
        public string Format(string text, string shortUrl)
        {
            // If there is space for the URL, keep the whole text followed by a dash
            if ((text.Length + 3 + FIXED_URL_LENGTH) <= MAX_TWEET_LENGTH)
            {
                // The three reserved characters cover the space, dash and space before the
                // 23-character link, so text up to 114 characters fits.
                return string.Format("{0} -", text);
            }
            else
            {
                // 113 characters plus the ellipsis is 116, leaving 24 for a space and the
                // 23-character link. Text of 115 or 116 characters is also cut here, even though
                // it fits the plain Format.
                return text.Substring(0, 113) + "...";
            }

        }
    }
}
