using System.IO;

namespace GarviRio {
	/// <summary>
	/// This class maps to the .NET file i/o interface
	/// This class is intended to be replaced on platforms (such as teh Wii)
	/// where the .NET file io interface is either not present or not the
	/// prefered i/o method.
	/// </summary>
	public class FileIO {
		/// <summary>
		/// Read the entire contents of the file to a string and then close the file
		/// </summary>
		public static string ReadAllText(string path)
		{
			// Exceptions from File, such as a missing file, pass straight to the caller.
			return File.ReadAllText(path);
		}
		
		/// <summary>
		/// Write the given string to the file and close the file.
		/// </summary>
		/// <param name="contents">
		/// A <see cref="System.String"/> containing the content to be written.
		/// </param>
		public static void WriteAllText(string path, string contents)
		{
			// Creates or overwrites the file, but does not create missing folders.
			File.WriteAllText(path, contents);
		}
		
		/// <summary>
		/// Deletes the specified file.
		/// </summary>
		/// <param name="path">
		/// A <see cref="System.String"/> containing the relative path to the
		/// file to be deleted
		/// </param>
		public static void Delete(string path)
		{
			// A file that does not exist is not an error here.
			File.Delete(path);
		}
	}
}
