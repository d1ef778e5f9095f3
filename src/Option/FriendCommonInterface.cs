/*
 * Holds the friend screen's shared controls and a revenant detail panel that is built on first
 * use, all reached through static members. Each static member first checks that the singleton
 * instance exists, and does nothing or returns null or false when it does not. The detail panel is
 * created under a placeholder object and given a camera found by name and an exit callback that
 * only raises a flag. Callers clear that flag with ResetFlg before showing the panel and then poll
 * IsClickedExitFromRevenantInfo. SetActiveAllForRevenantInfo hides or restores the surrounding UI
 * while the panel is open.
 */
using UnityEngine;

namespace Option
{
	public class FriendCommonInterface : SingletonMonoBehaviour<FriendCommonInterface>
	{
		[SerializeField]
		private UIButtonColor mBtnSort;

		[SerializeField]
		private UIButtonColor mBtnSwitch;

		[SerializeField]
		private GameObject[] mGoArr;

		[SerializeField]
		private GameObject mGoNullRevenantInfo;

		/// <summary>
		/// Stays null until the first read of _panelRevenantInfo, which creates it and keeps it for
		/// later reads.
		/// </summary>
		private PanelRevenantInfo mPanelRevenantInfo;

		/// <summary>
		/// Set by the detail panel's exit callback and cleared only by ResetFlg, so it stays true
		/// until the next reset.
		/// </summary>
		private bool mOnClickExitFromRevenantInfo;

		public static PanelRevenantInfo _panelRevenantInfo
		{
			get
			{
				if (SingletonMonoBehaviour<FriendCommonInterface>.Exists())
				{
					// The panel is built only when none is cached, so repeated reads return the
					// same instance.
					if (SingletonMonoBehaviour<FriendCommonInterface>.Instance.mPanelRevenantInfo == null)
					{
						PanelRevenantInfo panelRevenantInfo = WidgetUtil.Create<PanelRevenantInfo>("2D_WC/Prefab/Party/Panel_RevenantInfo", SingletonMonoBehaviour<FriendCommonInterface>.Instance.mGoNullRevenantInfo);
						SingletonMonoBehaviour<FriendCommonInterface>.Instance.mPanelRevenantInfo = panelRevenantInfo;
						// Needs an active scene object named DetailCard_Camera, whose Camera
						// becomes the panel's camera.
						GameObject gameObject = GameObject.Find("DetailCard_Camera");
						PanelRevenantInfo.InitDesc initdesc = new PanelRevenantInfo.InitDesc();
						initdesc._camera = gameObject.GetComponent<Camera>();
						// The friend screen passes no party manager to the detail panel.
						initdesc._partyManager = null;
						// An exit click only raises mOnClickExitFromRevenantInfo; hiding the panel
						// is left to whoever polls IsClickedExitFromRevenantInfo.
						initdesc._onClickExitCB = SingletonMonoBehaviour<FriendCommonInterface>.Instance.OnClickExitFormRevenantInfo;
						panelRevenantInfo.InitRevenantInfo(initdesc);
					}
					return SingletonMonoBehaviour<FriendCommonInterface>.Instance.mPanelRevenantInfo;
				}
				return null;
			}
		}

		public static void EnableSortBtn(bool b)
		{
			if (SingletonMonoBehaviour<FriendCommonInterface>.Exists() && SingletonMonoBehaviour<FriendCommonInterface>.Instance.mBtnSort != null)
			{
				SingletonMonoBehaviour<FriendCommonInterface>.Instance.mBtnSort.isEnabled = b;
			}
		}

		public static void EnableSwitchBtn(bool b)
		{
			if (SingletonMonoBehaviour<FriendCommonInterface>.Exists() && SingletonMonoBehaviour<FriendCommonInterface>.Instance.mBtnSwitch != null)
			{
				SingletonMonoBehaviour<FriendCommonInterface>.Instance.mBtnSwitch.isEnabled = b;
			}
		}

		public static void SetActiveAllForRevenantInfo(bool b)
		{
			if (SingletonMonoBehaviour<FriendCommonInterface>.Exists() && SingletonMonoBehaviour<FriendCommonInterface>.Instance.mGoArr != null)
			{
				GameObject[] array = SingletonMonoBehaviour<FriendCommonInterface>.Instance.mGoArr;
				// With the fields set up by Reset, this toggles the buttons-and-background panel
				// and the exit anchor together.
				foreach (GameObject go in array)
				{
					WidgetUtil.SafeSetActive(go, b);
				}
			}
		}

		public static bool IsClickedExitFromRevenantInfo()
		{
			return (!SingletonMonoBehaviour<FriendCommonInterface>.Exists()) ? false : SingletonMonoBehaviour<FriendCommonInterface>.Instance.mOnClickExitFromRevenantInfo;
		}

		public static void ResetFlg()
		{
			if (SingletonMonoBehaviour<FriendCommonInterface>.Exists())
			{
				SingletonMonoBehaviour<FriendCommonInterface>.Instance.mOnClickExitFromRevenantInfo = false;
			}
		}

		/// <summary>
		/// Unity calls Reset in the editor when the component is added or reset, and it fills the
		/// serialized fields by finding scene objects by name.
		/// </summary>
		private void Reset()
		{
			mBtnSort = GameObject.Find("btnSort").GetComponent<UIButtonColor>();
			mBtnSwitch = GameObject.Find("btnChange").GetComponent<UIButtonColor>();
			mGoArr = new GameObject[2];
			mGoArr[0] = GameObject.Find("Panel_ButtonsAndBG");
			mGoArr[1] = GameObject.Find("anchor_exit");
			mGoNullRevenantInfo = GameObject.Find("null_RevenantInfo");
		}

		private void OnClickExitFormRevenantInfo()
		{
			mOnClickExitFromRevenantInfo = true;
		}
	}
}
