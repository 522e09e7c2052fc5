/*
 * Keeps an object following its parent horizontally while pinning its world height to Delta.
 */
using UnityEngine;

public class FixToGroud : MonoBehaviour
{
	protected Vector3 ParentOffset;

	public float Delta = 0.01f;

	private void Awake()
	{
		if (base.transform.parent != null)
		{
			// The offset is captured once, in world axes, so parent rotation does not move it.
			ParentOffset = base.transform.position - base.transform.parent.position;
		}
	}

	private void Update()
	{
		// Reads the parent every frame, so the object needs a parent.
		base.transform.position = new Vector3(base.transform.parent.position.x + ParentOffset.x, Delta, base.transform.parent.position.z + ParentOffset.z);
	}
}
