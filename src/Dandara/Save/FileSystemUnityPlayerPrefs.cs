/*
 * Keeps saves in Unity PlayerPrefs: each byte array is serialized with BinaryFormatter,
 * Base64-encoded and stored as a string under the file name plus "_banana". A positive fakeTime
 * makes the store unready, and each ReSync then waits that many seconds through a DOTween delayed
 * call before becoming ready and raising the update callback. While unready, HasFile reports
 * false, Save and Delete do nothing, and Load returns null.
 */
using DG.Tweening;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Dandara.Save
{
	public class FileSystemUnityPlayerPrefs : IFileSystem
	{
		private DelFileSystemUpdated _systemUpdated;
		private const string FILENAME_POSTFIX = "_banana";

		private bool _isReady = false;
		private float _fakeTime = 0.0f;
		private Tween _tween = null;

		/// <summary>
		/// With a fakeTime of zero or less, the store is ready at once and ReSync never delays;
		/// with a positive value, it stays unready until the first ReSync's delay ends.
		/// </summary>
		public FileSystemUnityPlayerPrefs(float fakeTime = 0.0f)
		{
			if (fakeTime > 0.0f)
			{
				_fakeTime = fakeTime;
			}
			else
			{
				_isReady = true;
			}
		}

		private static string GetDataKey(string fileName)
		{
			return fileName + FILENAME_POSTFIX;
		}

		public void ConfigCallback(DelFileSystemUpdated systemUpdated)
		{
			_systemUpdated = systemUpdated;
		}

		public void ReSync()
		{
			// The null-tween check keeps a second ReSync during a running delay from starting
			// another timer.
			if (_fakeTime > 0.0f && _tween == null)
			{
				_isReady = false;
				// The final true makes the delay ignore Time.timeScale, so it also elapses while
				// the game is paused.
				_tween = DOVirtual.DelayedCall(_fakeTime, SetReady, true);
			}
			SystemUpdated();
		}

		public bool CanMultipleReSync()
		{
			return _fakeTime > 0.0f;
		}

		public bool IsReady()
		{
			return _isReady;
		}
		public bool HasFile(string fileName)
		{
			if (!IsReady())
			{
				return false;
			}

			return PlayerPrefs.HasKey(GetDataKey(fileName));
		}

		public void Delete(string fileName)
		{
			if (!IsReady())
			{
				return;
			}

			PlayerPrefs.DeleteKey(GetDataKey(fileName));
			PlayerPrefs.Save();
			SystemUpdated();
		}

		public void Save(string fileName, byte[] data)
		{
			if (!IsReady())
			{
				return;
			}

			PlayerPrefs.SetString(GetDataKey(fileName), SerializeToString(data));
			PlayerPrefs.Save();
			SystemUpdated();
		}

		public byte[] Load(string fileName)
		{
			if (!IsReady())
			{
				return null;
			}

			if (!HasFile(fileName))
			{
				return null;
			}

			string fileContents = PlayerPrefs.GetString(GetDataKey(fileName));
			// An empty stored string is treated as no file.
			if (fileContents == string.Empty)
			{
				return null;
			}

			return DeserializeFromString<byte[]>(fileContents);
		}

		public void Dispose()
		{
			PlayerPrefs.Save();
		}

		private void SystemUpdated()
		{
			if (_systemUpdated != null)
				_systemUpdated();
		}

		private void SetReady()
		{
			_isReady = true;
			_tween = null;
			SystemUpdated();
		}

		private static T DeserializeFromString<T>(string toDeserialize) where T : class
		{
			Byte[] bytes = Convert.FromBase64String(toDeserialize);
			var bf = new BinaryFormatter();
			var ms = new MemoryStream(bytes);
			return bf.Deserialize(ms) as T;
		}

		private static string SerializeToString<T>(T toSerialize) where T : class
		{
			var ms = new MemoryStream();
			var bf = new BinaryFormatter();
			using (ms)
			{
				bf.Serialize(ms, toSerialize);
			}
			return Convert.ToBase64String(ms.ToArray());
		}
	}
}
