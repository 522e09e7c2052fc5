/*
 * One list row holding its label and a back-reference to its UIList entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIListEntry : MonoBehaviour
{
	public Text Label;

	public UIList.Entry entry;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void JoinGame()
	{
	}
}
