/// <summary>
/// Turns EventParser's command enums into short tag strings, and character commands also into
/// animation names, by looking each value up in one of four private static dictionaries built on
/// the class's first use. Character entries hold a tag, an animation name and a description, while
/// normal, special and tutorial entries hold a tag and a description. Each public extension method
/// does a single TryGetValue on its own table and returns the literal "undefined" when the value
/// has no entry. No method here writes to the tables, so after type initialization they are only
/// read.
/// </summary>
internal static class CommandTypeExtensions
{
    /// <summary>
    /// A type of its own, distinct from EventParser.Tutorial_CommandType, which is the key of
    /// _mapTutorialCommand and the parameter of ToTag. Its member names match those keys, but a
    /// value of this nested enum cannot be passed to the ToTag overloads below as it stands.
    /// </summary>
    public enum Tutorial_CommandType
    {
        SetWindowPosition,
        ExecSeqCommand,
        SetTutorialTitle,
        SetPointer,
        SetPointerNotHidePanel,
        SetFinger,
        HoldDrama,
        WaitOnTap,
        DisableInputExcept,
        EnableTouchBlock,
        EnableFadeBG,
        /// <summary>
        /// With no explicit values the members number from 0, so Max is 11, one past EnableFadeBG,
        /// which equals the number of members before it.
        /// </summary>
        Max,
    }

    /// <summary>
    /// Immutable row of _mapCharaCommand: the tag that ToTag returns, the animation name that
    /// ToAnimationName returns and a human-readable description, all fixed by the constructor.
    /// </summary>
    private class CharaCommandInfo
    {
        public readonly string tagName;
        public readonly string animName;
        public readonly string information;
        /// <summary>
        /// Stores the three arguments as given, with no null check; each entry in the table passes
        /// non-null strings, using string.Empty where there is no animation.
        /// </summary>
        public CharaCommandInfo(string tag, string anim, string info)
        {
            this.tagName = tag;
            this.animName = anim;
            this.information = info;
        }
    }
    /// <summary>
    /// Row type shared by the normal, special and tutorial tables, which carry a tag and a
    /// description but no animation name.
    /// </summary>
    private class CommonCommandInfo
    {
        public readonly string tagName;
        public readonly string information;
        public CommonCommandInfo(string tag, string info)
        {
            this.tagName = tag;
            this.information = info;
        }
    }

