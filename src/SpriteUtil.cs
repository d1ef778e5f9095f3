using UnityEngine;

/// <summary>
/// UISpriteのUtility
/// </summary>
public static class SpriteUtil
{
    /// <summary>
    /// Spriteに数値を表示する
    /// </summary>
    /// <param name="spr">Spriteの配列 ex) (ones, tens) or (ones, tens, hundreds)</param>
    /// <param name="baseName">スプライトのbase名 ex) num_0</param>
    /// <param name="num">表示する数値</param>
    /// <param name="bZeroPadding">0埋めするか</param>
    /// <param name="align">左詰めか右詰めか</param>
    public static float SetSpriteNameFromNum(ref UISprite[] spr, string baseName, int num, bool bZeroPadding, Align align) {

        float offsetPosX = 0.0f;

        if(spr != null) {
            // The digit count comes from the decimal string, so a negative number counts its minus
            // sign as a digit.
            int n = num.ToString().Length;

            if(spr.Length > 1 && align == Align.Left) {
                Vector3 N0PosX = spr[0].transform.localPosition;
                Vector3 N1PosX = spr[1].transform.localPosition;
                // Shift for left alignment: slots shown now (all of them before the first call) less
                // the digits, times the spacing between spr[0] and spr[1]. For example, 3 slots shown,
                // 1 digit and spacing -20 give an offset of -40; a second call with 1 digit gives 0.
                int shown = 0;
                foreach(UISprite s in spr) if(s.gameObject.activeSelf) shown++;
                offsetPosX = (shown - n) * (N1PosX.x - N0PosX.x);
            }

            for(int i = 0; i < spr.Length; i++) {

                if(!bZeroPadding) {
                    // Slots above the digit count are hidden, and slots within it are shown again,
                    // so reusing the array for a longer number shows every digit.
                    if(n < i + 1) {
                        spr[i].gameObject.SetActive(false);
                    } else {
                        spr[i].gameObject.SetActive(true);
                    }
                    Vector3 pos = spr[i].transform.localPosition;
                    // Positions are shifted relative to where they are now; the offset counts the
                    // slots the last call left shown, so calling again does not accumulate it.
                    spr[i].transform.localPosition = new Vector3(pos.x + offsetPosX, pos.y, pos.z);
                }

                int beforeSaku = (int)System.Math.Pow(10, i);
                int saku = (int)System.Math.Pow(10, i + 1);

                // Digit i is (num % 10^(i+1)) / 10^i; for 472 and i=1 this is 72/10 = 7.
                spr[i].spriteName = baseName + ((num % saku) / beforeSaku).ToString();

            }
        }
                
        return offsetPosX;
    }

    public enum Align {
        Left,
        Right
    }
}
