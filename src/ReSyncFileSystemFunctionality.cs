/*
 * Shows its game object only while the current store supports repeated resyncs, refreshing on
 * Start and on every save-system update. It also exposes a button that triggers a resync.
 */
using Dandara.Save;
using UnityEngine;

public class ReSyncFileSystemFunctionality : MonoBehaviour
{
	public bool dependency = true;

	void Awake()
	{
		if (dependency)
		{
			FileSystemManager.OnSaveSystemUpdated += OnFileSystemUpdated;
		}
	}

	void Start()
	{
		if (dependency)
		{
			OnFileSystemUpdated();
		}
	}

	void OnDestroy()
	{
		if (dependency)
		{
			FileSystemManager.OnSaveSystemUpdated -= OnFileSystemUpdated;
		}
	}

	void OnFileSystemUpdated()
	{
		if (dependency)
		{
			// The handler stays subscribed while the object is inactive, so a later update can
			// show it again.
			gameObject.SetActive(FileSystemManager.CanMultipleReSync());
		}
	}

	[Button]
	public void ReSync()
	{
		FileSystemManager.ReSync();
	}
}
