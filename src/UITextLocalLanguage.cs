/*
 * Fills a Text from sibling UITextLocalLanguageInfo components chosen by key, building the key
 * lookup on first use. For Arabic, it reshapes the text and moves left alignments to the right.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Language;

[RequireComponent(typeof(Text))]
public class UITextLocalLanguage : MonoBehaviour 
{
	private Dictionary<string, UITextLocalLanguageInfo> _infos;
	public Dictionary<string, UITextLocalLanguageInfo> Infos
	{
		get
		{
			if(_infos == null)
			{
				_infos = new Dictionary<string, UITextLocalLanguageInfo>();
				UITextLocalLanguageInfo[] infos = gameObject.GetComponents<UITextLocalLanguageInfo>();
				foreach(UITextLocalLanguageInfo info in infos)
				{
					// Dictionary.Add throws when two infos share a key.
					_infos.Add(info.key, info);
				}
			}
			return _infos;
		}
	}
	
	private Text _text;
	public Text Text
	{
		get
		{
			if(_text == null)
			{
				_text = GetComponent<Text>();
			}
			return _text;
		}
	}
	
	public void Refresh(string key)
	{
		if(Infos.ContainsKey(key))
		{
			Text.text = Infos[key].GetLocalContent();
			if(LangConfig.Current.IsArabic())
			{
				// The correction reads from the Text, which already holds the new content.
				Text.text = EasyAlphabetArabic.EasyArabicCore.CorrectWithLineWrapping(null, Text);
				// Only left alignments flip, and nothing here flips them back.
				if(Text.alignment == TextAnchor.LowerLeft)
				{
					Text.alignment = TextAnchor.LowerRight;
				}
				else if(Text.alignment == TextAnchor.MiddleLeft)
				{
					Text.alignment = TextAnchor.MiddleRight;
				}
				else if(Text.alignment == TextAnchor.UpperLeft)
				{
					Text.alignment = TextAnchor.UpperRight;
				}
			}
		}
		else
		{
			// An unknown key clears the text.
			Text.text = string.Empty;
		}
	}
}