    /// <summary>
    /// Keyed by character command. An animName of string.Empty comes back from ToAnimationName as
    /// an empty string rather than "undefined", so "mapped but no animation" stays distinct from
    /// "not mapped". Some commands share an animation, such as Fall and FreeFall, which both use
    /// event_down_00. The collection initializer calls Add, so a repeated key throws
    /// ArgumentException during type initialization, which then surfaces as
    /// TypeInitializationException on first use of any member of the class.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<EventParser.Chara_CommandType, CommandTypeExtensions.CharaCommandInfo> _mapCharaCommand = new System.Collections.Generic.Dictionary<EventParser.Chara_CommandType, CharaCommandInfo>()
    {
        { EventParser.Chara_CommandType.In, new CharaCommandInfo("in", string.Empty, "入場") },
        { EventParser.Chara_CommandType.Out, new CharaCommandInfo("out", string.Empty, "退場") },
        { EventParser.Chara_CommandType.Damage, new CharaCommandInfo("dmg", string.Empty, "ダメージ") },
        { EventParser.Chara_CommandType.DeadEnemy, new CharaCommandInfo("dead_enemy", string.Empty, "敵死亡") },
        { EventParser.Chara_CommandType.DeadZako, new CharaCommandInfo("dead_zako", string.Empty, "ザコ敵死亡") },
        { EventParser.Chara_CommandType.DeadFriend, new CharaCommandInfo("dead_friend", string.Empty, "仲間死亡") },
        { EventParser.Chara_CommandType.Shake_V, new CharaCommandInfo("shake_v", "event_shake_00", "縦に揺らす") },
        { EventParser.Chara_CommandType.Shake_H, new CharaCommandInfo("shake_h", "event_shake_side_00", "横に揺らす") },
        { EventParser.Chara_CommandType.Shake_Random, new CharaCommandInfo("shake_random", string.Empty, "ランダムに揺らす") },
        { EventParser.Chara_CommandType.SlowSlide_L, new CharaCommandInfo("slow_slide_l", "event_slowslide_left_00", "左にゆっくりスライド（小）") },
        { EventParser.Chara_CommandType.SlowSlide_R, new CharaCommandInfo("slow_slide_r", "event_slowslide_right_00", "右にゆっくりスライド（小）") },
        { EventParser.Chara_CommandType.FastSlide_L, new CharaCommandInfo("fast_slide_l", "event_fastslide_left_00", "左に素早くスライド（小）") },
        { EventParser.Chara_CommandType.FastSlide_R, new CharaCommandInfo("fast_slide_r", "event_fastslide_right_00", "右に素早くスライド（小）") },
        { EventParser.Chara_CommandType.SlowSlide_L_Short, new CharaCommandInfo("slow_slide_l_short", "event_slowslide_left_01", "左にゆっくりスライド（大）") },
        { EventParser.Chara_CommandType.SlowSlide_R_Long, new CharaCommandInfo("slow_slide_r_long", "event_slowslide_right_01", "右にゆっくりスライド（大）") },
        { EventParser.Chara_CommandType.FastSlide_L_Short, new CharaCommandInfo("fast_slide_l_short", "event_fastslide_left_01", "左に素早くスライド（大）") },
        { EventParser.Chara_CommandType.FastSlide_R_Long, new CharaCommandInfo("fast_slide_r_long", "event_fastslide_right_01", "右に素早くスライド（大）") },
        { EventParser.Chara_CommandType.Fall, new CharaCommandInfo("fall", "event_down_00", "落下") },
        { EventParser.Chara_CommandType.Hide, new CharaCommandInfo("hide", string.Empty, "非表示") },
        { EventParser.Chara_CommandType.Show, new CharaCommandInfo("show", string.Empty, "表示") },
        { EventParser.Chara_CommandType.Near, new CharaCommandInfo("near", "event_near_00", "拡縮") },
        { EventParser.Chara_CommandType.SlideTo_L, new CharaCommandInfo("slide_to_l", string.Empty, "真ん中へ移動") },
        { EventParser.Chara_CommandType.SlideTo_C, new CharaCommandInfo("slide_to_c", string.Empty, "右へ移動") },
        { EventParser.Chara_CommandType.SlideTo_R, new CharaCommandInfo("slide_to_r", string.Empty, "左へ移動") },
        { EventParser.Chara_CommandType.OutTo_L, new CharaCommandInfo("out_to_l", string.Empty, "左にハケる") },
        { EventParser.Chara_CommandType.OutTo_R, new CharaCommandInfo("out_to_r", string.Empty, "右にハケる") },
        { EventParser.Chara_CommandType.InFrom_L, new CharaCommandInfo("in_from_l", string.Empty, "左から入場") },
        { EventParser.Chara_CommandType.InFrom_R, new CharaCommandInfo("in_from_r", string.Empty, "右から入場") },
        { EventParser.Chara_CommandType.JumpIn, new CharaCommandInfo("jump_in", "event_slide_in_00", "下から入場") },
        { EventParser.Chara_CommandType.Tilt, new CharaCommandInfo("tilt", "event_incline", "傾く") },
        { EventParser.Chara_CommandType.Hover, new CharaCommandInfo("hover", "event_float_00", "浮遊") },
        { EventParser.Chara_CommandType.FriendshipUp, new CharaCommandInfo("friendship_up", string.Empty, "親密度ＵＰ") },
        { EventParser.Chara_CommandType.SawtoothWaveIn, new CharaCommandInfo("sawtoothwave_in", string.Empty, "レブナントエフェクト開始") },
        { EventParser.Chara_CommandType.SawtoothWaveOut, new CharaCommandInfo("sawtoothwave_out", string.Empty, "レブナントエフェクト終了") },
        { EventParser.Chara_CommandType.FadeInFrom_L, new CharaCommandInfo("fadein_from_l", string.Empty, "左から入場（フェード）") },
        { EventParser.Chara_CommandType.FadeInFrom_R, new CharaCommandInfo("fadein_from_r", string.Empty, "右から入場（フェード）") },
        { EventParser.Chara_CommandType.ReverseShake_V, new CharaCommandInfo("reverse_shake_v", "event_shake_01", "縦に揺らす（逆向き）") },
        { EventParser.Chara_CommandType.FreeFall, new CharaCommandInfo("free_fall", "event_down_00", "落下(ジャンプ無し)") },
        { EventParser.Chara_CommandType.BalloonPanic, new CharaCommandInfo("balloon_panic", string.Empty, "汗マーク") },
        { EventParser.Chara_CommandType.BalloonAngry, new CharaCommandInfo("balloon_angry", string.Empty, "怒りマーク") },
        { EventParser.Chara_CommandType.BalloonJoy, new CharaCommandInfo("balloon_joy", string.Empty, "ご機嫌マーク") },
        { EventParser.Chara_CommandType.BalloonHappy, new CharaCommandInfo("balloon_happy", string.Empty, "ハートマーク") },
    };
    /// <summary>
    /// Tags are returned exactly as written and mix casing styles, for example fadeIn, MulCharaOut
    /// and dark_aura. ToTag(Normal_CommandType.FadeIn) therefore gives "fadeIn", not "fadein", and
    /// a new entry must spell its tag precisely.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<EventParser.Normal_CommandType, CommonCommandInfo> _mapNormalCommand = new System.Collections.Generic.Dictionary<EventParser.Normal_CommandType, CommonCommandInfo>()
    {
        { EventParser.Normal_CommandType.BGM, new CommonCommandInfo("bgm", "BGMスタート・チェンジ") },
        { EventParser.Normal_CommandType.SE, new CommonCommandInfo("se", "SEを鳴らす") },
        { EventParser.Normal_CommandType.VOICE, new CommonCommandInfo("voice", "VOICEを鳴らす") },
        { EventParser.Normal_CommandType.BG, new CommonCommandInfo("bg", "背景を変える") },
        { EventParser.Normal_CommandType.FadeIn, new CommonCommandInfo("fadeIn", "フェードイン") },
        { EventParser.Normal_CommandType.FadeOut, new CommonCommandInfo("fadeOut", "フェードアウト") },
        { EventParser.Normal_CommandType.MulCharaOut, new CommonCommandInfo("MulCharaOut", "キャラをまとめてOUT") },
        { EventParser.Normal_CommandType.Flash, new CommonCommandInfo("flash", "フラッシュを炊く") },
        { EventParser.Normal_CommandType.Wait, new CommonCommandInfo("wait", "ウェイトを置く") },
        { EventParser.Normal_CommandType.Item, new CommonCommandInfo("item", "アイテムを手前に表示") },
        { EventParser.Normal_CommandType.ItemBG, new CommonCommandInfo("itemBg", "アイテムを背景に表示") },
        { EventParser.Normal_CommandType.ItemOut, new CommonCommandInfo("itemOut", "アイテムを消す") },
        { EventParser.Normal_CommandType.Quake, new CommonCommandInfo("quake", "画面を揺らす") },
        { EventParser.Normal_CommandType.QuakeStart, new CommonCommandInfo("quakeStart", "画面をずっと揺らす") },
        { EventParser.Normal_CommandType.QuakeEnd, new CommonCommandInfo("quakeEnd", "揺れを止める") },
        { EventParser.Normal_CommandType.Issen, new CommonCommandInfo("issen", "一閃") },
        { EventParser.Normal_CommandType.Slash, new CommonCommandInfo("slash", "強斬撃") },
        { EventParser.Normal_CommandType.Claw, new CommonCommandInfo("claw", "爪痕") },
        { EventParser.Normal_CommandType.Atk, new CommonCommandInfo("atk", "攻撃エフェクト") },
        { EventParser.Normal_CommandType.PastScene, new CommonCommandInfo("pastScene", "回想シーン") },
        { EventParser.Normal_CommandType.Music, new CommonCommandInfo("music", "演奏シーン") },
        { EventParser.Normal_CommandType.Rain, new CommonCommandInfo("rain", "雨エフェクト") },
        { EventParser.Normal_CommandType.Snow, new CommonCommandInfo("snow", "雪エフェクト") },
        { EventParser.Normal_CommandType.DarkAura, new CommonCommandInfo("dark_aura", "黒オーラエフェクト") },
        { EventParser.Normal_CommandType.Fire, new CommonCommandInfo("fire", "炎エフェクト") },
        { EventParser.Normal_CommandType.Smoke, new CommonCommandInfo("smoke", "煙エフェクト") },
        { EventParser.Normal_CommandType.Heart, new CommonCommandInfo("heart", "ハートエフェクト") },
        { EventParser.Normal_CommandType.RevenantDarkAura, new CommonCommandInfo("revenant_dark_aura", "レブナント黒オーラエフェクト") },
        { EventParser.Normal_CommandType.DialogShow, new CommonCommandInfo("dialogShow", "ダイアログを表示") },
        { EventParser.Normal_CommandType.DialogHide, new CommonCommandInfo("dialogHide", "ダイアログを非表示") },
        { EventParser.Normal_CommandType.Place, new CommonCommandInfo("place", "地名を設定") },
        { EventParser.Normal_CommandType.Year, new CommonCommandInfo("year", "年号を設定") },
        { EventParser.Normal_CommandType.MulCharaSlideTo_L, new CommonCommandInfo("MulCharaSlideTo_L", "全て左へ移動") },
        { EventParser.Normal_CommandType.MulCharaSlideTo_R, new CommonCommandInfo("MulCharaSlideTo_R", "全て右へ移動") },
        { EventParser.Normal_CommandType.MulCharaOutTo_L, new CommonCommandInfo("MulCharaOutTo_L", "全て左へハケる") },
        { EventParser.Normal_CommandType.MulCharaOutTo_R, new CommonCommandInfo("MulCharaOutTo_R", "全て右へハケる") },
        { EventParser.Normal_CommandType.CameraPan, new CommonCommandInfo("CameraPan", "カメラをパンする") },
        { EventParser.Normal_CommandType.CameraReset, new CommonCommandInfo("CameraReset", "カメラをリセットする") },
        { EventParser.Normal_CommandType.CameraReposition, new CommonCommandInfo("CameraReposition", "キャラをカメラ位置に移動する") },
        { EventParser.Normal_CommandType.CameraMove, new CommonCommandInfo("CameraMove", "カメラを指定した位置へ移動する") },
        { EventParser.Normal_CommandType.Spark, new CommonCommandInfo("Spark", "スパークエフェクト") },
        { EventParser.Normal_CommandType.Correct, new CommonCommandInfo("Correct", "正解エフェクト") },
        { EventParser.Normal_CommandType.Eyecatch, new CommonCommandInfo("Eyecatch", "アイキャッチを再生") },
    };
    /// <summary>
    /// Null maps to the ordinary string "null" and Empty to "empty". Neither of them yields a null
    /// reference or an empty string.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<EventParser.SP_CommandType, CommonCommandInfo> _mapSpecialCommand = new System.Collections.Generic.Dictionary<EventParser.SP_CommandType, CommonCommandInfo>()
    {
        { EventParser.SP_CommandType.Select, new CommonCommandInfo("select", "選択肢表示") },
        { EventParser.SP_CommandType.SelectA, new CommonCommandInfo("selectA", "選択肢Aの場合") },
        { EventParser.SP_CommandType.SelectB, new CommonCommandInfo("selectB", "選択肢Bの場合") },
        { EventParser.SP_CommandType.SelectC, new CommonCommandInfo("selectC", "選択肢Cの場合") },
        { EventParser.SP_CommandType.SelectLoop, new CommonCommandInfo("selectLoop", "選択肢ループ") },
        { EventParser.SP_CommandType.SelectEnd, new CommonCommandInfo("selectEnd", "分岐終了") },
        { EventParser.SP_CommandType.Null, new CommonCommandInfo("null", "キャラ以外") },
        { EventParser.SP_CommandType.Auto, new CommonCommandInfo("auto", "自動送り") },
        { EventParser.SP_CommandType.Empty, new CommonCommandInfo("empty", "ドラマスキップ") },
    };
    /// <summary>
    /// Tags need not follow member names: HoldDrama yields "hold" and EnableTouchBlock yields
    /// "disableAllInput". Of the methods in this class, only ToTag reads this table.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<EventParser.Tutorial_CommandType, CommonCommandInfo> _mapTutorialCommand = new System.Collections.Generic.Dictionary<EventParser.Tutorial_CommandType, CommonCommandInfo>()
    {
        { EventParser.Tutorial_CommandType.SetWindowPosition, new CommonCommandInfo("setWindowPosition", "選択肢表示") },
        { EventParser.Tutorial_CommandType.ExecSeqCommand, new CommonCommandInfo("execSeqCommand", "選択肢Aの場合") },
        { EventParser.Tutorial_CommandType.SetTutorialTitle, new CommonCommandInfo("setTutorialTitle", "選択肢Bの場合") },
        { EventParser.Tutorial_CommandType.SetPointer, new CommonCommandInfo("setPointer", "選択肢Cの場合") },
        { EventParser.Tutorial_CommandType.SetPointerNotHidePanel, new CommonCommandInfo("setPointerNotHidePanel", "選択肢ループ") },
        { EventParser.Tutorial_CommandType.SetFinger, new CommonCommandInfo("setFinger", "分岐終了") },
        { EventParser.Tutorial_CommandType.HoldDrama, new CommonCommandInfo("hold", "キャラ以外") },
        { EventParser.Tutorial_CommandType.WaitOnTap, new CommonCommandInfo("waitOnTap", "自動送り") },
        { EventParser.Tutorial_CommandType.DisableInputExcept, new CommonCommandInfo("disableInputExcept", "ドラマスキップ") },
        { EventParser.Tutorial_CommandType.EnableTouchBlock, new CommonCommandInfo("disableAllInput", "自動送り") },
        { EventParser.Tutorial_CommandType.EnableFadeBG, new CommonCommandInfo("enableFadeBG", "ドラマスキップ") },
    };

