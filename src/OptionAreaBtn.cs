/*
 * A clickable area button that shows an area name and icon texture and reports its stored index
 * through a callback. Initialize stores the index and callback and loads the icon. For a nonzero
 * area ID whose index lies within the main episodes, it replaces the label with that episode's
 * name and enables clicks. OnClickElem plays a sound and calls back only when a callback is set
 * and clicks are enabled.
 */
using UnityEngine;
using System;

public class OptionAreaBtn : BaseObject
{
	public struct InitDesc
	{
		public Action<int>		_onClickElem;
	}

	[SerializeField] private UILabel _areaName;
	[SerializeField] private TextureController	_areaTexture;
	[SerializeField] private TextureController	_areaAnimationTexture;
	
	private InitDesc	_initdesc;
	private int			id;

	private bool		isClear = false;

	public void Initialize(OptionAreaBtn.InitDesc nInitDesc, daAreaInfo areaInfo, int nId)
	{
		id = nId;
		_initdesc = nInitDesc;
		_areaName.text = areaInfo.name;

		var fileName = TextureManager.GetOptionAreaIconFileName( areaInfo.areaId );
		TextureManager.LoadTimeleapTexture( fileName );
		_areaTexture.LoadWaitAndSet(
			fileName
			,null
			);
		EpisodeInfo[] allEpisodeInfo = DataManager.episode.getMainEpisode();
		// Area 0, or an index past the last main episode, keeps the area name and leaves isClear
		// false, so clicks are ignored.
		if (areaInfo.areaId != 0 && nId < allEpisodeInfo.Length)
		{
			_areaName.text = allEpisodeInfo[nId].name;
			isClear = true;
		}

		SetAnimation (false);
	}
	public void OnClickElem()
	{
		if (_initdesc._onClickElem != null)
		{
			if ( isClear ) 
			{
				Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
				_initdesc._onClickElem(id);
			}
		}
	}

	public void SetAnimation( bool animation )
	{
		if ( this._areaAnimationTexture != null ) {
			this._areaAnimationTexture.EnableUITexture(animation);
		}
	}

	public bool IsIndexOf( int index )
	{
		return id == index;
	}
}
