// Stand-in for Unity's Resources folder: files under Resources/ of the build output, found by the path the code gives (extension .json).
using System;
using System.IO;

namespace ni.serialization
{
	public static partial class Resources
	{
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>The text of Resources/&lt;path&gt;.json, or null where there is none.</summary>
		public static string LoadText(string path)
		{
			var file = Path.Combine(root, path + ".json");
			return File.Exists(file) ? File.ReadAllText(file) : null;
		}
	}
}
