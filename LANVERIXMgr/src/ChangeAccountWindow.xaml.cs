/*
 * Asks for a user name and password and exchanges them for an Account through GetAccountAction.
 * The view model tracks the typed values and a loading flag. It recomputes whether OK and Cancel
 * are enabled whenever any of them changes. OK_Click marks loading and fetches the account. On
 * success it closes the dialog with a true result, and the owner then reads Account.
 */
using LANVERIX.Models;
using LANVERIX.Server.WebServiceActions;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LANVERIX.Mgr {
    /// <summary>
    /// Interaction logic for ChangeAccountWindow.xaml
    /// </summary>
    public partial class ChangeAccountWindow : Window {

        ChangeAccountViewModel viewModel;

        public ChangeAccountWindow() {
            InitializeComponent();

        }

        public ChangeAccountWindow(Window owner) : this() {
            this.Owner = owner;
            viewModel = new ChangeAccountViewModel();
            this.DataContext = viewModel;
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be data-bound, so the value
        /// is copied into the view model on each change.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e) {
            viewModel.Password = (sender as PasswordBox).Password;
        }

        /// <summary>
        /// Null until OK_Click has fetched an account successfully.
        /// </summary>
        public Account Account {
            get {
                return viewModel.Account;
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e) {

            var action = new GetAccountAction();

            try {
                viewModel.IsLoading = true;
                viewModel.Account = action.GetAccount(viewModel.UserName, viewModel.Password);
                this.DialogResult = true;
            } catch(Exception ex) {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Reached after success and failure alike, so the buttons are enabled again after
            // either path.
            viewModel.IsLoading = false;

        }

    }

    public class ChangeAccountViewModel : INotifyPropertyChanged {

        private string userName;
        private string password;
        private bool canPressOK;
        private bool canPressCancel;
        private bool isLoading;

        public Account Account { get; internal set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the starting button state: OK disabled because both fields are empty, Cancel
        /// enabled.
        /// </summary>
        public ChangeAccountViewModel() {
            this.UpdateButtons();
        }

        public string UserName {
            get { return userName; }
            set {
                if(value != userName) {
                    userName = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UserName)));
                    this.UpdateButtons();
                }
            }
        }

        public string Password {
            get { return password; }
            set {
                if(value != password) {
                    password = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Password)));
                    this.UpdateButtons();
                }
            }
        }

        public bool CanPressOK {
            get { return this.canPressOK; }
            set {
                if(value != canPressOK) {
                    canPressOK = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanPressOK)));
                    this.UpdateButtons();
                }
            }
        }

        public bool CanPressCancel {
            get { return canPressCancel; }
            set {
                if(value != canPressCancel) {
                    canPressCancel = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanPressCancel)));
                    this.UpdateButtons();
                }
            }
        }

        public bool IsLoading {
            get { return isLoading; }
            set {
                if(value != isLoading) {
                    isLoading = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsLoading)));
                    this.UpdateButtons();
                }
            }
        }

        /// <summary>
        /// OK needs a non-empty name, a non-empty password and no request in progress; Cancel needs
        /// only no request in progress. The CanPress setters call back into this method. The calls
        /// stop because a setter does nothing when the value is unchanged.
        /// </summary>
        private void UpdateButtons() {
            this.CanPressOK = !IsLoading && !string.IsNullOrEmpty(this.UserName) && !string.IsNullOrEmpty(this.Password);
            this.CanPressCancel = !IsLoading;
        }

    }
}
