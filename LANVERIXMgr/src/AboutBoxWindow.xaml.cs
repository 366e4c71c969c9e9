/*
 * Shows the about dialog. On load it puts the file version of the running assembly into the
 * version label. Two click handlers open web pages through the shell, and the close button
 * dismisses the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Reflection;

namespace LANVERIX.Mgr
{
	/// <summary>
	/// Interaction logic for AboutBoxWindow.xaml
	/// </summary>
	public partial class AboutBoxWindow : Window
	{
		public AboutBoxWindow()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Chains to the parameterless constructor for InitializeComponent, then sets Owner so the
		/// dialog stays tied to the calling window.
		/// </summary>
		public AboutBoxWindow(Window owner) : this()
		{
			Owner = owner;
		}

		private void close_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void website_Click(object sender, RoutedEventArgs e)
		{
			Process.Start("http://www.vendor.example/");
		}


		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			FileVersionInfo v = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
			versionLabel.Text = v.FileVersion.ToString();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Process.Start("http://www.vendor.example/lanverix");
		}
		
	}
}
