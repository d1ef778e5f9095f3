/*
 * Plays one story drama scene as a per-frame state machine. SetDramaInfo, and optionally
 * SetBattleAfter, fill the static DramaInfo before the scene starts. The InitDrama step copies
 * that info into fields, initialises the EventPlayer and chooses among an opening title (possibly
 * waiting for a key-visual texture first), a year/place record panel, or straight playback. When
 * playback ends, ExitEvent picks the next sequence: a battle, a drama-result report followed by
 * NextScene, or NextScene directly for post-battle dramas. Title and record panels are created on
 * demand and destroyed once they report done.
 */
using UnityEngine;
using System;
using GreatBattle;

public class SeqEvent : MonoBehaviour
{
	/// <summary>
	/// While in FadeWait, Update does nothing; the fade's completion callback moves the state on to
	/// WaitForLoading.
	/// </summary>
	private enum SeqState
	{
		InitDrama = 0,
		LoadingTexture = 1,
		Title = 2,
		HistoricalRecord = 3,
		WaitForLoading = 4,
		PlayingDrama = 5,
		Done = 6,
		FadeWait = 7,
		Max = 8,
	}
	
	/// <summary>
	/// Static so it is set before this scene's object exists; only the InitDrama step,
	/// IsNeedTitleEffect and SetTitle read it.
	/// </summary>
	private static DramaInfo _info;
	
	public Camera _uiCam;
	
	public GameObject _nullTitle;
	public GameObject _nullHistoricalRecord;

	public GameObject _nullCharaClear;
	public GameObject _nullCharaInfo;
	public GameObject[] _edgeCoverLR;

	dramaDataBase _dramaDB;
	EventPlayer _eventPlayer;
	SeqState _state;
	QuestDigest _questDigest = null;
	GreatBattle.MasterData.Setting _gbSetting = null;
	string _keyVisualAssetName = string.Empty;

	int _questID;
	int _chapterIdx;
	bool _isBattleAfter;
	bool _isReplay;
	bool _isMainScenarioEnd;

	//演出の始めのタイトル表示
	PanelEventTitle _panelTitle;
	SearchDramaTitleBonds _searchTitleBonds;

	//演出終わりの記録
	PanelHistoricalRecord _panelHistoricalRecord;

	/// <summary>
	/// This resets isBattleAfter to false, so SetBattleAfter has to be called after this method,
	/// not before.
	/// </summary>
	public static void SetDramaInfo(int questID, int chapter, daDrama dramaData, int storyID = 0)
	{
		_info.questID = questID;
		_info.chapter = chapter;
		_info.isBattleAfter = false;
		_info.storyID = storyID;
		_info.dramaData = dramaData;
		_info.isTutorial = SequenceManager.IsTutorial();
	}
	
	public static void SetBattleAfter()
	{
		_info.isBattleAfter = true;
	}
	
	void Awake()
	{
		// Both values are overwritten from _info in the InitDrama step before anything reads them.
		_questID = 210003;
		_chapterIdx = 1;
		_panelTitle = null;
		_searchTitleBonds = null;
		_dramaDB = new dramaDataBase();
		// The drama window is instantiated here so that _eventPlayer exists before the first
		// Update runs.
		UnityEngine.GameObject lo_tModelObject = UnityEngine.Object.Instantiate(Resources.Load("2D_WC/Prefab/Event/DramaWindow")) as UnityEngine.GameObject;
		_eventPlayer = lo_tModelObject.GetComponentInChildren<EventPlayer>();
	}
	
	void Start()
	{
		Sound.BGM.Stop();
		_state =SeqState.InitDrama;
	}
	
