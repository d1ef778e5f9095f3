/*
 * Shows a floating ability tooltip. Create instantiates the prefab, and either DisplayInfo
 * overload fills in the icon, title and text, turns on one of three window sprites, clamps the
 * window inside a 1136 by 640 area and replays the tween. The plain overload shows status icons
 * when the ability has statuses. The card overload shows the core cost to unlock or raise a
 * potential slot while the slot is below its max level, and otherwise uses the status layout. A
 * core texture that is not yet loaded is requested from TextureManager and applied by a polling
 * coroutine that reads the shared coreTexName field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// アビリティ吹き出しウィンドウのインスタンス単位での管理クラス。
public class AbilityBalloonWindow : MonoBehaviour
{
    public GameObject objCamera;
    public GameObject background;
    public Transform rootTransform; // 表示位置を変えるのでTransformを持っておく
    public UITweener tweener;
    public UISprite abilityIcon;
    public UILabel title;
    public UILabel message;
    public UILabel needCoreNum;
    public UILabel needCoreName;

    /// <summary>
    /// Each DisplayInfo call turns on exactly one of these three sprites, and that sprite's width
    /// and height set the clamping bounds.
    /// </summary>
    public UISprite window;
    public UISprite windowWithStatus;
    public UISprite windowWithCore;
    public UITexture coreTex;

    // windowの中のそれぞれの項目
    public GameObject statusBase;
    public GameObject coreBase;
    public UISprite[] statusIcons;

    // ポテンシャル表示時にちょっと上に出したい
    public Vector2 offset;

    /// <summary>
    /// Set by the card overload before the polling coroutine starts; the coroutine reads it on
    /// every pass.
    /// </summary>
    private string coreTexName;


    // プレハブからインスタンスを作って返す
    public static AbilityBalloonWindow Create()
    {
        // The prefab is loaded through ResourceManager and instantiated with no parent;
        // GetComponent returns null if the instance has no AbilityBalloonWindow.
        GameObject instObj = Instantiate(
                 SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Common/AbilityBalloonWindow", false)) as GameObject;
        return instObj.GetComponent<AbilityBalloonWindow>();
    }

    // アビリティ情報を入力して表示する
    public void DisplayInfo(AbilityInfo ability, Vector3 position, bool enableBG)
    {
        objCamera.SetActive(true);
        background.SetActive(enableBG);

        rootTransform.gameObject.SetActive(true);
        // The world position is set first so that the clamp below can read it back as
        // localPosition in the parent's space.
        rootTransform.position = position;
        abilityIcon.spriteName = GlobalUtil.GetAbilityTypeSpName(ability.Param, true, false, true);
        title.text = ability.Param.name;
        message.text = ability.Param.text;
        List<CharaStatus.StatusType> statuses = ability.GetStatusTypes(null, null);

        // The status area is shown only when there is at least one status; the core area stays
        // hidden in this overload.
        statusBase.SetActive(statuses.Count > 0);
        coreBase.SetActive(false);
        // For example, 2 statuses with 4 icon slots turns on slots 0 and 1 with their sprite names
        // and hides slots 2 and 3; statuses beyond the slot count are not shown.
        for (int i = 0; i < statusIcons.Length; ++i)
        {
            if (i < statuses.Count)
            {
                statusIcons[i].gameObject.SetActive(true);
                statusIcons[i].spriteName = CharaStatus.GetStatusSpriteName(statuses[i]);
            }
            else
            {
                statusIcons[i].gameObject.SetActive(false);
            }
        }

        window.gameObject.SetActive(false);
        windowWithStatus.gameObject.SetActive(false);
        windowWithCore.gameObject.SetActive(false);

        var winSpr = (UISprite)null;
        if (statuses.Count > 0)
        {
            winSpr = windowWithStatus;
            winSpr.gameObject.SetActive(true);
            // offset.y is overwritten on every call, 67 with statuses and 30 without; offset.x
            // keeps whatever value it already had.
            offset.y = 67f;
        }
        else
        {
            winSpr = window;
            winSpr.gameObject.SetActive(true);
            offset.y = 30f;
        }

        //-----------------------
        // ウィンドウ位置の調整
        //------------------------
        const int fullWidth = 1136;
        const int fullHeight = 640;
        // Both clamps use integer bounds from the sprite size; e.g. a 300-wide sprite keeps x
        // within -418 to 418.
        var x = Mathf.Clamp(
                   rootTransform.localPosition.x + offset.x,
                   (-fullWidth + winSpr.width) / 2,
                   (+fullWidth - winSpr.width) / 2);
        // y is raised by offset.y plus half the sprite height, and the upper bound grows by
        // offset.y - 30; e.g. a 200-high status window with offset.y 67 gives a range of -220 to
        // 257.
        var y = Mathf.Clamp(
                   rootTransform.localPosition.y + offset.y + winSpr.height/2,
                   (-fullHeight + winSpr.height) / 2,
                   (+fullHeight - winSpr.height) / 2 + (offset.y - 30f)); // statusがある場合は+30f
        rootTransform.localPosition = new Vector3(x, y, 0f);

        // Rewinding before playing makes the show animation replay on every call, even when the
        // window is already visible.
        tweener.ResetToBeginning();
        tweener.PlayForward();
    }

    // カード情報のポテンシャル解放情報を表示する
    public void DisplayInfo(CardInfo cardInfo, int slotIdx, AbilityInfo ability, Vector3 position, bool enableBG)
    {
        // Stops a polling loop left by an earlier call, since each loop reads the shared
        // coreTexName and would otherwise keep running alongside a new one.
        StopCoroutines();

        var paramData = DataManager.hero.get(cardInfo.ID);
        var maxLv = paramData.potentialDataList[slotIdx].max_lv;
        var slotLv = cardInfo.GetPotentialLv(slotIdx);

        objCamera.SetActive(true);
        background.SetActive(enableBG);

        rootTransform.gameObject.SetActive(true);
        rootTransform.position = position;
        abilityIcon.spriteName = GlobalUtil.GetAbilityTypeSpName(ability.Param, true, false, true);
        title.text = cardInfo.GetPotentialAbilityName(slotIdx, slotLv);
        message.text = ability.Param.text;

        statusBase.SetActive(false);

        window.gameObject.SetActive(false);
        windowWithStatus.gameObject.SetActive(false);
        windowWithCore.gameObject.SetActive(false);

        var winSpr = (UISprite)null;
        // Below the slot's max level the core-cost layout is used; at or above it the status
        // layout is used, with offset.y fixed at 30.
        if (slotLv < maxLv)
        {// コア進化が必要なケース
            offset.y = 79f;
            winSpr = windowWithCore;
            winSpr.gameObject.SetActive(true);
            coreBase.SetActive(true);
            needCoreNum.text = "×";
            // A level of 0 or below shows the unlock count with one suffix; a positive level shows
            // the upgrade count with the other.
            if (slotLv <= 0)
            {
                needCoreNum.text += paramData.potentialDataList[slotIdx].unlock_item_cnt.ToString();
                needCoreNum.text += "で解放";
            }
            else
            {
                needCoreNum.text += paramData.potentialDataList[slotIdx].upgrade_item_cnt.ToString();
                needCoreNum.text += "で強化";
            }

            var colorId = paramData.potentialDataList[slotIdx].color_id;
            var coreParam = DataManager.core.GetCoreParam(colorId);
            needCoreName.text = coreParam.name;
            coreTexName = TextureManager.GetCoreFileName(colorId);
            // A texture already known to TextureManager is applied at once; otherwise the default
            // is shown, a load is requested, and the coroutine applies the texture once it becomes
            // available.
            if (TextureManager.Exists(coreTexName))
            {
                PartyTextureUtil.ApplyTo(coreTex, coreTexName);
            }
            else
            {
                PartyTextureUtil.Default(coreTex, null);
                TextureManager.LoadCoreTexture(coreTexName);
                StartCoroutine("LoadCoreTexture");
            }
        }
        else
        {// 決められた条件を満たして解放となるケースは状態異常パネルを採用する
            offset.y = 30f;
            coreBase.SetActive(false);

            List<CharaStatus.StatusType> statuses = ability.GetStatusTypes(null, null);
            statusBase.SetActive(statuses.Count > 0);
            for (int i = 0; i < statusIcons.Length; ++i)
            {
                if (i < statuses.Count)
                {
                    statusIcons[i].gameObject.SetActive(true);
                    statusIcons[i].spriteName = CharaStatus.GetStatusSpriteName(statuses[i]);
                }
                else
                {
                    statusIcons[i].gameObject.SetActive(false);
                }
            }

            if (statuses.Count > 0)
            {
                winSpr = windowWithStatus;
                winSpr.gameObject.SetActive(true);
            }
            else
            {
                winSpr = window;
                winSpr.gameObject.SetActive(true);
            }
        }

        //-----------------------
        // ウィンドウ位置の調整
        //------------------------
        const int fullWidth = 1136;
        const int fullHeight = 640;
        var x = Mathf.Clamp(
                   rootTransform.localPosition.x + offset.x,
                   (-fullWidth + winSpr.width) / 2,
                   (+fullWidth - winSpr.width) / 2);
        var y = Mathf.Clamp(
                   rootTransform.localPosition.y + offset.y + winSpr.height / 2,
                   (-fullHeight + winSpr.height) / 2,
                   (+fullHeight - winSpr.height) / 2 + (offset.y - 30f)); // statusがある場合は+30f
        rootTransform.localPosition = new Vector3(x, y, 0f);

        tweener.ResetToBeginning();
        tweener.PlayForward();
    }

    private void StopCoroutines()
    {
        StopCoroutine("LoadCoreTexture");
    }

    /// <summary>
    /// Retries ApplyTo once per frame for as long as it returns false, then waits one more frame
    /// before ending.
    /// </summary>
    private IEnumerator LoadCoreTexture()
    {
        bool exists = false;
        while (!exists)
        {
            exists = PartyTextureUtil.ApplyTo(coreTex, coreTexName);
            yield return null;
        }
        yield return null;
    }

    // 表示モードを解除
    public void Disable()
    {
        // Only hides the camera, background and root; the instance stays alive so DisplayInfo can
        // show it again.
        objCamera.SetActive(false);
        background.SetActive(false);
        rootTransform.gameObject.SetActive(false);
    }

    // このインスタンスを破棄
    public void Destroy()
    {
        UnityEngine.Object.Destroy(gameObject);
    }

    public void OnClick()
    {
        Disable();
    }
}
