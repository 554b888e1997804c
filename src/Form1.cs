using System.Windows.Forms;

namespace ToPajek
{
	/// <summary>
	/// The program's main window.
	/// </summary>
	public class Form1 : Form
	{
	}
}