	void Update()
	{
		switch (_state)
		{
		case SeqState.InitDrama:
		{
			_chapterIdx = _info.chapter;
			_questID = _info.questID;
			_questDigest = DataManager.quest.findDigest(_questID);
			_eventPlayer.LoadDramaData(_info.dramaData);
			_eventPlayer.ChangeSkipBtnLogo(_info.isTutorial);
			_isBattleAfter = _info.isBattleAfter;
			_isReplay = _info.isReplay;
			_isMainScenarioEnd = this.CheckMainScenarioEnd(_questID , _isBattleAfter);

			if (_questDigest.type == QuestType.GreatBattle)
			{
				GreatBattle.DataLoader loader = GreatBattle.DataLoader.GetInstance();
				if (loader != null)
				{
					_gbSetting = loader.GetSetting();
				}
			}

			_dramaDB.add(_info.dramaData, true);			

			// If the EventPlayer cannot initialise for the chapter key, the scene exits at once
			// with no transition effect.
			if(!this.InitEvent()) {
				_state = ExitEvent(TransitionType.None);
			} else {
				_state = SeqState.WaitForLoading;
				// In a tutorial that hides drama titles, the state stays WaitForLoading and the
				// title steps are skipped.
				if(_info.isTutorial && !TutorialManager.DispDramaTitle() )
					break;

                // A title only plays before a first-chapter drama that is not post-battle; a key
                // visual name means waiting in LoadingTexture, an empty one shows the title
                // immediately.
                if( IsNeedTitleEffect( _questDigest , _info ) && ! _isBattleAfter ){
					_keyVisualAssetName = GetKeyVisualName(_questDigest, _gbSetting);
					if (!string.IsNullOrEmpty(_keyVisualAssetName))
					{
						LoadRequestKeyVisual(_questDigest, _keyVisualAssetName);
	                	_state = SeqState.LoadingTexture;
					}
					else {
						SetTitle();
						_state = SeqState.Title;	
					}
                }							
			}
		}break;
		case SeqState.LoadingTexture:
		{
			Material material = null;
			Texture texture = null;
			// This is polled every frame, and the state stays here until the texture manager
			// reports the key visual as available.
			bool getOk = TextureManager.GetMaterialOrTexture(_keyVisualAssetName, out material, out texture);
			if(getOk)
			{
				SetTitle();
				_state = SeqState.Title;
			}
		}break;
		case SeqState.Title:
		{
			DramaTitleBase panel = GetTitlePanel();
			bool done = panel.IsTitleDone();
			if(done)
			{
				// The state is set before the transition starts so that the Title case does not
				// start a second fade on the next frame.
				_state = SeqState.FadeWait;
				
				SequenceManager.StartTransition( TransitionType.FadeWait , () =>
				{
					DestroyTitlePanel();
					_state = SeqState.WaitForLoading;
					// After the fade, the loading icon is shown only if some character, background
					// or other resource is still pending.
					if(!_eventPlayer.IsCharaTexReady() || !_eventPlayer.IsBgTexReady() || !_eventPlayer.IsResourceReady()) {
						SequenceManager.ShowLoadingIcon(true);
					}
				}	, FaderType.Black);
			}
		}break;
		case SeqState.WaitForLoading:
		{
			if(_eventPlayer.IsCharaTexReady() && _eventPlayer.IsBgTexReady() && _eventPlayer.IsResourceReady()) {
				SequenceManager.ShowLoadingIcon(false);
				SequenceManager.FinishTransition();
				
				string disp_year = string.Empty;
				string disp_place = string.Empty;
				// Chapters are 1-based: for chapter 2, index 1 of the year and place lists is
				// read.
				int stip_index = _chapterIdx - 1;

				QuestDigest lo_QuestInfo = _questDigest;

				if ((stip_index >= 0) && (lo_QuestInfo.disp_year_list != null)) 
				{
					if (stip_index < lo_QuestInfo.disp_year_list.Length)
					{
						disp_year = lo_QuestInfo.disp_year_list[stip_index];
					}

					if (stip_index < lo_QuestInfo.disp_place_list.Length)
					{
						disp_place = lo_QuestInfo.disp_place_list[stip_index];
					}

				}

				// The record panel needs both a year and a place; if either is missing, the drama
				// starts immediately.
				if (string.IsNullOrEmpty( disp_year ) ||
				    string.IsNullOrEmpty( disp_place ))
				{
					//演出の開始
					StartDrama();
					_state = SeqState.PlayingDrama;
					break;
				}
				
				InitializeHistoricalRecord();
				
				_panelHistoricalRecord.StartAnimation( disp_year , disp_place );
				
				// The player's preliminary command runs while the record animation plays.
				if(_eventPlayer.IsRequiredPreExecutionCommand()) {
					_eventPlayer.PreExecuteCommand();
				}
				
				_state = SeqState.HistoricalRecord;
			}
		}break;
		case SeqState.HistoricalRecord:
		{
			if(_panelHistoricalRecord.isDone) {
				NGUITools.Destroy(_panelHistoricalRecord.cachedGameObject);
				_panelHistoricalRecord = null;

				//演出の開始
				StartDrama();
				
				_state = SeqState.PlayingDrama;
			}
		}break;
		case SeqState.PlayingDrama:
		{
			if(_eventPlayer.IsDone()) {
				// ExitEvent returns Done on every path, so resources are always unloaded here; the
				// play report sends isSkipped as 0 or 1.
				_state = ExitEvent();

				DataManager.accessor.reportScenarioPlay(_questID, _eventPlayer.dramaName, Convert.ToInt32(_eventPlayer.isSkipped));
				if( _state == SeqState.Done )
					_eventPlayer.UnloadResources();
			}
		}break;
		}
	}

