/*
 * Menu panel carrying a Text that callers fill before navigating to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageUI : UIPanel
{
	public Text MessageText;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
