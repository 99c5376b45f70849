// Stand-in for Unity's Resources folder: files under Resources/ of the build output, found by the path the code gives (extension .json).
using System;
using System.IO;

namespace ni.serialization
{
	public static partial class Resources
	{
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static string LoadText(string path)
		{
			foreach (var candidate in new[] { path + ".json", path, path + ".txt" })
			{
				var file = Path.Combine(root, candidate);
				if (File.Exists(file))
				{
					return File.ReadAllText(file);
				}
			}
			return null;
		}
	}
}
