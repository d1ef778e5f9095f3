/*
 * Shows the list of map areas as a scroll view of label rows. Each OptionRevenantEraElem row finds
 * its LabelContent label when it wakes and shows one area name. OptionRevenantEraList.Refresh
 * copies the areas from DataManager, has the base class build one row per area and writes each
 * name. InitElem gives every row its index and the list's OnClickElem, which maps that index back
 * to the stored area for the caller's callback.
 */
using System;
using System.Collections.Generic;


using UnityEngine;

/**
* @brief   オプションシナリオリストの各要素（章）
*/
public class OptionRevenantEraElem : CommonScViewElemBase
{
    //===========================================================
    public const string   kResPath = "2D_WC/Prefab/Option/Revenant/OptionRevenantEraElem";

    private UILabel                 _labelContent;

    //===========================================================
    public static OptionRevenantEraElem Create()
    {
        UnityEngine.Object pfb = WidgetUtil.ResLoad(kResPath);
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(pfb);
        return go.GetComponent<OptionRevenantEraElem>();
    }
    
    //===========================================================
    /**
	 * @brief   中身
	 */
	public void SetContent(string sz)
	{
        if(_labelContent != null)
        {
		    _labelContent.text = sz;
        }
	}
    //===========================================================
	protected override void AwakeImpl()
	{
        base.AwakeImpl();

		// Stays null when no LabelContent child exists, and SetContent then does nothing.
		_labelContent = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "LabelContent");
	}
}

/**
 * @brief    シナリオリスト
 */
public class OptionRevenantEraList : CommonScrollViewBase<OptionRevenantEraElem>
{
    //===========================================================
    private const string 	kResPath  = "2D_WC/Prefab/Option/Revenant/OptionRevenantEraList";

	private InitDesc		_initdesc;

    /// <summary>
    /// Snapshot taken by Refresh; click indices point into it, so it has to match the rows built
    /// from it.
    /// </summary>
    private List<daAreaInfo>          _areaInfoList;

    //===========================================================
	static public OptionRevenantEraList Create(GameObject goParent)
	{
		UnityEngine.Object pfb = WidgetUtil.ResLoad(kResPath);
		GameObject go = NGUITools.AddChild(goParent, pfb as GameObject);
		return go.GetComponent<OptionRevenantEraList>();
	}

    //===========================================================
	public struct InitDesc
	{
		public System.Action<daAreaInfo>               _onClickElem;
	};

    //===========================================================
	/**
	 * @brief   初期化
	 */
	public void Init(InitDesc desc)
	{
		_initdesc = desc;
	}

	//===========================================================
	public void Bringin()
	{
		cachedGameObject.SetActive(true);
	}

	//===========================================================
	public void Dismiss()
	{
		cachedGameObject.SetActive(false);
	}


    //===========================================================
    /**
     * @brief   リフレッシュ
     */
    public void Refresh()
    {
        // The List constructor copies the returned areas, so the rows and the click lookups stay
        // tied to this snapshot.
        List<daAreaInfo> areaInfoList = new List<daAreaInfo>(DataManager.map.getAreas());

        // 数セット
        _areaInfoList = areaInfoList;

        // scroll view作成
        CreateScrollView(areaInfoList.Count);

        int loop = areaInfoList.Count;
        for(int i = 0; i < loop; i++)
        {
            daAreaInfo groupInfo = areaInfoList[i];

            // After CreateScrollView, _elemList must hold at least one row per area, or this index
            // throws.
            OptionRevenantEraElem elem = _elemList[i];
            elem.SetContent(groupInfo.name);
        }

    }

    //===========================================================
    /**
     * @brief	代入しかしてなくてawake走らないのでoverrideしておく
     */
    protected override void AwakeImpl()
    {
        base.AwakeImpl();
    }

    //===========================================================
    protected override string GetResPath()
    {
        // The base class gets the row prefab path here, not the list's own path.
        return OptionRevenantEraElem.kResPath;
    }

    //===========================================================
    /**
	 * @brief   初期化
	 */
	protected override void InitElem(int idx)
	{
		base.InitElem(idx);

		OptionRevenantEraElem elem = _elemList[idx];

		OptionRevenantEraElem.InitDesc              desc;
		desc = new OptionRevenantEraElem.InitDesc();
		desc._index            = idx;
        desc._onClickCallback = OnClickElem; 
		elem.Init(desc);
	}

    //===========================================================
    /**
     * @brief    クリックコールバック
     */
    private void OnClickElem(int idx)
    {
        if(_initdesc._onClickElem != null)
        {
            // idx is the index given in InitElem, and the lookup works only after Refresh has set
            // _areaInfoList.
            daAreaInfo elem = _areaInfoList[idx];

            _initdesc._onClickElem(elem);
        }
    }

};
