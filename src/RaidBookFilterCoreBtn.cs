/*
 * A core filter button, set up from its label, selection state and index, that can also load a
 * texture icon by name.
 */
using UnityEngine;

public class RaidBookFilterCoreBtn : RaidBookSortBtnBase
{
	[SerializeField] UITexture _textureIcon;
	public override void SetInfo (GameObject owner, int btnIdx, string label, bool isSelected)
	{
		Initialize (owner, label, string.Empty, string.Empty, string.Empty);
		ChangeSelected (isSelected);
		BtnIdx = btnIdx;
	}

	public void SetIcon(string textureName)
	{
		TextureController tex = _textureIcon.cachedGameObject.GetComponent<TextureController> ();
		tex.LoadWaitAndSet (textureName, () => 
		{
		});
	}
}
