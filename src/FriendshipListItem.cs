/*
 * List row that draws a character's friendship as heart sprites. It passes the level, displayed
 * experience and next-level experience to SearchUtil in the large style.
 */
using UnityEngine;

public class FriendshipListItem : MonoBehaviour
{
	private const string kResPath = "2D_WC/Prefab/Party/FriendshipListItem";

	public UISprite[] _heartSpr;

	public static FriendshipListItem Create(GameObject objParent)
	{
		GameObject gameObject = NGUITools.AddChild(objParent, LoadUtil.ResourcesLoad(kResPath) as GameObject);
		return gameObject.GetComponent<FriendshipListItem>();
	}

	public void SetInfo(CharaInfo info)
	{
		SearchUtil.SetFriendship(_heartSpr, info.lv, info.disp_exp, info.next_exp, SearchUtil.OptionFriendship.Large);
	}
}
