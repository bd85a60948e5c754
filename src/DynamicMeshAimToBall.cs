/*
 * Creates a fresh Mesh in Awake and gives it to the required MeshFilter, so edits touch only this
 * instance. SetAim records the direction and force, then calls UpdateMesh.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class DynamicMeshAimToBall : MonoBehaviour
{
	MeshFilter filter;
	Mesh mesh;

	private Vector2 _dir;
	private float _force;

	public int subdivisions = 6;

	private void Awake()
	{
		filter = GetComponent<MeshFilter>();

		mesh = new Mesh();
		filter.mesh = mesh;
	}
	[Button]
	public void Test()
	{
	}
	protected void UpdateMesh()
	{

	}

	public void SetAim(Vector2 direction, float force)
	{
		_dir = direction;
		_force = force;

		UpdateMesh();
	}
}
