using System;
using System.Windows.Forms;
using MindFusion.Applications.XmlViewer;

namespace Descriptors
{
	/// <summary>
	/// Summary description for Program.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(params string[] args)
		{
			// Visual styles and the text-rendering default must be set before the first form is
			// created, so both calls come ahead of MainForm.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			var mainForm = new MainForm();
			// The loader reports progress through Invoke, which needs the window handle.
			IntPtr handle = mainForm.Handle;
			// Only the first command-line argument is opened; any others are ignored.
			if (args.Length > 0)
				mainForm.OpenFileAsync(args[0]);
			Application.Run(mainForm);
		}
	}
}
