/*
 * Lets the user choose which license groups a product key belongs to. The view model builds one
 * checkable item for each group the license manager knows. An item starts checked when the key
 * already lists that group's id. On OK the window rebuilds the key's membership from the checked
 * items and passes the key to the license manager's UpdateProductKey.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LANVERIX.Models;
using LANVERIX.Server.Service.LicenseManager;

namespace LANVERIX.Mgr {
    /// <summary>
    /// Interaction logic for AssignGroupsWindow.xaml
    /// </summary>
    public partial class AssignGroupsWindow : Window {
        /// <summary>
        /// Null when the parameterless constructor is used; ok_Click needs the instance set by the
        /// three-argument constructor.
        /// </summary>
        AssignGroupsWindowViewModel viewModel;
        public AssignGroupsWindow() {
            InitializeComponent();
        }
        public AssignGroupsWindow(Window owner, ILicenseManager licManager, ProductKey productKey) : this() {
            this.Owner = owner;
            viewModel = new AssignGroupsWindowViewModel(licManager, productKey);
            this.DataContext = viewModel;
        }

        private void ok_Click(object sender, RoutedEventArgs e) {
            // Membership is rebuilt from scratch, so unchecking a group removes its id and no id
            // is added twice.
            viewModel.ProductKey.GroupMembership.Clear();
            foreach(var item in viewModel.Groups) {
                if (item.IsChecked) {
                    viewModel.ProductKey.GroupMembership.Add(item.Group.Id);
                }
            }
            viewModel.LicenseManager.UpdateProductKey(viewModel.ProductKey);
            // Setting DialogResult closes the modal dialog with a true result; it is reached only
            // if UpdateProductKey did not throw.
            this.DialogResult = true;
        }

    }

    /// <summary>
    /// One row of the group list, holding the checkbox state that ok_Click reads; change
    /// notifications let bound controls follow edits.
    /// </summary>
    public class AssignGroupItem : INotifyPropertyChanged {

        private Group group;
        private bool isChecked;

        public event PropertyChangedEventHandler PropertyChanged;

        public AssignGroupItem() {

        }

        public AssignGroupItem(Group group, bool isChecked) {
            this.Group = group;
            this.IsChecked = isChecked;
        }

        public Group Group {
            get { return group; }
            set {
                if(value != group) {
                    group = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Group)));
                }
            }
        }

        public bool IsChecked {
            get { return isChecked; }
            set {
                if(value != this.IsChecked) {
                    isChecked = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
                }
            }
        }

    }

    public class AssignGroupsWindowViewModel {
        public ProductKey ProductKey { get; private set;  }
        public ILicenseManager LicenseManager { get; private set;  }
        public ObservableCollection<AssignGroupItem> Groups { get; private set;  } = new ObservableCollection<AssignGroupItem>();

        public AssignGroupsWindowViewModel(ILicenseManager licManager, ProductKey productKey) {
            this.ProductKey = productKey;
            this.LicenseManager = licManager;
            // Items follow the order of licManager.Groups. A key that lists an id with no matching
            // group gets no row for it, so ok_Click drops that id.
            foreach(var group in licManager.Groups) {
                Groups.Add(new AssignGroupItem(group, productKey.GroupMembership.Contains(group.Id)));
            }
        }

    }

}
