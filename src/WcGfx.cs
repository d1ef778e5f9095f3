/*
 * Graphics and text helpers. ResetMaterialValue replaces every material on the direct children of
 * an object with a rebuilt copy, optionally switching shader. GetMaxTxtWidth estimates the widest
 * line of a text by counting the characters outside [] tags at a fixed width per character.
 */
using UnityEngine;

public class WcGfx
{

	public static Material ResetMaterialValue(GameObject loadObj, string shader_name)
	{
		Material material = null;

		Transform tBase = loadObj.transform;
		int num = tBase.childCount;

		// Only direct children are visited, so the root and any grandchildren keep their
		// materials.
		for (int i = 0; i < num; i++)
		{
			Transform obj = tBase.GetChild(i);

			Renderer renderer = obj.GetComponent<Renderer>();
			if (renderer!=null)
			{
				int mNum = renderer.materials.Length;
				Material[] mates = new Material[mNum];
				for (int mIdx=0;mIdx<mNum;mIdx++)
				{
					Material mOld        = renderer.materials[mIdx];
					// A null shader_name keeps each old shader, and a name that Shader.Find cannot
					// resolve also falls back to the old shader.
					string strSNameBak   = (shader_name == null) ? mOld.shader.name : shader_name;
                    Shader forward_shader = Shader.Find( strSNameBak );
                    if ( forward_shader == null )
                    {
                        forward_shader = mOld.shader;
                    }

					Material mNew        = new Material( forward_shader );
					         mNew.CopyPropertiesFromMaterial( mOld );
					         mNew.renderQueue = mOld.renderQueue;
		
					// The method returns the first new material made, or null when no child has a
					// renderer.
					if ( material == null )
						material = mNew;

					mates[mIdx]	 = mNew;
				}
	
				renderer.materials = mates;
				renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On ;
				renderer.receiveShadows = false;
			}
		}

		return material;
    }


    /// <summary>
	/// PopupMessageで使う文字数を取得
    /// タグを[]で囲んでいたら[]内を無視して文字を数えるように実装
    /// </summary>
	/// <param name="txt">計測したいテキスト</param>
    /// <param name="fontSize">フォントサイズ</param>
    /// <returns></returns>
	public static float GetMaxTxtWidth( string txt , float fontSize )
	{
		// Also splits on a literal backslash followed by n, as it appears in text data.
		string[] separator = { "\r", "\n", "\\n" };   // \r, \r\nでの改行への対応
		string[] txt_s     = txt.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
	    string   sub_txt   = string.Empty;
		int      count     = 0;
		float    ret       = 0 ;
		// Because the result starts at fontSize, it is never below one character width, even for
		// empty text.
		float    maxWidth  = fontSize;
		float    charWidth = fontSize;
		for (int i = 0; i < txt_s.Length; i++)
		{
			count   = 0;
			sub_txt = txt_s[i];

                    while (sub_txt.Contains("["))
			{
				int open  = sub_txt.IndexOf('[');
				int close = sub_txt.IndexOf(']', open);
				if (close < 0)
					break;
		        // Counts the characters before each tag, then skips past it, so "ab[c]de" gives 2
		        // + 2 = 4. An unclosed [ ends the loop, and the rest of the line, the [ included,
		        // counts as plain text.
		        count += open;
				sub_txt = sub_txt.Substring(close+1);
			}
			count += sub_txt.Length;

			ret = charWidth * count;
			if ( ret > maxWidth )
			{
				maxWidth = ret;
			}
		}
		return maxWidth;
	}

}
