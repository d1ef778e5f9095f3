/*
 * Filters the text of the attached UIInput on submit, keeping only the characters the chosen mode
 * allows. Start registers the submit handler and loads the character list that Chronicle mode uses
 * as its allowed set, so Start must run before any submit.
 */
using UnityEngine;

[RequireComponent(typeof(UIInput))]
public class NGUIInputValidatorCustom : MonoBehaviour
{
	public enum Validation
	{
		None,
		Numbers,
		Alphanumeric,
		Chronicle,
	}
	
	public Validation logic = Validation.None;
	
	private UIInput _input;
	private char[] _fontCharList = null;

	void Start() 
	{
		_input = GetComponent<UIInput>();

		_input.onSubmit.Add(new EventDelegate(this, "OnSubmit"));

		TextAsset txtAsset = Resources.Load ("Data/SystemFontTxt") as TextAsset;
		_fontCharList = txtAsset.text.ToCharArray();
	}

	void OnSubmit()
	{
		string currText = _input.value;

		// The handler stays registered while disabled, so this check is what turns filtering off.
		if (logic == Validation.None || !enabled) return;

		string result = string.Empty;
		
		if (logic == Validation.Numbers)
		{
			foreach (char c in currText.ToCharArray()) 
			{
				if (c >= '0' && c <= '9')
					result += c;
			}
		}
		else if (logic == Validation.Alphanumeric)
		{
			foreach (char c in currText.ToCharArray()) 
			{
				if ( (c >= 'A' && c <= 'Z') ||
				     (c >= 'a' && c <= 'z') ||
					 (c >= '0' && c <= '9') )
					result += c;
			}
		}
		else if (logic == Validation.Chronicle)
		{
			foreach(char c in currText.ToCharArray()) 
			{
				// Linear scan of the loaded list; the break adds each input character at most
				// once, even if the list repeats it.
				foreach (char f in _fontCharList)
				{
					if (f.Equals(c))
					{
						result += c;
						break;
					}
				}
			}
		}
		
		// Writes back only when something was dropped, e.g. "a1b2" in Numbers mode becomes "12".
		if (currText.Equals(result) == false)
			_input.value = result;
	}
}
