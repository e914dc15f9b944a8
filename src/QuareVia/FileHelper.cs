using System.IO;

namespace QuareVia
{
	/// <summary>
	/// File access for the save files under the persistent data path.
	/// </summary>
	public static class FileHelper
	{
		public static bool FileExists(string path)
		{
			return File.Exists(path);
		}

		public static void FileDelete(string path)
		{
			File.Delete(path);
		}
	}
}
