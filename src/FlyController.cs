/*
 * Spectator camera that either orbits a watched player or flies freely, then copies its pose onto
 * the main camera. Input is read only while the cursor is locked. Free flight is used when nobody
 * is alive, when no watchable player is found, or while X is held in DebugFilm mode.
 */
using System;
using UnityEngine;

public class FlyController : MonoBehaviour
{
	public float FlySpeed = 1f;

	public float MouseSensitivity = 0.5f;

	private float Zoom = 10f;

	[HideInInspector]
	public GameManager GameManager;

	[HideInInspector]
	public int WatchingPlayerId;

	[HideInInspector]
	public Vector2 RotateAngle;

	private Vector3 _positionVelocity;

	private Vector3 _lookTarget;

	/// <summary>
	/// Debug toggle that snaps the look target to the player's position instead of smoothing toward
	/// a point one unit above.
	/// </summary>
	private bool HardZoom;

	private void Awake()
	{
		GameManager = FindObjectOfType<GameManager>();
	}

	private void Update()
	{
		bool switchTarget = false;
		Vector3 move = Vector3.zero;
		Vector2 look = Vector2.zero;
		if (Cursor.lockState == CursorLockMode.Locked)
		{
			switchTarget = Input.GetButtonDown("Fire1");
			move = new Vector3(Input.GetAxis("Horizontal") + Input.GetAxis("JoystickHorizontal"), 0.0f, Input.GetAxis("Vertical") + Input.GetAxis("JoystickVertical"));
			look = new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));
		}
		bool freeFlight = GameManager.PlayersAlive == 0 || (Input.GetKey(KeyCode.X) && GameManager.DebugFilm);
		// The Count check comes before IsWatchable, so an index past the end of Players is never
		// looked up.
		if (!freeFlight && (switchTarget || GameManager.Players.Count <= WatchingPlayerId || !IsWatchable(WatchingPlayerId)))
		{
			// Wraps to the next player: with 3 players and id 2 the next is 0, and if 0 is not
			// watchable the loop moves on to 1.
			WatchingPlayerId = (WatchingPlayerId + 1) % GameManager.Players.Count;
			// Runs Count times, but once a watchable id is found the check fails and the id stays
			// put.
			for (int i = 0; i < GameManager.Players.Count; i++)
			{
				if (!IsWatchable(WatchingPlayerId))
				{
					WatchingPlayerId = (WatchingPlayerId + 1) % GameManager.Players.Count;
				}
			}
			if (!IsWatchable(WatchingPlayerId))
			{
				freeFlight = true;
			}
		}
		if (freeFlight)
		{
			base.transform.position += base.transform.rotation * move * FlySpeed * Time.deltaTime;
			base.transform.rotation = Quaternion.Euler(base.transform.rotation.eulerAngles.x - look.y, base.transform.rotation.eulerAngles.y + look.x, base.transform.rotation.eulerAngles.z);
			Zoom = 10f;
		}
		else
		{
			RotateAngle.x += look.x;
			RotateAngle.x %= 360f;
			RotateAngle.y -= look.y;
			// Pitch is kept between 5 and 85 degrees so the camera stays above the player.
			RotateAngle.y = Mathf.Clamp(RotateAngle.y, 5f, 85f);
			Quaternion yaw = Quaternion.AngleAxis(RotateAngle.x, Vector3.up);
			Quaternion pitch = Quaternion.AngleAxis(RotateAngle.y, yaw * Vector3.right);
			_lookTarget = Vector3.SmoothDamp(_lookTarget, GameManager.Players[WatchingPlayerId].transform.position + Vector3.up, ref _positionVelocity, 0.2f);
			if (Input.GetKeyDown(KeyCode.I) && GameManager.DebugFilm)
			{
				HardZoom = !HardZoom;
			}
			if (HardZoom && GameManager.DebugFilm)
			{
				_lookTarget = GameManager.Players[WatchingPlayerId].transform.position;
			}
			Zoom += Input.mouseScrollDelta.y / 3f;
			// Places the camera Zoom units back from the look target along the combined rotation;
			// scrolling changes Zoom in steps of a third.
			base.transform.position = _lookTarget - pitch * yaw * Vector3.forward * Zoom;
			base.transform.rotation = Quaternion.LookRotation(_lookTarget - base.transform.position, Vector3.up);
		}
		Camera.main.transform.position = base.transform.position;
		Camera.main.transform.rotation = base.transform.rotation;
	}

	private bool IsWatchable(int playerId)
	{
		return this.GameManager.Players[playerId] != null && (this.GameManager.Players[playerId].PlayerInfo.State == PlayerInfo.PlayerStateCode.Play || this.GameManager.Players[playerId].PlayerInfo.State == PlayerInfo.PlayerStateCode.EndCut);
	}
}
