namespace Jalnerel.Web.Mvc
{
    using System.Web.Configuration;

    /// <summary>
    /// Class CSSVersionReporter.
    /// </summary>
    public static class CSSVersionReporter
    {
        #region Public Properties

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        public static string Version { get; private set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes static members of the <see cref="CSSVersionReporter"/> class.
        /// </summary>
        static CSSVersionReporter()
        {
            // Read once, when the class is first used, so a change to the setting only takes
            // effect after the application restarts. A missing key falls back to "100".
            Version = WebConfigurationManager.AppSettings.Get("CSSVersion") ?? "100";
        }
        #endregion
    }
}
