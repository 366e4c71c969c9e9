/*
 * Holds the main window's state. It connects to the root service, makes sure the license service
 * is configured and running, then exposes its license manager and tracks the current selections.
 * Construction only creates the root service client. Setup must run before StartServer, StopServer
 * or Manager are used, because it assigns Service and Manager. Starting or stopping the server
 * updates IsServerRunning, which keeps ServerMessage in step.
 */
using LANVERIX.Models;
using LANVERIX.Mgr.Tools;
using LANVERIX.Server.Config;
using LANVERIX.Server.LicenseManager;
using LANVERIX.Server.Service;
using LANVERIX.Server.Service.LicenseManager;
using System;
using System.ComponentModel;

namespace LANVERIX.Mgr {
    public class MainWindowViewModel : INotifyPropertyChanged {

        private ProductKey selectedProductKey;
        private Group selectedGroup;
        private bool isServerRunning;
        private Session selectedSession;
        private CheckOut selectedCheckOut;
        public event PropertyChangedEventHandler PropertyChanged;

        public ILicenseManager Manager { get; private set; }
        public LANVERIX.Server.Profile.AccountProfile Profile { get; private set; }
        public ICSLMService Service { get; private set; }

        /// <summary>
        /// Matches the text shown while IsServerRunning is false, its starting value.
        /// </summary>
        string serverMessage = "Server is not running";

        public MainWindowViewModel() {
            // Shared through the static Current property, which FirstRunSetupWindow also uses when
            // configuring an account.
            LANVERIXRootServiceContext.Current = new LANVERIXRootServiceClient().GetService();
        }

        /// <summary>
        /// Every failure is reported by throwing, so the caller decides whether the application can
        /// go on.
        /// </summary>
        public void Setup() {

            // First-run setup runs only when the service is not configured and FirstRunSetup
            // reports it is required; cancelling it aborts Setup.
            if(!LANVERIXRootServiceContext.Current.IsConfigured()) {
                FirstRunSetup setup = new FirstRunSetup();
                if(setup.IsRequired) {
                    var result = setup.Run();
                    if(result == false) {
                        throw new Exception("First run setup was canceled");
                    }
                }
            }

            if(!LANVERIXRootServiceContext.Current.IsServiceRunning()) {
                var result = LANVERIXRootServiceContext.Current.StartService();
                // NotConfigured and Error throw at once; any other result falls through to the
                // running check below.
                switch (result) {
                    case StartupResult.NotConfigured:
                        throw new Exception("The service is not configured properly");                        
                    case StartupResult.Error:
                        throw new Exception("There was an error starting service");
                    default:
                        break;
                }
            }

            // Checked again so that a start that returned without error but did not leave the
            // service running still stops Setup here.
            if (!LANVERIXRootServiceContext.Current.IsServiceRunning()) {
                throw new Exception("LANVERIX Root service is not running");
            }

            this.Service = new LANVERIXServiceClient();
            // Init receives ServerConfigFile.Current, and Manager is read only after Init.
            Service.Init(ServerConfigFile.Current);
            this.Manager = Service.Manager;
        }

        public void StartServer() {
            // Stopping first makes this a restart when the server is already running.
            StopServer();
            this.Service.StartServer();
            // The state is read back from the service rather than assumed, so a failed start
            // leaves IsServerRunning false.
            IsServerRunning = this.Service.IsRunning;
        }

        public void StopServer() {
            this.Service.StopServer();
            IsServerRunning = this.Service.IsRunning;
        }

        /// <summary>
        /// Changing the flag also sets ServerMessage, so the two agree after every assignment.
        /// </summary>
        public bool IsServerRunning {
            get {
                return isServerRunning;
            }
            set {
                if(value != isServerRunning) {
                    isServerRunning = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsServerRunning)));
                    if(isServerRunning) {
                        this.ServerMessage = "Server is running";
                    } else {
                        this.ServerMessage = "Server is not running";
                    }
                }
            }

        }

        public string ServerMessage {
            get { return serverMessage; }
            set {
                if(value != serverMessage) {
                    serverMessage = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ServerMessage)));
                }
            }

        }

        /// <summary>
        /// Each Selected property holds the item picked in its list and raises PropertyChanged only
        /// when the reference changes.
        /// </summary>
        public ProductKey SelectedProductKey {
            get { return selectedProductKey; }
            set {
                if(value != selectedProductKey) {
                    selectedProductKey = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedProductKey)));
                }
            }
        }

        public Session SelectedSession {
            get { return selectedSession; }
            set {
                if (value != selectedSession) {
                    selectedSession = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedSession)));
                }
            }
        }

        public Group SelectedGroup {
            get { return selectedGroup; }
            set {
                if(value != selectedGroup) {
                    selectedGroup = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedGroup)));
                }
            }
        }

        public CheckOut SelectedCheckOut {
            get { return selectedCheckOut; }
            set {
                if(value != selectedCheckOut) {
                    selectedCheckOut = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedCheckOut)));
                }
            }
        }

    }

}