    /// <summary>
    /// Returns the character command's tag, so Shake_H gives "shake_h". A value with no entry, such
    /// as one cast from an integer outside the table, gives "undefined".
    /// </summary>
    public static string ToTag(this EventParser.Chara_CommandType type)
    {
        // Fallback that is kept unless the lookup hits; every method here uses this same literal,
        // so a single sentinel covers all four tables.
        var result = "undefined";
        // On a miss TryGetValue returns false and leaves info null, which is why info is read only
        // inside the branch.
        if (_mapCharaCommand.TryGetValue(type, out var info)) { result = info.tagName; }
        return result;
    }

    /// <summary>
    /// The result has three cases: a name such as "event_near_00" for Near, string.Empty for a
    /// mapped command like In that has no animation, and "undefined" for a value missing from the
    /// table.
    /// </summary>
    public static string ToAnimationName(this EventParser.Chara_CommandType type)
    {
        var result = "undefined";
        if (_mapCharaCommand.TryGetValue(type, out var info)) { result = info.animName; }
        return result;
    }

    /// <summary>
    /// Looks up _mapNormalCommand, so BGM gives "bgm", and any value with no entry gives
    /// "undefined".
    /// </summary>
    public static string ToTag(this EventParser.Normal_CommandType type)
    {
        var result = "undefined";
        if (_mapNormalCommand.TryGetValue(type, out var info)) { result = info.tagName; }
        return result;
    }

    /// <summary>
    /// Looks up _mapSpecialCommand, so SelectEnd gives "selectEnd", and any value with no entry
    /// gives "undefined".
    /// </summary>
    public static string ToTag(this EventParser.SP_CommandType type)
    {
        var result = "undefined";
        if (_mapSpecialCommand.TryGetValue(type, out var info)) { result = info.tagName; }
        return result;
    }

    /// <summary>
    /// Takes EventParser.Tutorial_CommandType, not the nested enum above, and looks it up in
    /// _mapTutorialCommand, so WaitOnTap gives "waitOnTap" and any value with no entry gives
    /// "undefined".
    /// </summary>
    public static string ToTag(this EventParser.Tutorial_CommandType type)
    {
        var result = "undefined";
        if (_mapTutorialCommand.TryGetValue(type, out var info)) { result = info.tagName; }
        return result;
    }
}
