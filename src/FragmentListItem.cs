/*
 * List row that shows a raid fragment's icon and the owned count against the count required for
 * the next swap.
 */
using UnityEngine;

public class FragmentListItem : MonoBehaviour
{
	private const string kResPath = "2D_WC/Prefab/Party/FragmentListItem";

	public UILabel _localeTxt;

	public UILabel _numTxt;

	public FragmentIcon _icon;

	public static FragmentListItem Create(GameObject objParent)
	{
		GameObject gameObject = NGUITools.AddChild(objParent, LoadUtil.ResourcesLoad(kResPath) as GameObject);
		return gameObject.GetComponent<FragmentListItem>();
	}

	public void SetInfo(RaidFragment frag)
	{
		RaidUserFragmentInfo userFragment = DataManager.user.player.GetUserFragment(frag.id);
		// With no user record, the count is 0 and the requirement is read from swap_item index 0.
		// For example, the row shows "0/10" when that entry requires 10.
		int num = 0;
		int num2 = 0;
		if (userFragment != null)
		{
			num = userFragment.cnt;
			num2 = userFragment.swap_cnt_idx;
		}
		_numTxt.text = num + "/" + frag.swap_item[num2].require_cnt;
		_icon.Initialize(frag.hero_id);
	}
}
