/*
 * One dialog serves both to create a license group and to edit an existing one. ShowAdd and
 * ShowEdit set the view model's mode and show the window modally. Only on a true result do they
 * copy the typed name and description into a group and pass it to the license manager. The view
 * model enables Save only while the name is non-empty.
 */
using LANVERIX.Models;
using LANVERIX.Server.Service.LicenseManager;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LANVERIX.Mgr {
    /// <summary>
    /// Interaction logic for GroupWindow.xaml
    /// </summary>
    public partial class GroupWindow : Window {

        /// <summary>
        /// Set only by the two-argument constructor; ShowAdd and ShowEdit need it.
        /// </summary>
        GroupWindowViewModel viewModel;
         
        public GroupWindow() {
            InitializeComponent();
        }

        public GroupWindow(Window owner, ILicenseManager licManager) : this() {
            this.Owner = owner;
            viewModel = new GroupWindowViewModel();
            viewModel.LicenseManager = licManager;
            this.DataContext = viewModel;
        }

        private void save_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = true;
        }       

        /// <summary>
        /// Returns the new group after AddGroup, or null when the dialog is cancelled or closed.
        /// </summary>
        public Group ShowAdd() {
            viewModel.IsEditing = false;
            bool? result = ShowDialog();
            if(result == true) {
                var group = new Group() {
                    Name = viewModel.GroupName,
                    Description = viewModel.GroupDesc
                };
                viewModel.LicenseManager.AddGroup(group);
                return group;
            }
            return null;
        }

        /// <summary>
        /// Loading the group into the view model fills the name and description fields before the
        /// dialog opens. The group object is changed only after a true result, so cancelling leaves
        /// it untouched and returns null.
        /// </summary>
        internal Group ShowEdit(Group selectedGroup) {
            viewModel.IsEditing = true;
            viewModel.EditingGroup = selectedGroup;
            var result = ShowDialog();
            if(result == true) {
                selectedGroup.Name = viewModel.GroupName;
                selectedGroup.Description = viewModel.GroupDesc;
                viewModel.LicenseManager.UpdateGroup(selectedGroup);
                return selectedGroup;
            }
            return null;
        }
    }

    public class GroupWindowViewModel : INotifyPropertyChanged {
        private bool canContinue;
        private string groupName = "";
        private string groupDesc = "";
        private bool isEditing;
        private Group editingGroup;
        public event PropertyChangedEventHandler PropertyChanged;
        public bool CanContinue {
            get { return canContinue; }
            set {
                if(value != canContinue) {
                    canContinue = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanContinue)));
                }
            }
        }
        public string GroupDesc {
            get { return groupDesc; }
            set {
                groupDesc = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GroupDesc)));
            }
        }
        /// <summary>
        /// There is no change check here, so every assignment raises PropertyChanged and recomputes
        /// CanContinue; an empty or null name disables Save.
        /// </summary>
        public string GroupName {
            get {
                return groupName;
            }
            set {
                groupName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GroupName)));
                this.CanContinue = !string.IsNullOrEmpty(this.GroupName);
            }
        }
        /// <summary>
        /// A non-null group copies its name and description into the editable fields; setting null
        /// leaves the fields as they were.
        /// </summary>
        public Group EditingGroup {
            get { return editingGroup; }
            set {
                if(value != editingGroup) {
                    editingGroup = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EditingGroup)));
                    if(editingGroup != null) {
                        GroupName = editingGroup.Name;
                        GroupDesc = editingGroup.Description;
                    }
                }
            }
        }
        public bool IsEditing {
            get { return isEditing; }
            set {
                if(value != isEditing) {
                    isEditing = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEditing)));
                }
            }
        }
        /// <summary>
        /// Receives the add or update call that ShowAdd or ShowEdit makes after a true result.
        /// </summary>
        public ILicenseManager LicenseManager { get; internal set; }
    }
}
