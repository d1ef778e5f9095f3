/*
 * Main-quest row for the place-select and search lists. It shows the place name plus the title, AP
 * cost, and chapter-story numbers of the player's next main quest, read from DataManager rather
 * than from the passed data. Both Refresh overloads take only the name from their argument, and
 * clicks report the row index from Init.
 */
using UnityEngine;

//メインクエスト用のエレメントです
public class PastSelectPlaceMainElem : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Map/Past/PastSelectPlaceMainElem";
	/// <summary>
	/// Prefab path for the search screen's version of this row.
	/// </summary>
	public const string kResPathSearch = "2D_WC/Prefab/Map/Search/SearchSelectPlaceMainElem"; //検索用

	public struct InitDesc
	{
		public int _index;
		public System.Action<int> _onClickBtn;
	}
	PastSelectPlaceMainElem.InitDesc _initdesc;
	[SerializeField]
	UILabel _labelPlaceName;
	[SerializeField]
	UILabel _labelChapterAndStory;
	[SerializeField]
	UILabel _labelQuestTitle;
	[SerializeField]
	UILabel _labelAP;
	public void Init( PastSelectPlaceMainElem.InitDesc desc )
	{
		_initdesc = desc;
	}
	public void Refresh( DispPastPlaceSelectInfo diInfo )
	{
		if( diInfo == null ){ return; }

		RefreshImpl( diInfo._name );
	}
	public void Refresh( DispSearchPlaceInfoWithQuest diInfo )
	{
		if( diInfo == null ){ return; }

		RefreshImpl( diInfo._name );
	}
	/// <summary>
	/// The place name is always set. The quest fields are filled only when a next main quest
	/// exists, and the chapter-story label only when its episode is found. If either is missing,
	/// those labels keep whatever text they had before.
	/// </summary>
	void RefreshImpl( string placeName )
	{
		SetPlaceName( placeName );

		QuestDigest dig = DataManager.quest.nextMainQuest;
		if( dig == null ){ return; }

		SetQuestTitle( dig.name );
		SetAP( dig.stamina );

		EpisodeDesc epiDesc = DataManager.episode.FindEpisodeDesc( dig );
		if( epiDesc == null ){ return; }

		SetEpiAndStory( epiDesc._chapter, epiDesc._story ) ;
	}
	void SetPlaceName( string sz )
	{
		if( _labelPlaceName != null )
		{
			_labelPlaceName.text = sz;
		}
	}
	/// <summary>
	/// During the tutorial, the AP cost is shown as "-" instead of the number.
	/// </summary>
	void SetAP( int n )
	{
		if( _labelAP != null )
		{
			if( SequenceManager.IsTutorial() )
			{
				_labelAP.text = "-";
			}
			else
			{
				_labelAP.text = n.ToString();
			}
		}
	}
	/// <summary>
	/// Joins chapter and story with a dash; chapter 2 and story 5 give "2-5".
	/// </summary>
	void SetEpiAndStory( int chapter, int story )
	{
		if( _labelChapterAndStory != null )
		{
			_labelChapterAndStory.text = string.Format( "{0}-{1}", chapter, story );
		}
	}
	void SetQuestTitle( string sz )
	{
		if( _labelQuestTitle != null )
		{
			_labelQuestTitle.text = sz;
		}
	}
	//ラベルをクリックしてもイベント伝播してほしいので、OnEvCllickは使えません
	public void OnClickElem()
	{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		if( _initdesc._onClickBtn != null )
		{
			_initdesc._onClickBtn( _initdesc._index );
		}
	}
}
