/*
 * Stores each save as a file under Application.persistentDataPath named after the save with a
 * ".banana" extension; for example, "Slot1" becomes ".../Slot1.banana". The store is always ready,
 * and ReSync, Save and Delete each raise the update callback.
 */
using System.IO;
using UnityEngine;

namespace Dandara.Save
{
	public class FileSystemUnityDefault : IFileSystem
	{
		private DelFileSystemUpdated _systemUpdated;

		public void ConfigCallback(DelFileSystemUpdated systemUpdated)
		{
			_systemUpdated = systemUpdated;
		}

		public void ReSync()
		{
			SystemUpdated();
		}

		public bool CanMultipleReSync()
		{
			return false;
		}

		public bool IsReady()
		{
			return true;
		}
		public bool HasFile(string fileName)
		{
			return File.Exists(GetSavePath(fileName));
		}

		public void Delete(string fileName)
		{
			File.Delete(GetSavePath(fileName));
			SystemUpdated();
		}

		public void Save(string fileName, byte[] data)
		{
			File.WriteAllBytes(GetSavePath(fileName), data);
			SystemUpdated();
		}

		public byte[] Load(string fileName)
		{
			// A missing file gives null rather than an exception.
			if (!HasFile(fileName))
			{
				return null;
			}
			return File.ReadAllBytes(GetSavePath(fileName));
		}

		public void Dispose()
		{

		}

		private void SystemUpdated()
		{
			if (_systemUpdated != null)
				_systemUpdated();
		}

		private string GetSavePath(string saveName)
		{
			return Application.persistentDataPath + "/" + saveName + ".banana";
		}
	}
}
