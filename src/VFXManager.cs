using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps one instance of each configured effect per type and moves it to where it is asked to play.
/// </summary>
public class VFXManager : PersistentSingleton<VFXManager>
{
	public enum VFXType
	{
		None,
		Radius1,
		Radius2,
		Boss,
		WoodenCrash1,
		WoodenCrash2,
		GetMoney,
		MoneyExplode,
		DieSandR1,
		BranchCrashSmall,
		BranchCrashBig,
		Radius2_Front
	};

	public enum TransformMode
	{
		DeadPosition,
		Screen,
		DeadPositionRandomRotation
	};


	/// <summary>
	/// Representa un efecto de partícula.
	/// </summary>
	[System.Serializable]
	public struct VFXStruct
	{
		public VFXType type;
		public DoEvent prefab;
		public TransformMode tMode;
	}

	public VFXStruct[] prefabsSetup;

	/// <summary>
	/// La cantidad de VFXs que hay.
	/// </summary>
	private Dictionary<VFXType, List<VFXStruct>> vfxs;

	protected override void Awake()
	{
		base.Awake();

		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnSceneLoaded(Scene arg0, LoadSceneMode arg1)
	{
		// Scene loads before Start has built the table are ignored.
		if (vfxs == null)
		{
			return;
		}

		foreach (var item in vfxs)
		{
			foreach (var vfx in item.Value)
			{
				// Toggling each instance off and on reruns its enable logic after a new scene
				// loads.
				vfx.prefab.gameObject.SetActive(false);
				vfx.prefab.gameObject.SetActive(true);
			}
		}
	}

	public void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	/// <summary>
	/// Pone en marcha todos los efectos.
	/// </summary>
	void Start()
	{
		// Built once, here or by a Play that comes before Start.
		if (vfxs != null) return;
		vfxs = new Dictionary<VFXType, List<VFXStruct>>();

		foreach (var item in prefabsSetup)
		{
			// None is reserved as the "no effect" value and skipped.
			if (item.type == VFXType.None)
			{
				Debug.LogError("Dying particles with NONE in setup. Look at it. Now.");
				continue;
			}

			if (!vfxs.ContainsKey(item.type))
			{
				vfxs[item.type] = new List<VFXStruct>(1);
			}

			// Several entries can share a type; Play then picks one of them at random.
			vfxs[item.type].Add(StartVFX(item));
		}
	}

	/// <summary>
	/// Crea e inicializa los efectos.
	/// </summary>
	/// <returns>El sistema inicializado.</returns>
	/// <param name="vfx">La referencia al prefab.</param>
	VFXStruct StartVFX(VFXStruct vfx)
	{
		// The prefab field is replaced by the parented instance, so later code moves that single
		// object rather than spawning.
		vfx.prefab = Instantiate(vfx.prefab);
		vfx.prefab.transform.SetParent(transform);
		return vfx;
	}

	/// <summary>
	/// Inicia el efecto para que se reproduzca.
	/// </summary>
	/// <param name="position">La posición del efecto.</param>
	/// <param name="type">El tipo de efecto.</param>
	public void Play(Vector2 position, VFXType type)
	{
		// Built here when an effect is asked for before Start.
		if (vfxs == null) Start();

		if (type == VFXType.None || !vfxs.ContainsKey(type))
		{
			Debug.LogError("What!? Trying to play a type of dying particles that doesn't exist!");
			return;
		}

		// Random.Range with int bounds excludes Count, so every entry can be picked.
		Play(vfxs[type][Random.Range(0, vfxs[type].Count)], position);
	}

	/// <summary>
	/// Inicia el efecto para que se reproduzca.
	/// </summary>
	/// <param name="vfx">La referencia al efecto de partículas.</param>
	/// <param name="position">La posición del efecto.</param>
	void Play(VFXStruct vfx, Vector2 position)
	{
		switch (vfx.tMode)
		{
			case TransformMode.DeadPosition:
				vfx.prefab.transform.position = position;
				break;
			case TransformMode.DeadPositionRandomRotation:
				vfx.prefab.transform.position = position;
				// Rotation accumulates on the shared instance, so each play adds a new random turn
				// to the last one.
				vfx.prefab.transform.Rotate(0, 0, Random.value * 360);
				break;
			case TransformMode.Screen:
				// Screen mode ignores the given position and uses the camera's x and y.
				vfx.prefab.transform.position = (Vector2)Camera.main.transform.position;
				break;
			default:
				vfx.prefab.transform.position = position;
				break;
		}
		
		vfx.prefab.InvokeEvent();
	}
}
