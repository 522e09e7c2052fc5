using UnityEngine;
using UnityEngine.UI;

public class UIWaitWheel : UIPanel
{
	protected Image Image;

	// Use this for initialization
	void Start ()
	{
		Image = transform.GetChild(0).GetComponent<Image>();
	}

	// Update is called once per frame
	void Update ()
	{
		// Turns clockwise twice per second, driven by time since the level loaded.
		Image.rectTransform.localRotation = Quaternion.Euler(0, 0, Time.timeSinceLevelLoad * -720);
	}
}
