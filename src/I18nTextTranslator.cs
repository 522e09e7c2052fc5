/*
 * On start, fills the sibling Text with the localized string for TextId, or with the current
 * language when TextId is "ISOCode".
 */
using UnityEngine;
using UnityEngine.UI;

public class I18nTextTranslator : MonoBehaviour
{
	public string TextId;

	private void Start()
	{
		Text label = GetComponent<Text>();
		if (label != null)
		{
			if (TextId == "ISOCode")
			{
				label.text = I18n.GetLanguage();
			}
			else
			{
				label.text = I18n.Fields[TextId];
			}
		}
	}

	private void Update()
	{
	}
}