	private void StartDrama(){

		_eventPlayer.StartEvent();

		//王国演出はオートボタン非表示
		if( _questDigest != null && _questDigest.quest_id == 10010001 ){
			_eventPlayer.HideAutoButton( true );
		}
	}

	
	/// <summary>
	/// Returns false for a null digest, for any chapter except the first, for a chain story's
	/// opening quest and for the great battle setting's own quest; otherwise it returns true.
	/// </summary>
	bool IsNeedTitleEffect( QuestDigest qd , DramaInfo info ){

		if( qd == null )
			return false;

		if( ! info.IsFirstChapter() )
			return false;

		if( qd.type == QuestType.Chain || qd.type == QuestType.ChainCollabo || qd.type == QuestType.ChainEvent ){
			MstChainStoryInfo chainStory =  DataManager.chainStory.FindMstData( info.storyID );
			if( chainStory.opening_id == info.questID ){
				return false;
			}
		}

		if( qd.type == QuestType.GreatBattle && _gbSetting != null &&  _gbSetting.quest_id == info.questID ){
			return false;
		}

		return true;
	}

	/// <summary>
	/// Unloads unused assets and forces a garbage collection when the scene object is torn down.
	/// </summary>
	void OnDestroy()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	bool InitEvent()
	{
		string lo_key = _chapterIdx.ToString();
		if (_isBattleAfter || _isReplay)
		{
			if (DataManager.hasEndingDrama)
			{
				lo_key += "E";	//"End"の"E": ex."1E" = チャプター1のエンディング演出
			}
		}
		
		// The key is the chapter number, with "E" appended for post-battle or replay runs when an
		// ending drama exists.
		bool lo_initResult = _eventPlayer.Initialize( lo_key , _isMainScenarioEnd);

		if (!lo_initResult)
		{
			return false;
		}

		return true;
	}
	
	SeqState ExitEvent()
	{
		return ExitEvent(TransitionType.Fade);
	}
	
	/// <summary>
	/// In drama-transition mode, this goes to Battle or GreatBattle depending on the bridge and
	/// ends the drama mode. Otherwise, a pre-battle drama with an enemy set goes to Battle, one
	/// without enemies reports the drama result, and a post-battle drama calls NextScene.
	/// </summary>
	SeqState ExitEvent(TransitionType transType)
	{
		if( TransitionManager.GetInstance().isDrama )
		{
			if( DramaDataBridge.GetInstance().hasBattle )
			{
				TransitionManager.GetInstance().GoToBattle();
				SequenceManager.ChangeSequence("Battle", TransitionType.FadeWait);
			}
			else
			{
				SequenceManager.ChangeSequence("GreatBattle", TransitionType.FadeWait);
			}
			TransitionManager.GetInstance().EndDrama();
			return SeqState.Done;
		}
		
		SeqState nextState = SeqState.Done;

		if (!_isBattleAfter && DataManager.battle.eneset != null) {
			SequenceManager.ChangeSequence("Battle", transType);
		} else if (!_isBattleAfter) {
			SendEventResult();
		} else {
			NextScene();
		}

		return nextState;
	}
	
