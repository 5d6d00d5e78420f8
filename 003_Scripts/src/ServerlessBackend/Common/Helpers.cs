/*
 * Gives file access confined to one subfolder of an SB directory under Unity's persistent data
 * path, with every file name joined onto that base. Reads return null for missing files, saves
 * create the folder and replace any existing file, and listings return an empty list while the
 * folder does not exist.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace ServerlessBackend.Common
{
	internal class Helpers
	{
		public class FileSystem
		{
			private string basePath;
			private const string SBFolder = "SB";

			public FileSystem (string folder)
			{
				var applicationFolder = Path.Combine (Application.persistentDataPath, SBFolder);
				basePath = Path.Combine (applicationFolder, folder);
			}

			public string GetFilePath (string file)
			{
				return Path.Combine (basePath, file);
			}

			public string ReadFile (string file)
			{
				var filePath = GetFilePath (file);

				string read;

				if (File.Exists (filePath)) {
				
					using (Stream source = File.OpenRead (filePath)) {
				
						// StreamReader decodes as UTF-8 by default, which matches the encoding
						// SaveFile writes.
						read = new StreamReader (source).ReadToEnd ();
					}
				} else {
					return null;
				}

				return read;
			}

			public void SaveFile (string file, string contents)
			{
				var filePath = GetFilePath (file);

				if (!Directory.Exists (basePath)) {
					Directory.CreateDirectory (basePath);
				}

				// OpenWrite does not truncate, so without this delete, shorter new contents would
				// leave old trailing bytes.
				if (File.Exists (filePath)) {
					File.Delete (filePath);
				}

				using (Stream source = File.OpenWrite (filePath)) {
					var buffer = System.Text.Encoding.UTF8.GetBytes (contents);
					source.Write (buffer, 0, buffer.Length);
				}
			}

			public void DeleteFile (string file)
			{
				var filePath = GetFilePath (file);

				if (File.Exists (filePath)) {
					File.Delete (filePath);
				}
			}

			public List<string> GetFilesInDir ()
			{
				if (!Directory.Exists (basePath)) {
					return new List<string> ();
				}

				return Directory.GetFiles (basePath).ToList ();
			}

			public List<string> GetFileNamesWithoutExt ()
			{
				// A path ending in save.json yields save, so files differing only by extension
				// give duplicate names.
				var names = GetFilesInDir ().Select (t => Path.GetFileNameWithoutExtension (t));
				return names.ToList ();

			}

			public string GetFilenameWithoutExt (string path)
			{
				return Path.GetFileNameWithoutExtension (path);
			}
		}
	}
}
