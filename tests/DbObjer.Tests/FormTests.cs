/*
 * Tests frmMain inside a running Windows Forms message loop. MainEntry.Main and the folder dialog
 * both block in that loop, so the checks run from an Application.Idle handler or from a timer's
 * Tick, which fire inside it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DbObjer;
using Xunit;

public class FormTests
{
	/// <summary>
	/// Kept in the order that SettingsValues returns, because the two arrays are compared element
	/// by element.
	/// </summary>
	static readonly string[] Fields = { "txtConString", "txtDALNamespace", "txtBLLNamespace", "txtUINamespace",
		"txtDALDirectory", "txtBLLDirectory", "txtUIDirectory", "txtKeys", "txtPrefixToIgnore", "txtTemplatePath" };

	static string[] SettingsValues()
	{
		Settings s = Settings.Global;
		return new[] { s.ConnectionString, s.DALNamespace, s.BLLNamespace, s.UINamespace, s.OutputDALDirectory,
			s.OutputBLLDirectory, s.OutputUIDirectory, s.KeyDetectionRegex, s.IgnoreFieldsRegex, s.TemplateDirectory };
	}

	[Fact]
	public void MainOpensTheWindowFromTheSavedSettingsAndSavesThemAtClose()
	{
		Settings.Global.BLLNamespace = "Saved.Business";
		Settings.SaveSettings();
		// Changed only in memory, so the window shows Saved.Business only if Main loads the saved
		// settings again.
		Settings.Global.BLLNamespace = "Not.Saved";

		string title = null;
		string[] shown = null, expected = null;
		EventHandler idle = null;
		idle = delegate
		{
			// Removed at once so the handler runs only one time, although Idle fires whenever the
			// loop empties.
			Application.Idle -= idle;
			Form form = Application.OpenForms.Cast<Form>().Single();
			title = form.Text;
			shown = Fields.Select(name => TestSupport.Find(form, name).Text).ToArray();
			expected = SettingsValues();
			Settings.Global.UINamespace = "Set.While.Open";
			form.Close();
		};
		Application.Idle += idle;
		TestSupport.Call(typeof(MainEntry), null, "Main");

		Assert.Equal("Db Object-er", title);
		Assert.Equal("Saved.Business", shown[2]);
		Assert.Equal(expected, shown);

		// LoadSettings brings back Set.While.Open only if closing the window saved the settings.
		Settings.Global.UINamespace = "Changed";
		Settings.LoadSettings();
		Assert.Equal("Set.While.Open", Settings.Global.UINamespace);
	}

	[Fact]
	public void EachBrowseButtonPutsTheChosenFolderIntoItsField()
	{
		string seed = TestSupport.NewFolder();
		string chosen = Path.Combine(seed, "chosen");
		Directory.CreateDirectory(chosen);
		using (frmMain form = new frmMain())
		{
			form.Show();
			foreach (string[] pair in new[] { new[] { "btnUIPath", "txtUIDirectory" }, new[] { "btnBLLPath", "txtBLLDirectory" },
				new[] { "btnDALPath", "txtDALDirectory" }, new[] { "btnTemplatePath", "txtTemplatePath" } })
			{
				TestSupport.Find(form, pair[1]).Text = seed;
				string seeded = null;
				// The click opens the dialog modally and blocks until OK. This timer's Tick fires
				// in the dialog's loop, reads the path the dialog was seeded with and picks the
				// folder.
				Timer timer = new Timer { Interval = 200 };
				timer.Tick += delegate
				{
					timer.Stop();
					Form dialog = Application.OpenForms.Cast<Form>().Single(f => f != form);
					seeded = ((FolderBrowserDialog)typeof(frmMain).GetField("folderBrowserDialog1",
						System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form)).SelectedPath;
					Choose(dialog.Controls.OfType<TreeView>().Single(), chosen);
					dialog.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
				};
				timer.Start();
				((Button)TestSupport.Find(form, pair[0])).PerformClick();

				Assert.Equal(seed, seeded);
				Assert.Equal(chosen, TestSupport.Find(form, pair[1]).Text);
			}
		}
	}

	/// <summary>
	/// Selects a folder in the dialog's tree as a user would, opening My Computer and then each
	/// folder on the way down from the root.
	/// </summary>
	static void Choose(TreeView tree, string folder)
	{
		// For /tmp/a/chosen, the nodes opened are tagged /, /tmp, /tmp/a and /tmp/a/chosen, each a
		// child of the one before, under the My Computer node.
		TreeNode node = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => (n.Tag as string) == "MyComputer://");
		string[] parts = folder.Trim('/').Split('/');
		foreach (string path in new[] { "/" }.Concat(parts.Select((p, i) => "/" + string.Join("/", parts.Take(i + 1)))))
		{
			node.Expand();
			node = node.Nodes.Cast<TreeNode>().Single(n => (n.Tag as string) == path);
		}
		tree.SelectedNode = node;
	}
}
