/*
 * On Awake, gives the PostProcessingBehaviour on this object the mobile or desktop profile
 * according to the platform.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class PPSelector : MonoBehaviour
{
	public PostProcessingProfile MobileProfile;

	public PostProcessingProfile DesktopProfile;

	private void Awake()
	{
		GetComponent<PostProcessingBehaviour>().profile = Application.isMobilePlatform ? MobileProfile : DesktopProfile;
	}
}
