/*
 * Fills an NGUI table with the rate list of a lottery and lets its owner poll for a close click.
 * Each refresh clears the table and creates widgets from prefab paths. Each widget gets a
 * fixed-width numeric name that serves as its sort key, and the table's Reposition is called last.
 * Event lotteries get rarity bands, a normal frame, an optional SSR-confirm frame, step-up frames
 * and a caution note. The box-contents overload lists remaining-count rates per rarity instead.
 * _sortIndexList counts cards per rarity within the current frame, and each frame builder resets
 * it before use.
 */
using UnityEngine;

public class LotteryRateScrollView : BaseObject
{
	private const string kResPathSSR = "2D_WC/Prefab/Lottery/LotteryRateElemSSR";
	private const string kResPathSR = "2D_WC/Prefab/Lottery/LotteryRateElemSR";
	private const string kResPathR = "2D_WC/Prefab/Lottery/LotteryRateElemR";
	private const string kResPathCaution = "2D_WC/Prefab/Lottery/LotteryRateElemCaution";

	private const string kResPathNormal		= "2D_WC/Prefab/Lottery/LotteryRateElemNormal";		// 通常
	private const string kResPathSSRComfirm		= "2D_WC/Prefab/Lottery/LotteryRateElemSsrComfirm";	// SSR確定
	private const string kResPathSSRorMoreComfirm	= "2D_WC/Prefab/Lottery/LotteryRateElemSsrOrMoreComfirm";	// SSR確定
	private const string kResPathStepUp			= "2D_WC/Prefab/Lottery/LotteryRateElemStepUp";		// ステップアップ
	private const string kResPathBoundary		= "2D_WC/Prefab/Lottery/LotteryRateElemBoundary";	// 境界線

	private enum FrameType
	{
		Normal,
		StepUp,
		SsrComfirm,
	}

	#pragma warning disable 0649
	[SerializeField]private UITable			 _uitable;
	[SerializeField]private Transform		 _trTable;
	[SerializeField]private UIScrollView	 _uiscrollview;
	#pragma warning restore 0649
	
	bool		_onClickClose = false;
	/// <summary>
	/// Indexed by rarity 0 to 6, so a rarity outside that range throws. It is null until the first
	/// ResetSortIndexList, so anything reading it must run after a frame builder has reset it.
	/// </summary>
	int[]		_sortIndexList = null;	// スクロールビュー内のソート用インデックス(レアリティごと)

	/// <summary>
	/// Set by OnClickCancel and cleared again by each RefreshAndBringin.
	/// </summary>
	public bool IsClickedClose()
	{
		return _onClickClose;
	}

	public void RefreshAndBringin( GachaInfo gachaInfo )
	{
		_onClickClose				= false;
		ClearScrollView();

		// Only event lotteries fill the view; any other type leaves it empty after the clear.
		if( gachaInfo.type == GachaInfo.LotteryType.Event )
		{
			RefreshEvent( gachaInfo );
		}else{
		}
	}

	public void RefreshAndBringin( DispLotteryEraBoxContents diEraBoxContents )
	{
		_onClickClose				= false;
		ClearScrollView();

		RefreshEra( diEraBoxContents );
	}

	private void ClearScrollView()
	{
		// The scroll position is reset as well, so the rebuilt list starts at the top.
		_uiscrollview.ResetPosition();
		NGUITools.DestroyChildren( _trTable );
	}

