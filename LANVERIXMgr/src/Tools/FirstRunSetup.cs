using LANVERIX.Server.Config;
using LANVERIX.Server.Profile;
using LANVERIX.Server.Service;
using System.Windows;

namespace LANVERIX.Mgr.Tools
{
	/// <summary>
	/// Helper class that checks to see if there is no config and no account and handles this situation
	/// </summary>
	public class FirstRunSetup
	{
		public FirstRunSetup()
		{
		}

		/// <summary>
		/// True when there is no default config file, the configured account id is 0, or that
		/// account's profile does not exist.
		/// </summary>
		public bool IsRequired
		{
			get
			{
				// Files don't exist so we need to set up an account and create a config file.
				if (! ServerConfigFile.DefaultConfigExists)
					return true;

				// Now check to see if there are profiles

				// If there isn't a current configured account, then assume we haven't done a first time setup
				if (ServerConfigFile.Current.CurrentAccountId == 0)
					return true;

				if (! AccountProfile.Exists(ServerConfigFile.Current.CurrentAccountId))
					return true;

				return false;
			}
		}

		/// <summary>
		/// ShowDialog returns a nullable bool, so both false and null count as cancelled.
		/// </summary>
		public bool Run()
		{
			FirstRunSetupWindow dlg = new FirstRunSetupWindow();
			if ( dlg.ShowDialog() != true )
				return false;
			return true;
		}
	}
}
