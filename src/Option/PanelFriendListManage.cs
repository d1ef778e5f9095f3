/*
 * Friend-list panel for managing existing friends. Each pooled row forwards its face and remove
 * clicks to the callbacks given in Init, and the scrollbar's size and position are derived from
 * grid and panel metrics.
 */
using System;
using UnityEngine;

namespace Option
{
	public class PanelFriendListManage : PanelFriendListBase
	{
		public struct InitDesc
		{
			public Action<FriendInfo> _onClickFace;

			public Action<FriendInfo> _onClickRemove;
		}

		/// <summary>
		/// The callbacks are read at click time, so Init may be called after the rows are built. A
		/// missing callback makes that click do nothing.
		/// </summary>
		private InitDesc _initdesc;

		public void Init(InitDesc desc)
		{
			_initdesc = desc;
		}

		protected override void MakeHelperInfos(int infosSize)
		{
			base.MakeHelperInfos(infosSize);
			for (int i = 0; i < infosSize; i++)
			{
				HelperInfoElem helperInfoElem = _elemList[i];
				HelperInfoElem.InitDesc initDesc = default(HelperInfoElem.InitDesc);
				initDesc._onClickFace = OnClickFace;
				initDesc._onClickNo = OnClickRemove;
				helperInfoElem.Init(initDesc);
			}
		}

		public float GetScrollMax()
		{
			// The panel height enters twice, giving |2H - N·h - softness - 3h|. With H 600, 20
			// rows of height 100 and softness 0, this is |600 - 2000 - 0 - (300 - 600)| = 1100.
			return Mathf.Abs(GetPanelHeight() - (float)(GetListNum() * GetGridHeight()) - GetPanelSoftness() - ((float)(GetGridHeight() * 3) - GetPanelHeight()));
		}

		public float GetScrollBarSize()
		{
			return GetPanelHeight() / GetScrollMax();
		}

		public float GetScrollBarValue()
		{
			// The clip offset's magnitude over the scroll range; an offset of -550 against 1100
			// gives 0.5.
			return Mathf.Abs(GetScrollValue()) / GetScrollMax();
		}

		private void OnClickFace(FriendInfo info)
		{
			if (_initdesc._onClickFace != null)
			{
				_initdesc._onClickFace(info);
			}
		}

		private void OnClickRemove(FriendInfo info)
		{
			if (_initdesc._onClickRemove != null)
			{
				_initdesc._onClickRemove(info);
			}
		}
	}
}
