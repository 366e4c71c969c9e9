using System.Windows;

namespace LANVERIX.Mgr
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
	}
}
