/*
 * Builds a scrollable list of era gacha entries from a GachaSimpleInfo list and routes taps back
 * to the caller. Refresh has the base class create one LotteryEraElem per entry, picks each
 * entry's lock state and clears the button triggers of unopened entries. InitElem binds each
 * element's button to OnClickElem with its index, which maps back into the stored list. Init
 * supplies the click callback; without it, taps do nothing.
 */
using System.Collections.Generic;

using UnityEngine;

public class LotteryEraScrollView : CommonScrollViewBase<LotteryEraElem>
{
    public struct InitDesc
    {
        public System.Action<GachaSimpleInfo>   _onClickElem;
    }

    private InitDesc                        _initdesc;
    private List<GachaSimpleInfo>           _simpleInfoList;

    public void Init(InitDesc desc)
    {
        _initdesc = desc;
    }

    public void Refresh(List<GachaSimpleInfo> simpleInfoList, DispLotteryCache diLotteryCache)
    {
        _simpleInfoList   = simpleInfoList;

		int infoCount   = simpleInfoList.Count;

        CreateScrollView(infoCount);
        // Only the first unopened entry is shown as Lock; every later unopened one is FullLock,
        // even after opened entries. Example: open, closed, open, closed gives Unlock, Lock,
        // Unlock, FullLock.
        bool isCheckLock = true;

		for (int idx = 0; idx < infoCount; idx++)
		{
            LotteryEraElem elem     = _elemList[idx];
            var info                = simpleInfoList[idx];

            LotteryEraElem.LockState lockState = LotteryEraElem.LockState.Lock;
            if (info.open == false)
            {
                if (isCheckLock)
                {
                    isCheckLock = false;
                    lockState   = LotteryEraElem.LockState.Lock;
                }
                else
                {
                    lockState = LotteryEraElem.LockState.FullLock;
                }
            }
            else
            {
                lockState = LotteryEraElem.LockState.Unlock;
            }

            elem.Refresh(info, diLotteryCache, lockState);

            if (! info.open)
            {
                var mcb = WidgetUtil.GetComponentWarn<MapCommonButton>(elem);

			    if (mcb != null)
			    {
			        mcb.ClearEventTrigger();
			    }
            }
		}
    }


    protected override string GetResPath()
    {
        return LotteryEraElem.kResPath;
    }
    
    protected override void InitElem(int idx)
    {
        base.InitElem(idx);

        var elem = _elemList[idx];

        elem.name       = string.Format("{0:D2}", idx);
		var mcb = WidgetUtil.GetComponentWarn<MapCommonButton>(elem);

		if (mcb != null)
		{
		    mcb.Init(OnClickElem, idx);
		}
    }

    private void OnClickElem(int idx)
    {
        if (_initdesc._onClickElem != null)
        {
            // Ignores any index outside the list stored by the last Refresh.
            if (idx < 0 ||
                _simpleInfoList.Count  <=  idx)
            {
                return;
            }

            GachaSimpleInfo simpleInfo = _simpleInfoList[idx];
            _initdesc._onClickElem(simpleInfo);
        }
    }
}
