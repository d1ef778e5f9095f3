/*
 * Shows a card's icon by id, resetting to the blank icon when the id changes and requesting a load
 * for positive ids.
 */
using UnityEngine;

public class CardIcon : PartyBaseIcon
{
	private int _cardId = -1;

	public void Initialize(int id)
	{
		SetInfo(id);
	}

	public void Initialize(PartyManager.MemberData memData)
	{
		if (memData == null || memData._cardInfo == null)
		{
			Initialize(0);
		}
		else
		{
			Initialize(memData._cardInfo.ID);
		}
	}

	public void LoadResume()
	{
		if (_cardId > 0)
		{
			RequestLoadTexture(_cardId, IconType.Card);
		}
	}

	private void SetInfo(int id)
	{
		StopCoroutines();
		// The same id keeps its current image while the reload is requested.
		if (_cardId != id)
		{
			_cardId = id;
			PartyTextureUtil.Default(_iconTexture, TextureManager.GetBlankIconTex());
		}
		if (id > 0)
		{
			RequestLoadTexture(id, IconType.Card);
		}
	}
}
