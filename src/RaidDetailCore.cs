/*
 * Shows one group of core textures: SetActiveImpl toggles the group's widget through WidgetUtil,
 * and SetCore loads one small core texture per ID into the texture controllers found by Reset.
 */
using UnityEngine;

public class RaidDetailCore : BaseObject
{
    [SerializeField] private UIWidget _widgetMy;
    [SerializeField] private TextureController[] _texCtrArr;

	//-----------------------------------------------------------
	public void SetActiveImpl(bool b)
	{
		WidgetUtil.SafeSetAlphaWidget(_widgetMy, b);
	}


	public void SetCore(int[] coreIDArr)
	{
		if (null == coreIDArr)
		{
			return; 
		}
		// IDs are applied only when their count equals the number of texture slots; otherwise
		// nothing changes.
		if (coreIDArr.Length != _texCtrArr.Length)
		{
			return;
		}

		for (int i = 0; i < coreIDArr.Length; ++i)
		{
			int coreID     = coreIDArr[i];
			var textureCtr = _texCtrArr[i];
			
			string fileName = TextureManager.GetCoreSmallFileName(coreID);
			TextureManager.LoadCoreTexture(fileName);
			textureCtr.LoadWaitAndSet(fileName);
		}
	}	

	//-----------------------------------------------------------
	private void Reset()
	{
		_widgetMy = GetComponent<UIWidget>();
		_texCtrArr = GetComponentsInChildren<TextureController>();
	}
}
