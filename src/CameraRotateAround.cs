/*
 * Orbits this object around the target each physics step at radius Distance.x and height
 * Distance.y. It then pulls each axis toward the target center and turns to face it.
 */
using UnityEngine;

public class CameraRotateAround : MonoBehaviour
{
	public GameObject Target;
	public Vector2 Distance = new Vector2(20f, 5f);
	protected float Angle;
	public Vector3 LerpTarget = new Vector3(0f, 0f, 0f);
	public Vector3 TargetOffset = new Vector3(0f, 0f, 0f);

	public float Speed = 10f;

	private void Start()
	{
	}

	private void FixedUpdate()
	{
		Angle += Time.deltaTime * Speed;
		Vector3 center = Target.transform.position + TargetOffset;
		base.transform.position = center + Quaternion.AngleAxis(Angle, Vector3.up) * (Vector3.forward * Distance.x) + Vector3.up * Distance.y;
		// Each LerpTarget component blends its axis from the orbit toward the center, where 0
		// keeps the orbit and 1 sits on the center; with Distance.y 5 and LerpTarget.y 0.5 the
		// height ends 2.5 above center.
		base.transform.position = new Vector3(Mathf.Lerp(base.transform.position.x, center.x, LerpTarget.x), Mathf.Lerp(base.transform.position.y, center.y, LerpTarget.y), Mathf.Lerp(base.transform.position.z, center.z, LerpTarget.z));
		base.transform.LookAt(center);
	}
}
