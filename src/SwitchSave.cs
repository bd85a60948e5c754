/*
 * Keeps a single instance, reachable through Instance(), alive across scene loads: the first Awake
 * claims the static slot and calls DontDestroyOnLoad, and any later copy destroys its own
 * GameObject immediately.
 */
using UnityEngine;

public class SwitchSave : MonoBehaviour {
	private static SwitchSave inst;
	private bool hasInitilized;

	public static SwitchSave Instance() {
		return inst;
	}

	void Awake() {
		if (inst != null) {
			Object.DestroyImmediate(this.gameObject);
		} else {
			inst = this;
			DontDestroyOnLoad(this.gameObject);
		}
	}
	void OnDestroy() {
		if (inst.gameObject == this.gameObject) {
			
		}
	}
	public void Delete(string fileName) {
		if (!hasInitilized)
			return;
	}

	public bool Exist(string fileName) {
		return true;
	}

	public void Copy(string fileName, string newFileName) {
		
	}

	public void Save(byte[] saveData, string fileName) {
		if (!hasInitilized)
			return;
	}

	public byte[] Load(string fileName) {
		return null;
	}
}
