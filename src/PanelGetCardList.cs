/*
 * Shows a horizontally scrolling list of obtained cards with left and right arrows and reports
 * clicks to an owner. Init stores the owner, and Refresh builds one CardListItem per CardInfo,
 * plays the panel animation and computes how far the view can scroll. Update redraws the arrows
 * from the view's current x each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelGetCardList : CommonScrollViewBase<CardListItem>
{
	public const string kResPath = "2D_WC/Prefab/Reward/Panel_GetCardList";

	public interface IExit {
		void OnClickExit();
		void OnClickElem(CardInfo info);
	}

	public struct InitDesc {
		public IExit _owner;
	}

	[SerializeField]
	private UISprite _spriteArrowL = null;
	[SerializeField]
	private UISprite _spriteArrowR = null;

	/// <summary>
	/// Cached in AwakeImpl.
	/// </summary>
	Animation _animCtr = null;
	Transform _trScrollView = null;
	InitDesc _initdesc;

	/// <summary>
	/// Scroll limits: the right edge is 0 and the left edge is negative when the content is wider
	/// than the panel.
	/// </summary>
	float	_scrollPosXMin = 0f;
	float	_scrollPosXMax = 0f;

	public float GetScrollViewX()
	{
		return _trScrollView.localPosition.x;
	}

	/// <summary>
	/// Moves the view by the offset from its current x, so SetScrollViewX(-200) from -50 moves by
	/// -150.
	/// </summary>
	public void SetScrollViewX(float dst)
	{
		float moveX = dst - _trScrollView.localPosition.x;
		_scrollView.MoveRelative(new Vector3(moveX, 0f, 0f));
	}

	/// <summary>
	/// Without this, _owner stays null and clicks only play the sound.
	/// </summary>
	public void Init(InitDesc desc)
	{
		_initdesc = desc;
	}
	
	public void Refresh(List<CardInfo> infoArr, PartyManager partyMgr)
	{
		int cardTotalNum = infoArr.Count;
		CreateScrollView(cardTotalNum);
		
		for(int i = 0 ; i < cardTotalNum ; i++)
		{
			CardListItem cardListItem = _elemList[i];
			
			PartyManager.MemberData memberData = new PartyManager.MemberData(infoArr[i], null, PartyManager.CharacterType.None, i);
			cardListItem.Initialize(partyMgr, this.cachedGameObject, memberData, 0, true);

			cardListItem.SetCardTex(true);
			cardListItem.SetFrameSize(CardListType.NormList);
			cardListItem.DispAbility(true);
		}
		
		//　アニメーション再生
		_animCtr.Play();

		// arrow position set
		Bounds sb = _scrollView.bounds;
		_scrollPosXMax = 0f;

		UIPanel	uiPanel = _scrollView.GetComponent<UIPanel>();
		// Panel 800 wide, content 1200, clip offset 0 gives min -400; content narrower than the
		// panel gives a min of 0 or more.
		_scrollPosXMin = Mathf.Round(_scrollView.panel.width - sb.size.x - uiPanel.clipOffset.x);

		UpdateArrow();
	}

	protected override void AwakeImpl()
	{
		base.AwakeImpl();
		_animCtr = WidgetUtil.GetComponentInChildrenWarn<Animation>(this);
		_trScrollView = _scrollView.GetComponent<Transform>();
	}

#region implements
	protected override string GetResPath()
	{
		return "2D_WC/Prefab/Party/CardListItem";
	}
	
	protected override void InitElem(int idx)
	{
		base.InitElem(idx);
		
		CardListItem item = _elemList[idx];
		item.name = string.Format("{0}_item", idx + 1);
	}
	
	void RecvMsgClickRevenant(CardListItem item)
	{
		// SE
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		
		//　オーナーに通知
		if(_initdesc._owner != null) {
			_initdesc._owner.OnClickElem(item.GetCardInfo());
		}
	}
	
	void RecvMsgLongTouchRevenant(CardListItem item)
	{
	}
#endregion
	
	
	void Update()
	{
		UpdateArrow();

		foreach(var card in _elemList)
		{
			card.UpdateOutside();
		}
	}

	/// <summary>
	/// At min ≥ 0 the content fits and both arrows are hidden. At or past min only the left arrow
	/// shows, at or past 0 only the right, and in between both.
	/// </summary>
	void UpdateArrow()
	{
		float	curPosX = _trScrollView.localPosition.x;

		if(_scrollPosXMin >= 0)
		{
			_spriteArrowL.enabled = false;
			_spriteArrowR.enabled = false;
		}
		else if(curPosX <= _scrollPosXMin)
		{
			_spriteArrowL.enabled = true;
			_spriteArrowR.enabled = false;
		}
		else if(curPosX >= _scrollPosXMax)
		{
			_spriteArrowL.enabled = false;
			_spriteArrowR.enabled = true;
		}
		else
		{
			_spriteArrowL.enabled = true;
			_spriteArrowR.enabled = true;
		}
	}

	public void OnTapOK()
	{
		Sound.SE.PlaySE("SE_FIX");

		if(_initdesc._owner != null) {
			_initdesc._owner.OnClickExit();
		}
	}
}
