using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using MindFusion.Applications.XmlViewer;
using MindFusion.WinForms.Controls;
using Xunit;

// Windows Forms and the drawing libraries under it are used from one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives MainForm as a user would: calls its handlers, answers its dialogs and pumps messages.
/// Settings go to a folder of the test run's own.
/// </summary>
static class Ui
{
	static Ui()
	{
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", TempDir());
	}

	public static string TempDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "xmlviewer-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string File(string xml, string name = "test.xml")
	{
		string path = Path.Combine(TempDir(), name);
		System.IO.File.WriteAllText(path, xml);
		return path;
	}

	public static MainForm NewForm()
	{
		// answers a failed test left waiting must not answer this test's dialogs
		foreach (var timer in timers)
			timer.Stop();
		timers.Clear();
		var form = new MainForm();
		form.Show();
		return form;
	}

	/// <summary>Restarts: closes the form (saving its settings) and opens a new one.</summary>
	public static MainForm Restart(MainForm form)
	{
		form.Close();
		form.Dispose();
		return NewForm();
	}

	public static FastTreeView Open(MainForm form, string path)
	{
		Task<bool> task = form.OpenFileAsync(path);
		WaitFor(() => task.IsCompleted);
		Assert.True(task.Result);
		return View(form);
	}

	public static void WaitFor(Func<bool> condition)
	{
		DateTime end = DateTime.Now.AddSeconds(20);
		while (!condition())
		{
			Assert.True(DateTime.Now < end, "timed out");
			Application.DoEvents();
			Thread.Sleep(5);
		}
	}

	/// <summary>The tree of the selected document tab.</summary>
	public static FastTreeView View(MainForm form)
	{
		return (FastTreeView)Call(form, "GetSelectedView");
	}

	public static IEnumerable<T> Find<T>(Control parent)
	{
		foreach (Control child in parent.Controls)
		{
			if (child is T)
				yield return (T)(object)child;
			foreach (T found in Find<T>(child))
				yield return found;
		}
	}

	/// <summary>Calls a private method of the form, such as a menu handler.</summary>
	public static object Call(object target, string method, params object[] args)
	{
		MethodInfo info = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
			.First(m => m.Name == method && m.GetParameters().Length == args.Length);
		return info.Invoke(target, args);
	}

	/// <summary>Clicks a menu item or button through its handler.</summary>
	public static void Click(MainForm form, string handler)
	{
		Call(form, handler, form, EventArgs.Empty);
	}

	public static T Field<T>(object target, string name)
	{
		return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	public static ToolStripItem Status(MainForm form)
	{
		return Find<StatusStrip>(form).Single().Items["statusMessage"];
	}

	/// <summary>
	/// Answers the next modal dialogs in order: each step gets the dialog (a Form, or Mono's
	/// message box form) and returns the result that closes it, or None to leave it open.
	/// </summary>
	public static List<string> Answer(params Func<Form, DialogResult>[] steps)
	{
		var seen = new List<string>();
		var timer = new System.Windows.Forms.Timer { Interval = 20 };
		int next = 0;
		Form last = null;
		timer.Tick += (s, e) =>
		{
			Form modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
			if (modal == null || modal == last)
				return;
			last = modal;
			seen.Add(modal.Text);
			modal.DialogResult = steps[next](modal);
			if (++next == steps.Length)
				timer.Stop();
		};
		timer.Start();
		timers.Add(timer);
		return seen;
	}

	static readonly List<System.Windows.Forms.Timer> timers = new List<System.Windows.Forms.Timer>();

	public static Func<Form, DialogResult> Reply(DialogResult result)
	{
		return f => result;
	}
}
