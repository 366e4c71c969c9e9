/*
 * Loads and saves the server settings as JSON in settings.json under the base settings folder, and
 * keeps one process-wide cached ServerConfig. The first read of Current, or a call to InitCurrent,
 * loads the file under a lock. A missing or unreadable file yields a fresh default config instead
 * of an error. SaveCurrent writes the cached instance back to the default path.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace LANVERIX.Server.Config
{
    /// <summary>
    /// Representation of a server configuration file
    /// </summary>
    public class ServerConfigFile
    {
        public ServerConfig Load()
        {
            // A missing file goes straight to defaults with no error logged; only a file that
            // exists but fails to read or parse is logged.
            if (DefaultConfigExists)
            {
                try
                {
                    LoggingContext.Current.Info("Loading config: " + DefaultFileName);
                    return this.Load(DefaultFileName);
                }
                catch (Exception ex)
                {
                    LoggingContext.Current.Error("Failed to load config: " + ex.Message);
                    // ignore, we use the default anyway
                }
            }

            return new ServerConfig();
        }

        public static string DefaultFileName
        {
            get;
            private set;
        }

        static ServerConfigFile()
        {
            // Computed once, when the type is first used, so every default load and save uses the
            // same path.
            DefaultFileName = Path.Combine(LANVERIXServerPaths.BaseSettings, "settings.json");
        }

        public static ServerConfig Current
        {
            get
            {
                InitCurrent();
                return current;
            }
        }

        private static ServerConfig current = null;
        private static readonly object currentLock = new object();

        /// <summary>
        /// Locked, so two threads reading first at the same time share one loaded copy.
        /// </summary>
        public static void InitCurrent()
        {
            lock (currentLock)
            {
                // The null check is inside the lock, so only the first caller loads; the rest wait
                // and then reuse that instance.
                if (current == null)
                {
                    var conf = new ServerConfigFile();
                    current = conf.Load();
                }
            }
        }

        /// <summary>
        /// Writes the cached instance, loading it first if Current was never read.
        /// </summary>
        public static void SaveCurrent()
        {
            var conf = new ServerConfigFile();
            conf.Save(Current);
        }

        public ServerConfig Load(string filename)
        {
            // Throws if the file cannot be read or is not valid JSON, which Load() catches.
            // Properties absent from the JSON keep the values set by ServerConfig's initializers,
            // for example port 50250.
            return JsonConvert.DeserializeObject<ServerConfig>(
                    File.ReadAllText(filename));
        }

        public void Save(ServerConfig config)
        {
            this.Save(config, DefaultFileName);
        }

        public void Save(ServerConfig config, string filename)
        {
            // Replaces the whole file contents, and write errors are not caught here.
            File.WriteAllText(filename, JsonConvert.SerializeObject(config));
        }

        public static bool DefaultConfigExists
        {
            get
            {
                return File.Exists(DefaultFileName);
            }
        }
    }
}
