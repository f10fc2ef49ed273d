/*
 * Checks that SaveSettings then LoadSettings restores Settings.Global, and that a damaged stored
 * file leaves the in-memory values as they were; both tests share that static object and that
 * stored file.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Policy;
using DbObjer;
using Xunit;

public class SettingsTests
{
	// The store that the program's own assembly gets from GetUserStoreForAssembly.
	static IsolatedStorageFile ProgramStore()
	{
		return IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null,
			typeof(Settings).Assembly.Evidence, typeof(Url));
	}

	[Fact]
	public void SavedSettingsComeBackOnLoad()
	{
		Settings.Global.TemplateDirectory = "/templates/saved";
		Settings.SaveSettings();
		// Changed after saving, so the assertion passes only if the value came back from the file.
		Settings.Global.TemplateDirectory = "/templates/changed";

		Settings.LoadSettings();

		Assert.Equal("/templates/saved", Settings.Global.TemplateDirectory);
	}

	[Fact]
	public void ADamagedFileIsNotLoaded()
	{
		Settings.Global.TemplateDirectory = "/templates/saved";
		Settings.SaveSettings();
		// Overwrites the file in the program's store with text that is not well-formed XML.
		using (IsolatedStorageFileStream file = new IsolatedStorageFileStream("DbObjerSettings.xml", FileMode.Create, FileAccess.Write, ProgramStore()))
		using (StreamWriter writer = new StreamWriter(file))
			writer.Write("<damaged");
		Settings.Global.TemplateDirectory = "/templates/kept";

		Settings.LoadSettings();

		Assert.Equal("/templates/kept", Settings.Global.TemplateDirectory);
	}
}
