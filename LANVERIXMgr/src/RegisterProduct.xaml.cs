/*
 * Registers a product key for the signed-in account and stores the result locally. The view model
 * enables Register only when the typed key has exactly 25 characters. register_Click sends the key
 * with this machine's name and the account token, then adds the returned product and key to the
 * license manager.
 */
using LANVERIX.Models;
using LANVERIX.Server.Service.LicenseManager;
using LANVERIX.Server.WebServiceActions;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LANVERIX.Mgr {
    /// <summary>
    /// Interaction logic for RegisterProduct.xaml
    /// </summary>
    public partial class RegisterProduct : Window {
        RegisterProductViewModel viewModel;
        Account account;
        ILicenseManager licManager;
        public RegisterProduct() {
            InitializeComponent();
        }

        public RegisterProduct(Window owner, Account account, ILicenseManager licManager) : this() {
            this.Owner = owner;
            viewModel = new RegisterProductViewModel();
            this.DataContext = viewModel;
            this.account = account;
            this.licManager = licManager;
        }

        /// <summary>
        /// On any exception the error is shown and the dialog stays open. If RegisterKey itself
        /// throws, nothing is stored.
        /// </summary>
        private void register_Click(object sender, RoutedEventArgs e) {

            try {
                var registerAction = new RegisterKeyAction();
                var result = registerAction.RegisterKey(viewModel.ProductKey, Environment.MachineName, account.Token);
                licManager.AddOrUpdateProduct(result.Product);
                licManager.AddProductKey(result.ProductKey);
                this.DialogResult = true;
            } catch(Exception ex) {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        private void close_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
        }

    }

    public class RegisterProductViewModel : INotifyPropertyChanged {

        private string pk = "";
        private bool canContinue;
        public event PropertyChangedEventHandler PropertyChanged;
        public string ProductKey {
            get {
                return pk;
            }

            set {
                if(value != pk) {
                    pk = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProductKey)));
                    // For example, a 24-character key leaves Register disabled and a 25-character
                    // key enables it; any separators typed count toward the length.
                    this.CanContinue = !string.IsNullOrEmpty(pk) && pk.Length == 25;
                }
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

    }

}
