/*
 * Drives the first-run dialog, where the user must log in before finishing. Logging in opens
 * ChangeAccountWindow. A returned account is passed to the root service context and then stored in
 * the view model. Storing it enables Finish, disables Cancel and shows the login message.
 * UpdateSettings writes the account id into the view model's ServerConfig and saves it through
 * ServerConfigFile.
 */
using LANVERIX.Models;
using LANVERIX.Server.Config;
using LANVERIX.Server.LicenseManager;
using LANVERIX.Server.Service;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LANVERIX.Mgr {
    /// <summary>
    /// Interaction logic for FirstRunSetupWindow.xaml
    /// </summary>
    public partial class FirstRunSetupWindow : Window {

        private FirstRunSetupWindowViewModel viewModel;

        public FirstRunSetupWindow() {
            InitializeComponent();
            viewModel = new FirstRunSetupWindowViewModel();
            this.DataContext = viewModel;
        }

        private void about_Click(object sender, RoutedEventArgs e) {
            HelpCommands.AboutBox(this);
        }

        private void help_Click(object sender, RoutedEventArgs e) {
            HelpCommands.ViewHelp();
        }

        private void login_Click(object sender, RoutedEventArgs e) {
            // The account dialog is modal and owned by this window; a false or null result leaves
            // the current account unchanged.
            var changeAccountWindow = new ChangeAccountWindow(this);
            var result = changeAccountWindow.ShowDialog();
            if(result == true) {
                var account = changeAccountWindow.Account;
                // The service context is configured before the view model changes, so Finish is
                // enabled only after that call returns without throwing.
                LANVERIXRootServiceContext.Current.ConfigureAccount(account);
                viewModel.Account = account;
            }
        }

        private void finish_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = true;
        }

        private void cancel_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
        }

        /// <summary>
        /// Closes the license manager if the view model holds one; the null check lets the window
        /// close when it holds none.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e) {
            viewModel.LicenseManager?.Close();
        }
    }

    public class FirstRunSetupWindowViewModel : INotifyPropertyChanged {

        private Account account;
        private bool canContinue;
        private bool canCancel;
        private string loginMessage;
        private ServerConfig config;
        private LocalLicenseManager licManager;
        ServerConfigFile configFile = new ServerConfigFile();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// UpdateProperties runs while there is no account, so the dialog opens with Finish
        /// disabled, Cancel enabled and an empty login message.
        /// </summary>
        public FirstRunSetupWindowViewModel() {
            UpdateProperties();
            config = new ServerConfig();
        }

        /// <summary>
        /// Stores 0 as the account id when no one is logged in, then saves the config object
        /// created in the constructor.
        /// </summary>
        public void UpdateSettings() {
            config.CurrentAccountId = this.Account != null ? Account.AccountId : 0;
            configFile.Save(config);
        }

        public Account Account {
            get { return account; }
            set {
                if(value != account) {
                    account = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Account)));
                    this.UpdateProperties();
                }
            }
        }

        /// <summary>
        /// CanContinue and CanCancel are always opposites: a logged-in account enables Finish and
        /// disables Cancel. For example, an account whose Email is x gives the message "Logged in
        /// as: x".
        /// </summary>
        private void UpdateProperties() {
            this.CanContinue = account != null;
            this.CanCancel = account == null;
            if(this.Account != null) {
                this.LoginMessage = "Logged in as: " + this.Account.Email;
            } else {
                this.LoginMessage = "";
            }
        }

        public bool CanContinue {
            get { return canContinue; }
            set {
                if(value != canContinue) {
                    canContinue = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanContinue)));
                }
            }
        }

        public bool CanCancel {
            get { return canCancel; }
            set {
                if(value != canCancel) {
                    canCancel = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanCancel)));
                }
            }
        }

        public string LoginMessage {
            get { return loginMessage; }
            set {
                if(value != loginMessage) {
                    loginMessage = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LoginMessage)));
                }
            }
        }

        public ServerConfig Config { get { return config; } }

        public LocalLicenseManager LicenseManager { get { return licManager; } }

    }

}