	private void RefreshEvent( GachaInfo gachaInfo )
	{
		MstGachaInfo		mstGachaInfo 	= DataManager.gachainfo.FindMstGachaInfo( gachaInfo.gacha_id, GachaInfo.LotteryType.Event );
		daHero				dHero			= DataManager.hero;
		MstGachaCardList[]	mstCardListArr	= mstGachaInfo.list;

		#region (上部)レア度割合帯

		// Rates are summed per band: rarity 6 into index 0, 5 into 1, 4 into 2, and every other
		// rarity into index 3, which is shown as R.
		float[]				rarityfArr		= new float[4]{0f, 0f, 0f, 0f};
		foreach( MstGachaCardList mstCardList in mstCardListArr )
		{
			if( mstCardList.rarity == 6 ){			// UR
				rarityfArr[0] += mstCardList.rate;
			}else if( mstCardList.rarity == 5 ){	// SSR
				rarityfArr[1] += mstCardList.rate;
			}else if( mstCardList.rarity == 4 ){	// SR
				rarityfArr[2] += mstCardList.rate;
			}else{
				rarityfArr[3] += mstCardList.rate;
			}
		}

		LotteryRateElemHero	elemRarity	= null;
		float				rate		= 0f;
		string				rarityLabel	= string.Empty;
		for( int loop = 0; loop < 4; ++loop )
		{
			switch( loop )
			{
			case 0:
				rate		= rarityfArr[0];
				rarityLabel = "UR";
				break;
			case 1:
				rate		= rarityfArr[1];
				rarityLabel = "SSR";
				break;
			case 2:
				rate		= rarityfArr[2];
				rarityLabel = "SR";
				break;
			case 3:
				rate		= rarityfArr[3];
				rarityLabel = "R";
				break;
			}
			
			// A band whose summed rate is zero or less gets no widget.
			if( 0f < rate ){
				elemRarity						= WidgetUtil.Create<LotteryRateElemHero>( "2D_WC/Prefab/Lottery/LotteryRateElemHero", _trTable.gameObject );
				elemRarity.Refresh				( rarityLabel, rate );
				// Names 00001 to 00004 start with 0, so they sort ahead of every frame name, and
				// those start with 1 or higher.
				elemRarity.name					= "0000" + (loop+1).ToString();		// 上固定用
			}
		}

		#endregion

		#region (中部)排出キャラ

		// 通常
		ArrangeCardInfo( mstCardListArr, FrameType.Normal );

		// SSR確定枠
		SsrComfirmFrame( mstGachaInfo, GetRarityCardNum(GlobalConstants.Rarity.SSR), GetRarityCardNum(GlobalConstants.Rarity.UR) );

		// ステップ
		StepUpFrame( mstGachaInfo );

		#endregion

		#region (下部)注意

		// Frames are created in the order normal, SSR-confirm, step-up, but their names order them
		// as 1 (normal), 3 (step-up) and 5 (SSR-confirm), with this 90000000 caution last.
		Transform	elemCaution	= WidgetUtil.Create<Transform>( kResPathCaution, _trTable.gameObject );
		elemCaution.name		= string.Format( "90000000" );	// 枠ソート用

		#endregion

		// Runs once, after every widget for the lottery has been created.
		_uitable.Reposition();
	}

	/// <summary>
	/// カード情報の配置
	/// </summary>
	/// <param name="cardListArr"> カード情報の配列 </param>
	/// <param name="frameType"> フレームタイプ </param>
	/// <param name="stepNum"> ステップ番号(ST通常枠しか使わない場合は0) </param>
	private void ArrangeCardInfo( MstGachaCardList[] cardListArr,
								  FrameType frameType, int stepNum = 0 )
	{
		// Each frame starts its per-rarity counts at zero, so element indexes and boundaries are
		// local to that frame.
		ResetSortIndexList();


		// レア度枠解放
		Transform	frame	= null;
		switch( frameType ){
		case FrameType.Normal:		//通常
			frame		= WidgetUtil.Create<Transform>( kResPathNormal, _trTable.gameObject );
			frame.name	= string.Format( "10000000" );
			break;
		case FrameType.StepUp:		//ステップアップ
			frame		= WidgetUtil.Create<Transform>( kResPathStepUp, _trTable.gameObject );
			// Step 2 gives 30200000, and all of that step's elements share the 302 prefix, which
			// keeps each step's items together and in step order.
			frame.name	= "3" + string.Format( "{0:D2}", stepNum ) + "00000";
			UILabel stepLabel = frame.GetComponentInChildren<UILabel>();
			if( stepLabel != null )
			{
				stepLabel.text = stepNum + "ステップ目";
			}
			break;
		case FrameType.SsrComfirm:	// SSR確定
			frame		= WidgetUtil.Create<Transform>( kResPathSSRComfirm, _trTable.gameObject );
			frame.name	= string.Format( "50000000" );
			break;
		default:
			break;
		}


		daHero	dHero	= DataManager.hero;
		foreach( MstGachaCardList mstCardList in cardListArr )
		{
			MstGachaCard[]	cardArr	= mstCardList.card_ary;
			// An empty card_ary still divides by 1, though it creates no element. Otherwise the
			// list's rate is split evenly: rate 3 over 4 cards gives 0.75 each.
			int				num		= (0 != cardArr.Length) ? cardArr.Length : 1;	// 割る数は1以下にならないように
			float			rate	= mstCardList.rate / num;

			foreach( MstGachaCard card in cardArr )
			{
				heroCharaParameter	charaParam	= dHero.get( card.id );
				
				CreateLotteryRateElemHero( charaParam.TitleName, charaParam.rarity, rate,
											frameType, stepNum );
			}
		}
		
		// レアリティ境界線を生成
		CreateRarityBoundary( frameType, stepNum );
	}

