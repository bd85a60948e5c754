/*
 * Routes save-slot reads and writes through whichever IFileSystem is current and keeps a second
 * copy of each save under a "Backup" name. Init creates one FileSystemUnityDefault, which serves
 * as both the default and the backup store. It wires each store's update callback to
 * SaveSystemUpdated and selects the current store. Before Init, IsReady is false, so most of the
 * other static methods return early. Saves are SaveManager.SaveState objects serialized with
 * BinaryFormatter. When a cloud store exists and is enabled in player prefs, it becomes current,
 * and the player is offered to upload local slots that the cloud lacks.
 */
using DG.Tweening;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Dandara.Save
{
	public class FileSystemManager : PersistentSingleton<FileSystemManager>
	{
		protected override void Awake()
		{
			base.Awake();
			// Only the object equal to the singleton instance after base.Awake sets up the shared
			// static stores, and the same check in OnDestroy keeps any other object from disposing
			// them.
			if (this == PersistentSingleton<FileSystemManager>.instance)
			{
				Init();
			}
		}

		private void OnDestroy()
		{
			if (this == PersistentSingleton<FileSystemManager>.instance)
			{
				DisposeAll();
			}
		}

		#region Static Members

		private const string TRANSLATION_ID_UPLOAD_LOCAL_MESSAGE = "UI.CloudSave.UploadLocal.Message";
		private const string TRANSLATION_ID_UPLOAD_LOCAL_CONFIRM = "UI.Menu.Command.Confirm";
		private const string TRANSLATION_ID_UPLOAD_LOCAL_CANCEL = "UI.Menu.Command.Cancel";

		private const string BACKUP_PREFIX = "Backup";

		private const PlayerPrefsManager.PlayerPrefsBoolEnum PLAYER_PREFS_CLOUD_ENABLED = PlayerPrefsManager.PlayerPrefsBoolEnum.CloudSaveEnabled;

		public static event DelFileSystemUpdated OnSaveSystemUpdated;
		public static event DelFileSystemUpdated OnCloudFileSystemSupportChanged;

		private static IFileSystem _defaultFileSystem;
		private static IFileSystem _cloudFileSystem;
		/// <summary>
		/// Init points this at the same object as _defaultFileSystem, so it receives the prefixed
		/// copy of every save.
		/// </summary>
		private static IFileSystem _backupFileSystem;

		public static bool HasCloudSaveSupport()
		{
			return _cloudFileSystem != null;
		}

		/// <summary>
		/// Guards one-time setup; later Init calls only resync the current store.
		/// </summary>
		private static bool _initHasBeenCalled = false;

		public static void Init()
		{
			if (!_initHasBeenCalled)
			{
				_initHasBeenCalled = true;
				{
					// Because one instance is both default and backup, "Slot1" and its copy
					// "BackupSlot1" end up side by side in the same folder.
					FileSystemUnityDefault theDefault = new FileSystemUnityDefault();
					_defaultFileSystem = theDefault;
					_backupFileSystem = theDefault;
				}

				if (_defaultFileSystem != null)
				{
					_defaultFileSystem.ConfigCallback(SaveSystemUpdated);
					// SetCurrentSystem resyncs the store, and for the default store that
					// immediately raises OnSaveSystemUpdated.
					SetCurrentSystem(_defaultFileSystem);
				}
				else
				{
					Debug.LogError("Default Save System must be not null");
				}

				if (_cloudFileSystem != null)
				{
					_cloudFileSystem.ConfigCallback(SaveSystemUpdated);

					if (OnCloudFileSystemSupportChanged != null)
						OnCloudFileSystemSupportChanged();

					if (PersistentSingleton<PlayerPrefsManager>.instance != null)
					{
						PersistentSingleton<PlayerPrefsManager>.instance.OnBoolPlayerPrefsChanged += OnBoolPlayerPrefsChanged;
						// Applies the stored cloud setting once right away, so a cloud store
						// enabled earlier becomes current at startup.
						OnBoolPlayerPrefsChanged(PlayerPrefsManager.PlayerPrefsBoolEnum.CloudSaveEnabled, PersistentSingleton<PlayerPrefsManager>.instance.GetBool(PlayerPrefsManager.PlayerPrefsBoolEnum.CloudSaveEnabled));
					}
				}

				if (_backupFileSystem != null)
				{
					_backupFileSystem.ConfigCallback(SaveSystemUpdated);
					_backupFileSystem.ReSync();
				}
			}
			else
			{
				if (_currentFileSystem != null)
				{
					ReSync();
				}
			}

		}

		public static void ReSync()
		{
			if (IsReady())
			{
				_currentFileSystem.ReSync();
			}
		}

		public static bool CanMultipleReSync()
		{
			return _currentFileSystem.CanMultipleReSync();
		}

		public static bool IsReady()
		{
			if (_currentFileSystem == null)
			{
				return false;
			}
			return _currentFileSystem.IsReady();
		}

		public static bool HasSave(string saveName)
		{
			if (!IsReady())
			{
				return false;
			}
			return _currentFileSystem.HasFile(saveName);
		}

		public static void RemoveSave(string saveName)
		{
			Debug.Log("FileSystemManager: RemoveSave " + saveName + ", IsReady: " + IsReady());
			if (!IsReady())
			{
				return;
			}
			_currentFileSystem.Delete(saveName);
			if (_backupFileSystem != null && _backupFileSystem.IsReady())
				_backupFileSystem.Delete(GetBackupSaveName(saveName));
		}

		/// <summary>
		/// Always returns a SaveState: an empty one when the manager isn't ready, the slot is
		/// missing, or its data is empty. It is also empty when neither the current bytes nor the
		/// backup copy deserialize. The backup is read only after the current store's bytes fail to
		/// deserialize, not when they are absent.
		/// </summary>
		public static SaveManager.SaveState LoadSaveState(string saveName)
		{
			Debug.Log("FileSystemManager: LoadSave " + saveName + ", IsReady: " + IsReady());
			SaveManager.SaveState result = new SaveManager.SaveState();

			if (!IsReady())
			{
				return result;
			}
			if (HasSave(saveName))
			{
				byte[] data = _currentFileSystem.Load(saveName);
				if (data.Length > 0)
				{
					try
					{
						using (MemoryStream ms = new MemoryStream(data))
						{
							var bf = new BinaryFormatter();
							result = (SaveManager.SaveState)bf.Deserialize(ms);
						}
					}
					catch (System.Exception e)
					{
						Debug.LogError("No deal loading from current system");
						Debug.LogError("Current System Load Exception: " + e.Message);

						if (_backupFileSystem != null && _backupFileSystem.IsReady())
						{
							data = _backupFileSystem.Load(GetBackupSaveName(saveName));
							if (data != null && data.Length > 0)
							{
								try
								{
									using (MemoryStream ms = new MemoryStream(data))
									{
										var bf = new BinaryFormatter();
										result = (SaveManager.SaveState)bf.Deserialize(ms);
									}
								}
								catch (System.Exception e2)
								{
									Debug.LogError("No deal loading from backup");
									Debug.LogError("Backup System Load Exception: " + e2.Message);
									result = new SaveManager.SaveState();
								}
							}
							else
							{
								Debug.LogError("Nothing found in backup");
							}
						}
					}
				}
				else
				{
					Debug.LogWarning("Got indication that HasSave was true, but nothing was retrieved");
				}
			}
			return result;
		}

		/// <summary>
		/// Does nothing for an empty name, which is SaveManager's value before SetCurrentSaveName
		/// is called, or when no store is ready.
		/// </summary>
		public static void SaveSaveState(string saveName, SaveManager.SaveState state)
		{
			Debug.Log("FileSystemManager: SaveSaveState " + saveName + ", IsReady: " + IsReady());
			if (saveName == string.Empty || !IsReady())
			{
				return;
			}

			// A slot saved for the first time gets "uniqueSaveID" set to the slot name followed by
			// the current local time in round-trip ("o") format. Later saves keep that value
			// because it is stored inside savedObjects.
			if (!HasSave(saveName))
			{
				state.savedObjects["uniqueSaveID"] = saveName + System.DateTime.Now.ToString("o");
			}
			using (MemoryStream ws = new MemoryStream())
			{
				var bf = new BinaryFormatter();
				bf.Serialize(ws, state);
				// The same byte array goes to the current store and, under the backup name, to the
				// backup store.
				byte[] data = ws.ToArray();
				_currentFileSystem.Save(saveName, data);

				if (_backupFileSystem != null && _backupFileSystem.IsReady())
				{
					_backupFileSystem.Save(GetBackupSaveName(saveName), data);
				}
			}
		}

		/// <summary>
		/// _initHasBeenCalled stays true here, so a later Init takes its resync branch, which finds
		/// no current store and does nothing.
		/// </summary>
		public static void DisposeAll()
		{
			if (_cloudFileSystem != null)
			{
				_cloudFileSystem.Dispose();
				_cloudFileSystem = null;
			}

			if (_defaultFileSystem != null)
			{
				_defaultFileSystem.Dispose();
				_defaultFileSystem = null;
			}

			if (_backupFileSystem != null)
			{
				_backupFileSystem.Dispose();
				_backupFileSystem = null;
			}

			_currentFileSystem = null;
		}

		/// <summary>
		/// For example, "Slot2" maps to "BackupSlot2".
		/// </summary>
		private static string GetBackupSaveName(string saveName)
		{
			return BACKUP_PREFIX + saveName;
		}

		#endregion

		#region Update Listeners

		/// <summary>
		/// Set when the cloud store is switched on and cleared only when the slot check actually
		/// runs, so the upload prompts appear at most once per enabling.
		/// </summary>
		static bool _needsToCheckCloudSlots = false;

		private static void SaveSystemUpdated()
		{
			// The slot check waits until both the cloud and local stores report ready; listeners
			// are notified on every update regardless.
			if (_needsToCheckCloudSlots && _cloudFileSystem.IsReady() && _defaultFileSystem.IsReady())
			{
				Debug.Log("FileSystemManager: Save System was updated!");
				CheckCloudSlotsForTransfer();
			}

			if (OnSaveSystemUpdated != null)
				OnSaveSystemUpdated();
		}

		private static void OnBoolPlayerPrefsChanged(PlayerPrefsManager.PlayerPrefsBoolEnum boolEnum, bool val)
		{
			if (boolEnum == PlayerPrefsManager.PlayerPrefsBoolEnum.Invalid)
			{
				val = PersistentSingleton<PlayerPrefsManager>.instance.GetBool(PlayerPrefsManager.PlayerPrefsBoolEnum.CloudSaveEnabled);
			}

			// A true cloud flag selects the cloud store, when one exists, and arms the slot check;
			// a false flag returns to the default store.
			if (boolEnum == PlayerPrefsManager.PlayerPrefsBoolEnum.CloudSaveEnabled)
			{
				if (val)
				{
					if (_cloudFileSystem != null)
					{
						_needsToCheckCloudSlots = true;
						SetCurrentSystem(_cloudFileSystem);
					}
				}
				else
				{
					SetCurrentSystem(_defaultFileSystem);
				}
			}
		}

		#endregion

		#region Cloud Save

		private static IFileSystem _currentFileSystem = null;

		/// <summary>
		/// Selecting the store that is already current does nothing; otherwise the new store is
		/// resynced, which raises its update callback.
		/// </summary>
		private static void SetCurrentSystem(IFileSystem system)
		{
			if (system == _currentFileSystem)
				return;

			_currentFileSystem = system;
			_currentFileSystem.ReSync();
		}

		private static void CheckCloudSlotsForTransfer()
		{
			if (_cloudFileSystem == null || !_cloudFileSystem.IsReady() || !_defaultFileSystem.IsReady())
				return;

			Debug.Log("FileSystemManager: Checking Cloud For Transfers");
			_needsToCheckCloudSlots = false;

			CheckCloudSlotForTransfer("Slot1");
			CheckCloudSlotForTransfer("Slot2");
			CheckCloudSlotForTransfer("Slot3");
		}

		/// <summary>
		/// Prompts only when the cloud lacks the slot, the local store has it, and a
		/// UIMessageManager instance exists. Button 0 copies the local bytes unchanged into the
		/// cloud under the same slot name; any other button leaves the cloud slot empty.
		/// </summary>
		private static void CheckCloudSlotForTransfer(string slotName)
		{
			Debug.Log(slotName + " " + _cloudFileSystem.HasFile(slotName) + " " + _defaultFileSystem.HasFile(slotName) + " " + (PersistentSingleton<UIMessageManager>.instance != null));
			if (!_cloudFileSystem.HasFile(slotName) && _defaultFileSystem.HasFile(slotName) && PersistentSingleton<UIMessageManager>.instance != null)
			{
				Debug.Log("FileSystemManager: Transfer to cloud opportunity!");
				PersistentSingleton<UIMessageManager>.instance.ShowMessage(slotName,
					Translate.Get(TRANSLATION_ID_UPLOAD_LOCAL_MESSAGE),
					(buttonID) =>
					{
						if (buttonID == 0)
						{
							Debug.Log("FileSystemManager: Player Chose to transfer! Yay!");
							_cloudFileSystem.Save(slotName, _defaultFileSystem.Load(slotName));
						}
						else
						{
							Debug.Log("FileSystemManager: Player Chose to keep.. cloud empty");
						}
					},
					Translate.Get(TRANSLATION_ID_UPLOAD_LOCAL_CONFIRM),
					Translate.Get(TRANSLATION_ID_UPLOAD_LOCAL_CANCEL));
			}
		}

		#endregion
	}
}
