/*
 * Abstract base whose component switches itself off in Start, so it stays disabled after startup.
 */
using UnityEngine;

public abstract class StartTag : MonoBehaviour
{
	private void Start()
	{
		base.enabled = false;
	}
}
