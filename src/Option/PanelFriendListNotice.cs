/*
 * Friend-list panel for incoming requests, where each pooled row forwards face, accept and remove
 * clicks to the callbacks supplied through Init.
 */
using System;

namespace Option
{
	public class PanelFriendListNotice : PanelFriendListBase
	{
		public struct InitDesc
		{
			public Action<FriendInfo> _onClickFace;

			public Action<FriendInfo> _onClickAccept;

			public Action<FriendInfo> _onClickRemove;
		}

		/// <summary>
		/// The callbacks are read when a click arrives, and an unset one makes that button do
		/// nothing.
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
				// Accept goes through the row's general _onClickCallback, while remove uses
				// _onClickNo, the same slot the manage list uses.
				initDesc._onClickCallback = OnClickAccept;
				initDesc._onClickNo = OnClickRemove;
				helperInfoElem.Init(initDesc);
			}
		}

		private void OnClickFace(FriendInfo info)
		{
			if (_initdesc._onClickFace != null)
			{
				_initdesc._onClickFace(info);
			}
		}

		private void OnClickAccept(FriendInfo info)
		{
			if (_initdesc._onClickAccept != null)
			{
				_initdesc._onClickAccept(info);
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
