/*
 * Shows progress by setting a bar image's fill amount from a fraction.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpUI : MonoBehaviour
{
	public Image Bar;

	public void SetProcess(float process)
	{
		Bar.fillAmount = process;
	}
}
