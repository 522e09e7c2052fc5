/*
 * Base for menu panels, holding a default selectable and an ExitUp selectable.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPanel : MonoBehaviour
{
	public Selectable DefaultButton;

	public Selectable ExitUp;
}