	void NextScene()
	{
		QuestDigest digest = _questDigest;
		if( digest != null )
		{
			// Only the last chapter of a Main or hero quest triggers the clear effect.
			// Every other case falls through to the map or tutorial.
			if( _chapterIdx >= digest.chapter_cnt )
			{
				if( digest.type == QuestType.Main ||
					digest.type == QuestType.HeroChara )
				{
					SeqEffectScenarioClear.SetEffectInfo( new SeqEffectScenarioClear.EffectInfo()
					                                     {
						_questType = digest.type,
						_clearedQuestID = digest.quest_id,
					} );
					
					if ( digest.type == QuestType.Main )
					{
						// A tutorial may skip the clear effect; in that case it advances the
						// tutorial step and sequence instead.
						if( TutorialManager.SkipScenarioClear() ){
							TutorialManager.UpdateTutorialStep();
							TutorialManager.NextTutorialSequence( true );
						}else{
							SequenceManager.ChangeSequence( "EffectMainQuestClear" );
						}
					}
					else if (digest.type == QuestType.HeroChara)
					{
						SequenceManager.ChangeSequence("EffectHeroQuestClear");
					}
					return;
				}
			}
		}
		
		// This handles every case without a clear effect: a tutorial advances its step, otherwise
		// the map is shown.
		if( SequenceManager.IsTutorial() )
		{
			TutorialManager.UpdateTutorialStep();
			TutorialManager.NextTutorialSequence(true);
		}
		else
		{
			SequenceManager.ChangeSequence("Map");
		}
	}
	
	/// <summary>
	/// The report carries one index: the player's index for the first chara_list entry, or 0 if the
	/// list is empty or that character is not owned.
	/// </summary>
	void SendEventResult()
	{
		// キャラ情報ダイアログでドラマが見られる為
		// 使用した可能性のあるキャラを配列にする
		int[] charaIDArr = _questDigest.chara_list;
		int charaID = 0;
		long charaIdx = 0;
		if (charaIDArr != null && charaIDArr.Length > 0) {
			charaID = charaIDArr[0];
			CharaInfo charaInfo = DataManager.user.player.GetCharaInfoByID( charaID );
			if (charaInfo != null) {
				charaIdx = charaInfo.idx;
			}
		}
		
		long[] charaIDXArr = new long[] { charaIdx };
		
		DataManager.accessor.dramaResult( delegate( DP_RESULT result ){
			// Unity's overloaded equality makes a destroyed component compare equal to null, so a
			// late server reply does nothing after the scene is gone.
			if ( this == null ){
				return;
			}
			if ( result == DP_RESULT.OK ){
				NextScene();
			}else{
				string msg = Message.Get( Message.Error.DramaResultFail );
				// On failure, closing the error window returns to the map.
				SystemWindow.SetErrorWindow( delegate( bool res ){
					if ( this == null ){
						return;
					}
					SequenceManager.ChangeSequence("Map");
				} , msg );
			}
		} , DramaResult.OK , charaIDXArr);
	}

	/// <summary>
	/// LiveChara quests use the bonds title prefab and every other type uses Panel_EventTitle; each
	/// is created only once. GetTitlePanel checks the bonds panel first.
	/// </summary>
	void SetTitle()
	{
		QuestDigest questDigest = _questDigest;
		if(questDigest.type == QuestType.LiveChara) {
			if(_searchTitleBonds == null) {
				string lo_path = "2D_WC/Prefab/Event/Search_DramaTitle_Bonds";
				UnityEngine.Object   lo_obj = LoadUtil.ResourcesLoad( lo_path );
		        GameObject done_obj = NGUITools.AddChild(_nullTitle, lo_obj as GameObject);
				_searchTitleBonds = done_obj.GetComponent<SearchDramaTitleBonds>( );
			}
		} else {
			if(_panelTitle == null) {
				string lo_path = "2D_WC/Prefab/Event/Panel_EventTitle";
				UnityEngine.Object   lo_obj = LoadUtil.ResourcesLoad( lo_path );
		        GameObject done_obj = NGUITools.AddChild(_nullTitle, lo_obj as GameObject);
				_panelTitle = done_obj.GetComponent<PanelEventTitle>( );
			}
		}
		
		// Ends the pending transition so the title becomes visible; skip and backlog stay hidden
		// during the title.
		SequenceManager.FinishTransition();
		
		_eventPlayer.HideSkipButton(true);
		_eventPlayer.HideBackLog();
		
		DramaTitleBase panel = GetTitlePanel();
		
		DispDramaTitle currentTitle = new DispDramaTitle();
		currentTitle._qd = questDigest;
		// CalcEpisodeNum also fills the title's _unit through its out parameter.
		currentTitle._episodeNum = GlobalUtil.CalcEpisodeNum( _questID , questDigest.type, out currentTitle._unit, _info.storyID);
		
		panel.SetTitle( currentTitle );
		if( questDigest.type == QuestType.HeroChara
		   || questDigest.type == QuestType.Main
		   || questDigest.type == QuestType.Chain
		   || questDigest.type == QuestType.ChainCollabo
		   || questDigest.type == QuestType.ChainEvent
		   || questDigest.type == QuestType.GreatBattle )
			panel.SetTime( questDigest );
		
		if (!string.IsNullOrEmpty(_keyVisualAssetName))
		{
			panel.SetKeyVisualTexture(_keyVisualAssetName);
		}
	}

