using UnityEngine;

/// <summary>
/// PastPlaceIconGachaの抽象クラス
/// </summary>
public abstract class _BasePastPlaceIcon : BaseObject
{
    // ==============
    // 抽象メソッド
    // ==============

    /// <summary>
    /// 初期化処理
    /// </summary>
    public abstract void Init(PastPlaceIcon.InitDesc desc);

    /// <summary>
    /// 更新処理
    /// </summary>
    /// <param name="diInfo"></param>
    public abstract void Refresh(DispPastPlaceLandmarkInfo diInfo);
}
