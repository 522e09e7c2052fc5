using UnityEngine;
using UnityEngine.UI;

public class I18nTextTranslator : MonoBehaviour
{
	public string TextId;

	/// <summary>
	/// The text is set once, so a later language change won't update it.
	/// </summary>
	private void Start()
	{
		Text component = GetComponent<Text>();
		if (component != null)
		{
			// The id "ISOCode" shows the language code instead of a lookup.
			if (TextId == "ISOCode")
			{
				component.text = I18n.GetLanguage();
			}
			else
			{
				component.text = I18n.Fields[TextId];
			}
		}
	}

	private void Update()
	{
	}
}