	/// <summary>
	/// ステップアップ枠の作成
	/// </summary>
	/// <param name="mstGachaInfo"></param>
	private void StepUpFrame( MstGachaInfo mstGachaInfo )
	{
		if( mstGachaInfo.lottery_group_list == null )
		{
			return;
		}

		MstGachaLotteryGroup[] lotGroups = mstGachaInfo.lottery_group_list;
		for( int i = 0; i < lotGroups.Length; ++i )
		{
			ArrangeCardInfo( lotGroups[i].list, FrameType.StepUp, lotGroups[i].step );
		}
	}

	/// <summary>
	/// SSR確定枠の作成
	/// </summary>
	/// <param name="mstGachaInfo"></param>
	/// <param name="ssrNum"> SSRの数 </param>
	/// <param name="urNum">  URの数 </param>
	private void SsrComfirmFrame( MstGachaInfo mstGachaInfo, int ssrNum, int urNum )
	{
		// Without the confirm flag, no frame is created at all.
		if( ! mstGachaInfo.ssr_confirm_flag )
		{
			return;
		}

		// The caller read ssrNum and urNum from the normal frame's counts before this call, so the
		// reset here does not affect them.
		ResetSortIndexList();

		// Any UR among the normal frame's cards selects the SSR-or-higher prefab.
		string path = (0 < urNum) ? kResPathSSRorMoreComfirm : kResPathSSRComfirm;
		Transform	frame		= WidgetUtil.Create<Transform>( path, _trTable.gameObject );
		frame.name				= string.Format( "50000000" );

		daHero		dHero		= DataManager.hero;

		// ssr_table存在する場合はそちらを使用
		if( mstGachaInfo.ssr_table != null )
		{
			// When ssr_table is present, its per-card rates are shown as given and the fallback
			// below is skipped.
			MstGachaRateInfo[] ssrRateInfoArr = mstGachaInfo.ssr_table;
			for( int i = 0; i < ssrRateInfoArr.Length; ++i )
			{
				heroCharaParameter	charaParam	= dHero.get( ssrRateInfoArr[i].id );
				CreateLotteryRateElemHero( charaParam.TitleName, charaParam.rarity, ssrRateInfoArr[i].rate,
											FrameType.SsrComfirm );
			}
			CreateRarityBoundary( FrameType.SsrComfirm );
			return;
		}

		// With no SSR or UR cards, the frame stays empty, because the equal share below would
		// divide by zero.
		if( ssrNum + urNum < 1 )
		{
			return;
		}
		// Every SSR or UR card gets an equal share: 3 SSR and 1 UR give 0.25 each.
		float rate	= 1f / (ssrNum + urNum);	// 確定SSR枠は分数表示(ssr_table無い場合の保険)

		// SSR確定枠内にSSR+URのカードを表示する処理(ssr_table無い場合の保険)
		MstGachaCardList[]	mstCardListArr	= mstGachaInfo.list;
		foreach( MstGachaCardList mstCardList in mstCardListArr )
		{
			MstGachaCard[]	cardArr		= mstCardList.card_ary;
			foreach( MstGachaCard card in cardArr )
			{
				heroCharaParameter	charaParam	= dHero.get( card.id );
				if( charaParam.rarity == 5 || charaParam.rarity == 6 )	// SSR or UR
				{
					CreateLotteryRateElemHero( charaParam.TitleName, charaParam.rarity, rate,
												FrameType.SsrComfirm );
				}
			}
		}

		// レアリティ境界線を生成
		CreateRarityBoundary( FrameType.SsrComfirm );
	}