	/// <summary>
	/// The loader has to match the kind of name GetKeyVisualName produced: a great battle banner or
	/// a timeleap texture. Other quest types request nothing.
	/// </summary>
	void LoadRequestKeyVisual(QuestDigest questDigest, string assetName)
	{
		if (questDigest == null)
		{
			return;
		}
		if (string.IsNullOrEmpty(assetName))
		{
			return;
		}
		
		switch (questDigest.type)
		{
		case QuestType.HeroChara:
		case QuestType.Chain:
		case QuestType.Main:
		case QuestType.LiveChara:
		case QuestType.ChainCollabo:
		case QuestType.ChainEvent:
		case QuestType.Limited:
			TextureManager.LoadTimeleapTexture(assetName);
			break;
		case QuestType.GreatBattle:
			TextureManager.LoadGreatBattleBannerTexture(assetName);
			break;
		}
	}

	string GetKeyVisualName(QuestDigest questDigest, GreatBattle.MasterData.Setting gbSetting)
	{
		string assetName = string.Empty;
		
		if (questDigest == null)
		{
			return assetName;
		}
		
		switch(questDigest.type) {
		case QuestType.HeroChara:
			assetName = "opt_gdt_title_0007";
			break;
		case QuestType.Chain:
			assetName = "opt_gdt_title_0000";
			break;
		case QuestType.ChainCollabo:
			assetName = "opt_gdt_title_0012";
			break;
		case QuestType.ChainEvent:
			assetName = "opt_gdt_title_0010";
			break;
		case QuestType.Main:
			assetName = "opt_gdt_title_0006";
			break;
		case QuestType.LiveChara:
			assetName = "opt_gdt_title_0001";
			break;
		case QuestType.GreatBattle:
			// A banner name is produced only when the great battle setting loaded with a positive
			// id; otherwise the name stays empty and InitDrama shows the title without waiting.
			if (gbSetting != null && gbSetting.greatbattle_id > 0)
			{
				assetName = TextureManager.GetGreatBattleBannerFileName(gbSetting.greatbattle_id);
			}
			break;
		case QuestType.Limited:
			assetName = "opt_gdt_title_0005";
            break;
		}
		
		return assetName;
	}
	
	/// <summary>
	/// Returns null when neither panel exists; the Title state relies on SetTitle having created
	/// one.
	/// </summary>
	DramaTitleBase GetTitlePanel()
	{
		if(_searchTitleBonds != null) {
			return _searchTitleBonds;
		}
		
		if(_panelTitle != null) {
			return _panelTitle;
		}
		
		return null;
	}
	
	void DestroyTitlePanel()
	{
		if(_searchTitleBonds != null) {
			NGUITools.Destroy(_searchTitleBonds.gameObject);
			_searchTitleBonds = null;
		} else if(_panelTitle != null) {
			NGUITools.Destroy(_panelTitle.gameObject);
			_panelTitle = null;
		}
	}
	
	void InitializeHistoricalRecord()
	{
		if(_panelHistoricalRecord == null) {
			UnityEngine.Object   lo_obj = LoadUtil.ResourcesLoad( "2D_WC/Prefab/Event/Panel_EventPlace&AD" );
	        GameObject    done_obj = _nullHistoricalRecord.InstantiateChild(lo_obj as GameObject);
			_panelHistoricalRecord = done_obj.GetComponent<PanelHistoricalRecord>();
		}
	}

	/// <summary>
	/// Only this one quest ID yields true; the result is passed to EventPlayer.Initialize.
	/// </summary>
	bool CheckMainScenarioEnd( int qid , bool ending )
	{
		bool ret = false;
		if( qid == 10045001 ){ // 4.0章最終エピローグ
			ret = true;
		}
		return ret;
	}
}
