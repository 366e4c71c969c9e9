/*
 * Main management window. The constructor builds and sets up a view model and hands its manager's
 * product, group and key collections to the converter resources. It then starts a two-minute
 * maintenance timer, binds the view model as DataContext and may start the server. Most click
 * handlers act on the view model's current selection, ask for confirmation, and then forward to
 * the manager, to the service's maintenance pass or to the root service context for config and
 * account data. Settings can only be opened while the server is stopped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using LANVERIX.Server;
using LANVERIX.Server.Service;
using LANVERIX.Server.Config;
using Microsoft.Win32;
using LANVERIX.Server.Profile;
using LANVERIX.Server.WebServiceActions;
using System.Windows.Threading;

namespace LANVERIX.Mgr
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Supplies the manager, service, server state and selections that every handler uses, and
		/// becomes the DataContext once setup succeeds.
		/// </summary>
		private MainWindowViewModel viewModel;
		/// <summary>
		/// Started only when setup succeeds; each tick runs a maintenance pass.
		/// </summary>
		private DispatcherTimer maintenanceTimer;

		public MainWindow()
		{
			InitializeComponent();
			// Runs after InitializeComponent so FindResource can reach the converter resources
			// declared in XAML.
			SetupAndRun();
		}

		/// <summary>
		/// If setup throws, the error is shown and the window closed as soon as it is shown, before
		/// the converters, the timer and DataContext are set.
		/// </summary>
		private void SetupAndRun()
		{
			try
			{
				viewModel = new MainWindowViewModel();
				viewModel.Setup();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				// Closed once the application has shown it; a window closed in its constructor can't be shown.
				Dispatcher.BeginInvoke(new Action(Close));
				return;
			}

			// Set up the value converters
			((ProductIdToProductNameConverter)FindResource("productIdToProductNameConverter")).Products = viewModel.Manager.Products;
			((GroupIdToGroupNameConverter)FindResource("groupIdToGroupNameConverter")).Groups = viewModel.Manager.Groups;
			((ProductKeyIdToProductKeyStringConverter)FindResource("productKeyIdToProductKeyStringConverter")).ProductKeys = viewModel.Manager.ProductKeys;

			// Run dispatch timer to do periodic maintenance
			maintenanceTimer = new DispatcherTimer();
			// Hours, minutes, seconds: two minutes between maintenance passes.
			maintenanceTimer.Interval = new TimeSpan(0, 2, 0);
			maintenanceTimer.Tick += MaintenanceTimer_Tick;
			maintenanceTimer.Start();

			// NOTE: Be sure that the data context is the LAST thing set up so that all converters exist.
			// Otherwise, these will not be instantiated and we will get errors upon window loading.
			DataContext = viewModel;

			// Auto-start reuses the start button's handler, which ignores its null sender and
			// arguments.
			if ( ServerConfigFile.Current.AutoStartServer )
				startServer_Click(null, null);
		}

		private void MaintenanceTimer_Tick(object sender, EventArgs e)
		{
			// DispatcherTimer raises Tick on the UI thread, so the window does not respond until
			// the pass returns.
			viewModel.Service.RunMaintenance();
		}

		//
		// COMMANDS
		//
		


		private void about_Click(object sender, RoutedEventArgs e)
		{
			HelpCommands.AboutBox(this);
		}

		private void help_Click(object sender, RoutedEventArgs e)
		{
			HelpCommands.ViewHelp();
		}

		private void moreInfo_Click(object sender, RoutedEventArgs e)
		{
			System.Diagnostics.Process.Start("http://www.vendor.example/lanverix");
		}

		private void stopServer_Click(object sender, RoutedEventArgs e)
		{
			viewModel.StopServer();
		}

		private void startServer_Click(object sender, RoutedEventArgs e)
		{
			viewModel.StartServer();
		}

		private void settings_Click(object sender, RoutedEventArgs e)
		{
			// Set only when this handler stopped the server, so a server that was already stopped
			// is not started afterwards.
			bool needToRestart = false;

			if ( viewModel.IsServerRunning )
			{
				if ( MessageBox.Show("The server must be stopped before the Settings dialog can be displayed. Stop now?", "Stop server?",
					MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes )
				{
					viewModel.StopServer();
					needToRestart = true;
				}
				else
				{
					return;
				}
			}
					
			// This object is handed to the dialog and saved through SetConfig only when ShowDialog
			// returns true.
			ServerConfig config = LANVERIXRootServiceContext.Current.GetConfig();

			SettingsWindow settingsDlg = new SettingsWindow(this, config);
			if ( settingsDlg.ShowDialog() == true )
			{
				LANVERIXRootServiceContext.Current.SetConfig(config);
			}

			// The restart happens whether the dialog was accepted or cancelled.
			if (needToRestart)
				viewModel.StartServer();
		}

		private void changeAccount_Click(object sender, RoutedEventArgs e)
		{
			ChangeAccountWindow dlg = new ChangeAccountWindow(this);
			// ShowDialog returns a nullable bool, so comparing with true treats both false and
			// null as cancel.
			if ( dlg.ShowDialog() == true )
				LANVERIXRootServiceContext.Current.ConfigureAccount(dlg.Account);
		}

		private void registerProduct_Click(object sender, RoutedEventArgs e)
		{
			RegisterProduct dlg = new RegisterProduct(this, LANVERIXRootServiceContext.Current.GetAccount(), viewModel.Manager);
			dlg.ShowDialog();
		}

		private void assignGroups_Click(object sender, RoutedEventArgs e)
		{
			if ( viewModel.SelectedProductKey == null )
				return;

			AssignGroupsWindow dlg = new AssignGroupsWindow(this, viewModel.Manager, viewModel.SelectedProductKey);
			// A confirmed assignment is followed by the same maintenance pass that follows key
			// changes elsewhere in this window.
			if ( dlg.ShowDialog() == true )
				viewModel.Service.RunMaintenance();
		}

		private void addGroup_Button(object sender, RoutedEventArgs e)
		{
			GroupWindow dlg = new GroupWindow(this, viewModel.Manager);
			dlg.ShowAdd();
		}

		private void editGroup_Button(object sender, RoutedEventArgs e)
		{
			if ( viewModel.SelectedGroup == null )
				return;

			GroupWindow dlg = new GroupWindow(this, viewModel.Manager);
			dlg.ShowEdit(viewModel.SelectedGroup);
		}

		private void deleteCheckOut_Click(object sender, RoutedEventArgs e)
		{
			if ( viewModel.SelectedCheckOut == null )
				return;

			if ( MessageBox.Show("Delete selected check out?", "Delete check out?",
						MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes )
			{
				viewModel.Manager.ReturnCheckedOutLicense(viewModel.SelectedCheckOut);
			}			
		}

		private void deleteGroup_Click(object sender, RoutedEventArgs e)
		{
			if ( viewModel.SelectedGroup == null )
				return;

			if ( MessageBox.Show("Delete selected group? Any check-outs associated with this group will be returned.", "Delete group?",
						MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes )
			{
				// The prompt promises that the group's check-outs are returned, which is left to
				// DeleteGroup.
				viewModel.Manager.DeleteGroup(viewModel.SelectedGroup);
			}
		}

		private void cleanUp_Click(object sender, RoutedEventArgs e)
		{
			viewModel.Service.RunMaintenance();
		}

		private void unregisterKey_Click(object sender, RoutedEventArgs e)
		{
			// Captured once so that the success path and the fallback path both delete the same
			// key while the dialogs are open.
			LANVERIX.Models.ProductKey key = viewModel.SelectedProductKey;
			if ( key == null )
				return;

			if ( MessageBox.Show("De-register product key?", "Unregister key",
						MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes )
			{
				// The remote deregistration comes first. The local key is deleted and maintenance
				// run only if that call returns without throwing.
				DeregisterProductKeyAction action = new DeregisterProductKeyAction();
				try
				{
					action.DeregisterProductKey(key.RegistrationId, LANVERIXRootServiceContext.Current.GetAccount().Token);
					viewModel.Manager.DeleteProductKey(key);
					viewModel.Service.RunMaintenance();
				}
				catch (Exception ex)
				{
					// On failure the user may still remove the local key, which runs the same
					// delete and maintenance as the success path. Answering No leaves the key in
					// place.
					if (MessageBox.Show(string.Format("There was an error. {0}\n\nRemove local key information?", ex.Message),
							"Error", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
					{
						viewModel.Manager.DeleteProductKey(key);
						viewModel.Service.RunMaintenance();
					}
				}
			}
		}

		private void refreshProduct_Click(object sender, RoutedEventArgs e)
		{
			if (viewModel.SelectedProductKey == null)
				return;

			if ( MessageBox.Show("Refresh product key?", "Refresh key",
						MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes )
			{
				try
				{
					LANVERIX.Models.ProductKey key = viewModel.SelectedProductKey;
					RefreshProductKeyAction action = new RefreshProductKeyAction();
					// The machine name goes with the key and account token. The returned
					// registration id, expiry and maximum count overwrite the key's fields before
					// UpdateProductKey saves them.
					RefreshProductKeyActionResult result = action.RefreshProductKey(key, LANVERIXRootServiceContext.Current.GetAccount().Token, Environment.MachineName);
					key.RegistrationId = result.RegistrationId;
					key.ValidTo = result.ValidTo;
					key.MaxCount = result.MaxCount;
					viewModel.Manager.UpdateProductKey(key);
					viewModel.Service.RunMaintenance();
				}
				catch (Exception ex)
				{
					// Errors from either the remote call or the save are only reported; nothing is
					// retried.
					MessageBox.Show(string.Format("Error: {0}", ex.Message), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		}


		private void closeSession_Click(object sender, RoutedEventArgs e)
		{
			if (viewModel.SelectedSession == null)
				return;

			if ( MessageBox.Show("Close session and associated check-outs?", "Close session",
						MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes )
			{
				viewModel.Manager.CloseSession(viewModel.SelectedSession);
			}
		}

		private void refresh_Click(object sender, RoutedEventArgs e)
		{
			// Reloads the manager's data through Populate without a maintenance pass.
			viewModel.Service.Manager.Populate();
		}
	}
}