	/// <summary>
	/// レアリティ境界線の生成と名前付け
	/// </summary>
	/// <param name="frameType"> 枠タイプ </param>
	/// <param name="stepNum"> ステップ番号(ST通常枠しか使わない場合は0) </param>
	private void CreateRarityBoundary( FrameType frameType, int stepNum = 0 )
	{
		// Walks rarities downward. loopE sits on the higher rarity that has cards, and loopS
		// searches for the next lower rarity that has cards. Each such pair gets a boundary named
		// to sort just before the lower rarity's first element. For example, with counts UR 2, SSR
		// 0 and SR 3, loopE 6 skips loopS 5 and stops at 4, creating 13000000 in a normal frame,
		// between UR items 11xxxxxx and SR item 13000001. The loop ends once loopS drops below 0,
		// so no boundary is placed above the highest or below the lowest rarity.
		int loopE	= 6;	// UR
		int loopS	= loopE - 1;
		while( 0 <= loopS )
		{
			if( _sortIndexList[loopE] < 1 ){	// loopSを先行している時は飛ばす処理
				--loopE;
				loopS = loopE - 1;
				continue;
			}else{
				if( _sortIndexList[loopS] < 1 ){	// 検証用レアリティがクリアされていない時
					--loopS;
					continue;
				}
			}

			Transform	elem	= WidgetUtil.Create<Transform>( kResPathBoundary, _trTable.gameObject );
			// Uses the lower rarity of the pair, and the zero-filled tail places the boundary
			// before that rarity's element 1.
			string		rarityS	= (7 - loopS).ToString();	// 境界線用
			switch( frameType )
			{
			case FrameType.Normal:
				elem.name = "1" + rarityS + "000000";		// ソート用(レアリティ境界線)
				break;
			case FrameType.StepUp:
				elem.name = "3" + string.Format( "{0:D2}", stepNum ) + rarityS + "0000";
				break;
			case FrameType.SsrComfirm:
				elem.name = "5" + rarityS + "000000";
				break;
			default:
				Debug.LogError( "Invalid FrameType: " + frameType );
				break;
			}
			--loopE;
			loopS = loopE - 1;
		}
	}

