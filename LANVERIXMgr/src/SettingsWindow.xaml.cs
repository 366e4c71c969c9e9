/*
 * Edits the server's listening port and auto-start option. The view model starts with copies of
 * the values from the given ServerConfig. Only ok_Click writes them back into that same config
 * object, so cancelling leaves it unchanged. Nothing here writes the config to a file.
 */
using LANVERIX.Server.Config;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LANVERIX.Mgr {
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window {
        /// <summary>
        /// The caller's config; ok_Click assigns to it directly.
        /// </summary>
        ServerConfig currentConfig;
        SettingsWindowViewModel viewModel;

        public SettingsWindow() {
            InitializeComponent();
        }

        public SettingsWindow(Window owner, ServerConfig config) : this() {
            this.Owner = owner;
            this.currentConfig = config;
            viewModel = new SettingsWindowViewModel(config);
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Copies both edited values into the config and closes the dialog with a true result.
        /// </summary>
        private void ok_Click(object sender, RoutedEventArgs e) {
            currentConfig.AutoStartServer = viewModel.AutoStartServer;
            currentConfig.ListeningPort = viewModel.ListeningPort;
            this.DialogResult = true;
        }

    }

    public class SettingsWindowViewModel : INotifyPropertyChanged {

        private int listeningPort;
        private bool autoStartServer;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigning through the properties raises PropertyChanged, but no handler is attached yet
        /// during construction.
        /// </summary>
        public SettingsWindowViewModel(ServerConfig source) {
            this.ListeningPort = source.ListeningPort;
            this.AutoStartServer = source.AutoStartServer;
        }
        
        public int ListeningPort {
            get { return listeningPort; }
            set {
                if (value != listeningPort ) {
                    listeningPort = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ListeningPort)));
                }
            }
        }

        public bool AutoStartServer {
            get { return autoStartServer; }
            set {
                if (value != autoStartServer) {
                    autoStartServer = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AutoStartServer)));
                }
            }
        }

    }

}
