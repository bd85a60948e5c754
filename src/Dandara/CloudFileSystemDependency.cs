/*
 * Shows or hides its game object depending on whether cloud saves are supported. It re-checks each
 * time FileSystemManager raises its support-changed event, applies the state once in Start, and
 * unsubscribes in OnDestroy so the static event keeps no destroyed object.
 */
using Dandara.Save;
using UnityEngine;

namespace Dandara {
	public class CloudFileSystemDependency : MonoBehaviour {

		/// <summary>
		/// When true, the logic is inverted: the object stays active only while cloud saves are
		/// unsupported.
		/// </summary>
		public bool offWhenAvailable;

		private void Awake() {
			FileSystemManager.OnCloudFileSystemSupportChanged += OnCloudFileSystemSupportChanged;
		}

		private void Start() {
			OnCloudFileSystemSupportChanged();
		}

		private void OnDestroy() {
			FileSystemManager.OnCloudFileSystemSupportChanged -= OnCloudFileSystemSupportChanged;
		}
		
		private void OnCloudFileSystemSupportChanged() {
			if(!offWhenAvailable) {
				gameObject.SetActive(FileSystemManager.HasCloudSaveSupport());
			} else {
				gameObject.SetActive(!FileSystemManager.HasCloudSaveSupport());
			}
		}
	}
}