	private void CreateLotteryRateElemHero( string titleName, int rarity, float rate,
											FrameType frameType, int stepNum = 0 )
	{
		LotteryRateElemHero	elem	= WidgetUtil.Create<LotteryRateElemHero>( "2D_WC/Prefab/Lottery/LotteryRateElemHero", _trTable.gameObject );
		elem.Refresh( titleName, rate, rarity );
		// The count is incremented before naming, so a rarity's first element gets index 1 and
		// sorts after that rarity's all-zero boundary.
		++(_sortIndexList[rarity]);

		// 7 - rarity makes higher rarities sort first: rarity 6 gives 1, and rarity 3 gives 4.
		string	rarityS	= (7 - rarity).ToString();		// 境界線用
		switch( frameType )
		{
		case FrameType.Normal:
			elem.name = "1" + rarityS + string.Format( "{0:D6}", _sortIndexList[rarity] );
			break;
		case FrameType.StepUp:
			// Step-up names spend two digits on the step, which leaves four digits for the element
			// index instead of six.
			elem.name = "3" + string.Format( "{0:D2}", stepNum ) + rarityS + string.Format( "{0:D4}", _sortIndexList[rarity] );
			break;
		case FrameType.SsrComfirm:
			elem.name = "5" + rarityS + string.Format( "{0:D6}", _sortIndexList[rarity] );
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// スクロールビュー内のソート用インデックス(レアリティごと) リセット
	/// </summary>
	private void ResetSortIndexList()
	{
		_sortIndexList = new int[ 7 ];
	}

	/// <summary>
	/// レアリティ別のカード数を取得します。
	/// </summary>
	/// <param name="rarity"> レアリティ(Enum) </param>
	private int GetRarityCardNum( GlobalConstants.Rarity rarity )
	{
		// Returns the count for the frame built since the last reset, using the enum's int value
		// as the index.
		return _sortIndexList[(int)rarity];
	}

	/// <summary>
	/// Box contents are named by one running index in creation order, so the four-digit names keep
	/// SSR, SR, R and the caution in that sequence.
	/// </summary>
	private void RefreshEra( DispLotteryEraBoxContents diEraBoxContents )
	{
		int			idx			= 0;


		// SSR
		Transform	tranRarity	= WidgetUtil.Create<Transform>( kResPathSSR, _trTable.gameObject );	// レアリティ枠
		tranRarity.name			= string.Format( "{0:D4}", idx );	// ソート用(レアリティ枠)
		++idx;
		DispLotteryEraBoxContents.Elem[]
					ssrElemArr	= diEraBoxContents._ssrElemArr;
		int			leftTotal	= diEraBoxContents._leftTotal;
		foreach( DispLotteryEraBoxContents.Elem elem in ssrElemArr )
		{
			// Rate is the card's remaining count over the total remaining: 3 of 120 gives 0.025. A
			// zero total shows 0 instead of dividing.
			float				rate	= ( leftTotal != 0f ) ? (float)elem._left / (float)leftTotal : 0f;
			CreateAndRefreshElemHero	( elem._name, rate, idx );
			++idx;
		}

		// SR
		tranRarity		= WidgetUtil.Create<Transform>( kResPathSR, _trTable.gameObject );		// レアリティ枠
		tranRarity.name	= string.Format( "{0:D4}", idx );	// ソート用(レアリティ枠)
		++idx;
		DispLotteryEraBoxContents.Elem[]
					srElemArr	= diEraBoxContents._srElemArr;
		foreach( DispLotteryEraBoxContents.Elem elem in srElemArr )
		{
			float				rate	= ( leftTotal != 0f ) ? (float)elem._left / (float)leftTotal : 0f;
			CreateAndRefreshElemHero	( elem._name, rate, idx );
			++idx;
		}

		// R
		tranRarity		= WidgetUtil.Create<Transform>( kResPathR, _trTable.gameObject );		// レアリティ枠
		tranRarity.name	= string.Format( "{0:D4}", idx );	// ソート用(レアリティ枠)
		++idx;
		DispLotteryEraBoxContents.Elem[]
					rareElemArr	= diEraBoxContents._rareElemArr;
		foreach( DispLotteryEraBoxContents.Elem elem in rareElemArr )
		{
			float				rate	= ( leftTotal != 0f ) ? (float)elem._left / (float)leftTotal : 0f;
			CreateAndRefreshElemHero	( elem._name, rate, idx );
			++idx;
		}
		
		// Caution
		tranRarity				= WidgetUtil.Create<Transform>( kResPathCaution, _trTable.gameObject );	// 注意書き
		tranRarity.name			= string.Format( "{0:D4}", idx );	// ソート用(枠)
		++idx;

		_uitable.Reposition();
	}

	private void CreateAndRefreshElemHero( string heroName, float rate, int idx )
	{
		LotteryRateElemHero	elem	= WidgetUtil.Create<LotteryRateElemHero>( "2D_WC/Prefab/Lottery/LotteryRateElemHero", _trTable.gameObject );
		elem.Refresh( heroName, rate );
		elem.name	= string.Format( "{0:D4}", idx );	// ソート用
	}

	void OnDisable()
	{
		// Resetting on disable means the view reopens at the top.
		_uiscrollview.ResetPosition();
	}



	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset. It fills the
	/// serialized fields from children and binds the close button, found by name among active
	/// objects.
	/// </summary>
	void Reset( )
	{
		_uitable		= WidgetUtil.GetComponentInChildrenWarn<UITable>(this);
		_trTable		= _uitable.transform;
		_uiscrollview	= WidgetUtil.GetComponentInChildrenWarn<UIScrollView>(this);
		
		var elemClose	= GameObject.Find("btnClose");
		RegisterEventTrigger.ClearAndSetClick( elemClose, 
												new EventDelegate(OnClickCancel) );
	}
	void OnClickCancel()
	{
		Sound.SE.PlaySE( "SE_CANCEL", null );
		// Only records the click; the owner acts on it through IsClickedClose.
		_onClickClose	= true;
	}
}
