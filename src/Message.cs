/*
 * Holds the game's user-facing message text and returns it by key. Each of the three enums, Error,
 * GameInfo and SystemInfo, maps by position onto one static string array. Get casts a member to
 * int and indexes that array, so member order and array order must stay identical. Some texts
 * carry string.Format slots such as {0}, NGUI color tags in square brackets, or the [__TEXT__]
 * marker. Get returns all of them raw and leaves formatting to the caller; the GetErrorMsg
 * overloads add an error code or replace the marker.
 */
using System;

/**
*	メッセージテキスト
*/
public class Message
{
    /// <summary>
    /// These compile-time constants repeat the GameInfoText entries for Yes, No and OK, so editing
    /// one text does not change the other; kClose has no GameInfo counterpart.
    /// </summary>
    public const string kYes = "はい";
    public const string kNo = "いいえ";
    public const string kOK = "OK";
    public const string kClose = "閉じる";

    // エラー文
    public enum Error
    {
        /// <summary>
        /// Unknown has value 0, so it is also what an unset Error field holds. Each member's int
        /// value is its index into ErrorText, which has exactly 68 entries for these 68 members.
        /// </summary>
        Unknown,                             // 不明なエラー
        NotClearedCondition,                 // 開放条件を満たしていない
        QuestFinished,                       // クエストの公開終了
        DungeonEntryFail,                    // ダンジョンの探索開始に失敗
        DungeonQuestFail,                    // ダンジョンの探索に失敗
        DramaResultFail,                     // ドラマシナリオ送信に失敗
        FriendMyID,                          // フレンド申請の時、自分の検索はできない
        FriendLimitSearch,                   // フレンドサーチで人数上限
        FriendLimitNotify,                   // フレンドサーチで自分の人数上限
        FriendNotFound,                      // フレンドサーチで該当ユーザーなし

        /// <summary>
        /// FriendMultipleOffer is the only Error text with the [__TEXT__] marker. Fetch it with
        /// GetErrorMsg(Error, string) to fill in the name, because Get leaves the marker visible.
        /// </summary>
        FriendMultipleOffer,                 // 同一ユーザーへの複数オファー不可
        FriendOfferToFriend,                 // フレンド登録済みのユーザー
        FriendTargetLimitOffer,              // オファー先の人数上限
        FriendTargetLimit,                   // フレンド対象人数上限
        FriendRegisterFail,                  // フレンド登録に失敗

        QuizEntryFail,                       // クイズ取得に失敗
        QuizResultFail,                      // クイズリザルト送信に失敗

        LotteryListFail,                     // ガチャリスト取得に失敗
        LotteryPlayFail,                     // ガチャ実行に失敗

        PresentGetFail,                      // プレゼントリスト取得に失敗
        PresentRecvFail,                     // プレゼント受取に失敗
        /// <summary>
        /// All three present failures have texts ending in a trailing newline and no format slots.
        /// </summary>
        PresentRecvFailOverOwnLimit,		 // プレゼント受取にて持ち数上限になった

        RaidGetFail,                         // 襲来取得に失敗
        RaidEntryFailRaidFinished,			 // 開けけよとした襲来は既に終了している。
        /// <summary>
        /// This text begins with a {0} slot naming what is no longer running, which the caller
        /// fills with string.Format; the Unknown variant that follows has no slot.
        /// </summary>
        EventEntryFailEventFinished,		 // 行おうとしたイベントは既に終了している。	
        EventEntryFailUnknownEventFinished,  // 行おうとしたイベントがわからなかったため失敗

        QuestReset,                          // イベントデータ不正

        SearchLackofTicket,                  // Searchに失敗

        /// <summary>
        /// ShopCheckFail through ShimatoraTimeFail have plain texts with no slots, so Get's result
        /// can be shown directly.
        /// </summary>
        ShopCheckFail,						 // ショップ情報の取得に失敗
        ShimatoraCheckFail,                  // シマトラ情報の取得に失敗
        ShimatoraCommonFail,                 // シマトラで一般的なエラー
        ShimatoraTimeFail,                   // シマトラで期限切れ

        MissionRewardFail,                   // ミッション報酬の取得に失敗

        /// <summary>
        /// This text takes the maximum name length in {0}.
        /// </summary>
        OptionInvalidName,                   // プレイヤー名として使用できない文字列が入力された
        OptionGetDramaFail,                  // ドラマ設定に失敗

        /// <summary>
        /// The four recover failures have plain texts without slots; OptionRecoverAPFailFullAP is
        /// the case where AP is already at its maximum.
        /// </summary>
        OptionRecoverAPFailCmn,              // AP回復の共通エラー
        OptionRecoverAPFailFullAP,           // AP回復でAPが既に全開
        OptionRecoverTicketFailCmn,          // TICKET回復の共通エラー
        OptionRecoverSkipFailCmn,            // 襲来スキップ回復の共通エラー

        /// <summary>
        /// From PartySetFailed through WeaponSellFailed, and also GBBattleLifeRecoverFailed and
        /// PotentialReleaseFailed, each text already ends with an (Err:{0}) slot. Callers fill that
        /// slot themselves with string.Format.
        /// </summary>
        PartySetFailed,                      // パーティー設定に失敗
        PartyCardComposeFailed,              // カード合成に失敗
        PartyCardSellFailed,                 // カード売却に失敗
        PartyWeaponChangeFailed,             // 武器の変更に失敗
        PartyGetDramaFailed,                 // ドラマデータ取得に失敗
        PartyCardLockFailed,                 // ロック設定に失敗

        WeaponMakeFailed,                    // 武器製作に失敗
        WeaponRecycleFailed,                 // 武器再錬成に失敗
        WeaponEquipFailed,                   // 武器セットに失敗
        WeaponChangeFailed,                  // メイン武器変更に失敗
        WeaponLockFailed,                    // 武器ロック設定に失敗
        WeaponSellFailed,                    // 武器売却に失敗

        /// <summary>
        /// Most GB battle texts embed a fixed code in parentheses rather than a slot, so they need
        /// no formatting; in this group only GBBattleLifeRecoverFailed has {0}.
        /// </summary>
        GBBattleRegulationError,             // 规则不适用
        GBBattleGeneralError,                // 通用错误
        GBBattleEventFinishedError,          // 活动已结束
        GBBattleNoTicketError,               // 骰子卷数量不足
        GBBattleNoDiceError,                 // 骰子数量不足
        GBBattleConditionError,              // 开放条件不足
        GBBattleNoUserDataError,             // 用户没有在这个活动里面
        GBBattleInvalidHeroCardError,        // 英雄卡为无效值
        GBBattleCostOverError,               // 超过费用上限
        GBBattleEntryFailed,                 // 进入活动大厅失败
        GBBattleNoPartyIndexError,           // 没有队伍编号
        GBBattleUnexpectedEntryError,        // 非法方格（有人同时对这个方格掷骰子）
        GBBattleNoMasterDataError,           // 没有MST数据
        GBBattleOutOfTermError,              // 活动终止
        GBBattleNoLeaderError,               // 没有领袖
        GBBattleLifeRecoverFailed,           // 生命值恢复失败
        /// <summary>
        /// PotentialReleaseFailed is last, so its value, 67, is ErrorText's highest valid index. A
        /// member added after it needs its text appended at the end of ErrorText.
        /// </summary>
        PotentialReleaseFailed,              // ポテンシャル覚醒に失敗
    };

    // 基本的に「お知らせ」と付く表記は全GameInfoで統一する
    public enum GameInfo
    {
        /// <summary>
        /// GameInfo values index GameInfoText the same way. The 55 members and 55 entries line up,
        /// with the button labels Yes, No and OK at 0 to 2.
        /// </summary>
        Yes,                                 // ｛はい｝
        No,                                  // ｛いいえ｝
        OK,
        ToCompose,                           // 合成へ
        ToSell,                              // 売却へ
        ToShop,                              // ショップへ

        LotteryEnd,                          // 全てのカードを引いた
        LotteryLackofECubeAndBuy,            // ガチャを引くためのEキューブが足りない

        LotteryConfirmEmptyBox,              // ガチャの引こうとしているBOXのアイテムが無い状態
        /// <summary>
        /// This text shows a {0} detail inside parentheses, filled by the caller.
        /// </summary>
        LotteryInvalidWebViewReq,               // 不正なWebView起動リクエスト

        PresentNoPresentExceptCard,          // カード以外のプレゼントがない

        PresentNoPresent,                    // プレゼントなし

        ShopWarningLimitOwnReve,             // レブナント上限
        /// <summary>
        /// This entry and ShopWarningLackofECubeWeapon concatenate the integer 10 into the string
        /// when the array is built. The number shown is therefore fixed text, not a slot, and
        /// changing it means editing the array.
        /// </summary>
        ShopWarningLackofECubeReve,          // レブナント所持枠拡張用のEキューブが足りない
        ShopWarningLimitOwnWeapon,           // 武器上限
        ShopWarningLackofECubeWeapon,        // 武器所持枠拡張用のEキューブが足りない
        ShopWarningLackofECubeGoods,         // シマトラ購入に必要なEキューブが足りない

        ShopGetChainDriver,                  // チェインドライバー獲得！
        ShopChainDriverNewStory,             // ｛？？？｝で新しい絆クエストが解放された

        /// <summary>
        /// The four Party texts are the same confirmation prompt and differ only in the
        /// parenthesized reason; none has a slot.
        /// </summary>
        PartyLeaderNotExists,                // メンバーが足りない
        PartyLonelyCharaExists,              // キャラがボッチ
        PartySameRevenantSet,                // 同名レブナント存在
        PartyCostOver,                       // コストがオーバー

        RaidEventHolding,					 // 襲来開催中の為鍵の使用不可
        RaidEventFinished,					 // 襲来は既に終了した
        EventFinished,						 // イベントは既に終了した
        NoEvent,							 // イベントにアグレッシブ無効
        RaidNonSkipTicket,					 // スキップチケットが無い
        RaidMinRank,						 // スキップ出来るランクじゃない
        RaidMinGrow,						 // スキップ出来る連戦勝利数じゃない

        /// <summary>
        /// The Over variants ask about raising capacity in the shop, and the Limit variants ask
        /// about composing or selling; none of the four texts has a slot.
        /// </summary>
        QuestCardOver,                       // 遊んでいる最中にレブナント上限になった
        QuestCardLimit,                      // そのまま遊ぶとレブナント上限になる
        QuestWeaponOver,                     // 遊んでいる最中に武器上限になった
        QuestWeaponLimit,                    // そのまま遊ぶと武器上限になる
        QuestLackofMaxAP,                    // 最大APを超えたクエストに挑戦できない

        /// <summary>
        /// ItemUseYes and ItemUseNo hold short button labels rather than full messages.
        /// </summary>
        ItemUseYes,                          // まだ使ってません
        ItemUseNo,                           // 本当にやめるか

        /// <summary>
        /// This text uses {0} twice and {1} once, so string.Format needs at least two arguments.
        /// </summary>
        MainStoryOpen,                       // メインストーリーで新たな発生があります

        /// <summary>
        /// This text takes the amount of AP returned in {0}.
        /// </summary>
        BattleLoseCureAP,                    // 負けたので何か

        ECubeExplanation,                    // Eキューブの説明

        /// <summary>
        /// This text needs four arguments, {0} to {3}, and splices NGUIFontColorTag.green in front
        /// of three of them. The recovery texts after it each take three arguments, {0} to {2}.
        /// </summary>
        QuestValidationConfirmItemUse,       // ｛使う｝

        QuestValidationRecoverAP,            // ｛回復する｝

        RecoverTicket,						 // ｛回復する｝
        RecoverSkip,						 // ｛回復する｝

        /// <summary>
        /// This text switches to NGUIFontColorTag.red for its second line.
        /// </summary>
        ChainStoryConfirmDrama,              // ドラマ再生？

        /// <summary>
        /// The GB party texts and GBBattleNoRecoverItem are plain, with no slots.
        /// </summary>
        GBPartyRevenantEmpty,                // 全てのリライターにレブナントをセットしない
        GBPartyRewriterEmpty,                // 全てのレブナントにリライターをセットしない
        GBPartyInvalidRevenant,              // 使用不可なレブナントがセットされている
        GBPartyDeadRevenant,                 // 参加不可能なレブナント

        GBBattleNoRecoverItem,               // GB復活不可キャラが出た

        RaidBookSoonNoBanner,                // 告知：HOME画面に戻る（バナーが無い、まだ挑戦可能）
        RaidBookBeginnerNoBanner,            // 告知：とりあえずチュートリアルは見て下さい
        RaidBookScheduleOut,                 // 告知：開催が終了したので、襲来画面に戻ります。

        QuestResetAfterDayProceed,           // 翌日に持ち越した為、初期化した

        /// <summary>
        /// AdditionalPresent has value 54, the last index of GameInfoText. A new member goes after
        /// it, with its text appended at the end of the array.
        /// </summary>
        AdditionalPresent,                   // 追加パック：プレゼントBOXへ送りました
    };

    // ｛｝で囲っている部分は、コードで置き換える手間を考えると、GameInfoに入れておくのが良い
    public enum SystemInfo
    {
        /// <summary> [マスターデータ更新] ｛ゲームデータの更新があります\n更新のため、一度ゲームを終了します\n\nタイトル画面から、ゲームを再開してください｝ </summary>
        NeedMasterUpdate,

        /// <summary> [アプリ更新] ｛アプリが更新されています。\n[REPLACE_00]でバージョンアップしてください。｝ </summary>
        NeedAppUpdate
    };

    /// <summary>
    /// Indexed by (int)Error. The member name in the block comment before each entry is only a
    /// label; position alone decides which text a member gets. Inserting or removing an entry
    /// shifts every later lookup, so a member would then show its neighbour's text.
    /// </summary>
    static readonly string[] ErrorText = {
        /*Unknown*/								            "通信に失敗しました",						// 不明なエラー
        /*NotClearedCondition*/                             "開放条件を満たしてません",                 // 開放条件を満たしていない
        /*QuestFinished*/							        "このイベントは終了しています",				// クエスト
        /*DungeonEntryFail*/                                "探索開始に失敗しました",                   // ダンジョンの探索開始に失敗
        /*DungeonQuestFail*/                                "探索に失敗しました",						// ダンジョンの探索に失敗
        /*DramaResultFail*/                                 "リザルトの送信に失敗しました",             // ドラマシナリオ送信に失敗

        /*FriendMyID*/                                      "自分自身を検索することはできません。",     // フレンド申請の時、自分の検索はできない
        /*FriendLimitSearch*/                               "フレンド人数が上限に達しているため、\nフレンド申請をおこなえません。",      // フレンドサーチで人数上限
        /*FriendLimitNotify*/                               "フレンド人数が上限に達しているため、\nこれ以上フレンド登録することができません。",        // フレンドサーチで自分の人数上限
        /*FriendNotFound*/                                  "該当するプレイヤーが\n見つかりませんでした。",         // フレンドサーチで該当ユーザーなし
        /*FriendMultipleOffer*/                             "既に[__TEXT__]さんに申請中です",                           // 同一ユーザーへの複数オファー不可
        /*FriendOfferToFriend*/                             "既にフレンド登録済みのユーザーです",                       // フレンド登録済みのユーザー
        /*FriendTargetLimitOffer*/                          "相手のフレンド通知数が上限に達しているため、\nフレンド申請をおこなえません。",       // オファー先の人数上限
        /*FriendTargetLimit*/                               "相手のフレンド人数が上限に達しているため、\nフレンド登録することができません。",       // フレンド対象人数上限
        /*FriendRegisterFail*/                              "フレンド申請に失敗しました",                               // フレンド登録に失敗

        /*QuizEntryFail*/						            "クイズの取得に失敗しました",				// クイズ取得に失敗
        /*QuizResultFail*/						            "クイズ結果の送信に失敗しました",			// クイズリザルトの送信に失敗

        /*LotteryListFail*/						            "ガチャの取得に失敗しました",				// ガチャリスト取得に失敗
        /*LotteryPlayFail*/						            "ガチャの通信に失敗しました",				// ガチャ実行に失敗

        /*PresentGetFail*/						            "プレゼントリストが取得できませんでした。\n元の画面に戻ります。\n",		// プレゼントリスト取得に失敗
        /*PresentRecvFail*/						            "エラーが発生したため、\nプレゼントが受け取れませんでした。\n",   // プレゼント受取に失敗
        /*PresentRecvFailOverOwnLimit*/						"所持数が上限に達しているため、\n受け取ることができません。\n",   // プレゼント受取に失敗

        /*RaidGetFail*/						                "襲来の取得に失敗しました",                 // 襲来取得に失敗
        /*RaidEntryFailRaidFinished*/						"この襲来は現在開催されていません。\n襲来画面に戻ります",  // 開けようとした襲来は既に終了している。
        /*EventEntryFailEventFinished*/                     "{0}は現在行われておりません。\nタイムドライブ画面に戻ります", //　行おうとしたイベントは既に終了している。
        /*EventEntryFailUnknownEventFinished*/				"行おうとしたイベントは現在行われておりません。\nタイムドライブ画面に戻ります", // 襲来イベント開始にて行おうとした襲来が不明

        /*QuestReset*/						                "データが更新されました。\nTIMEDRIVE画面に戻ります。", // 襲来がおかしい

        /*SearchLackofTicket*/						        "TICKETが足りません",   // 探索コマンド実行に必要なチケットが足りません

        /*ShopCheckFail*/							        "ショップの取得に失敗しました",					// ショップ情報の取得に失敗
        /*ShimatoraCheckFail*/							    "シマトラショップの取得に失敗しました",				// シマトラ情報の取得に失敗
        /*ShimatoraCommonFail*/							    "エラーが発生しました",	// シマトラで一般的なエラー
        /*ShimatoraTimeFail*/							    "販売期間外のため、\n購入できません。",	// シマトラで期限切れ
        /*MissionRewardFail*/							    "ミッション報酬の取得に失敗しました",				// ミッション報酬の取得に失敗

        /*OptionInvalidName*/							    "入力された名前は、使用できません。\n※名前は最大{0}文字です。絵文字や\n特殊な文字は、使用できません。",                // プレイヤー名として使用できない文字列が入力された
        /*OptionGetDramaFail*/					            "ネットワークエラー[-]\nドラマデータの取得に失敗しました。\n再度設定してください。",     // ドラマ設定に失敗

        /*OptionRecoverAPFailCmn*/				            "アイテムが使用出来なかったため、\nAPの回復ができませんでした。\n\nもう一度選択してください。",
        /*OptionRecoverAPFailFullAP*/			            "すでにAPがMAXのため、\nアイテムの使用は出来ません。",
        /*OptionRecoverTicketFailCmn*/			            "アイテムが使用出来なかったため、\nTICKETの回復ができませんでした。\n\nもう一度選択してください。",
        /*OptionRecoverSkipFailCmn*/			            "アイテムが使用出来なかったため、\n襲来スキップの回復ができませんでした。\n\nもう一度選択してください。",

        /*PartySetFailed*/						            "[D61900]ネットワークエラー[-]\nパーティの設定に失敗しました。\n再度設定してください。\n(Err:{0})",
        /*PartyCardComposeFailed*/				            "[D61900]ネットワークエラー[-]\n合成に失敗しました。\n再度設定してください。\n(Err:{0})",
        /*PartyCardSellFailed*/					            "[D61900]ネットワークエラー[-]\n売却に失敗しました。\n再度設定してください。\n(Err:{0})",
        /*PartyWeaponChangeFailed*/				            "[D61900]ネットワークエラー[-]\nメイン武器の設定に失敗しました。\n再度設定してください。\n(Err:{0})",
        /*PartyGetDramaFailed*/					            "[D61900]ネットワークエラー[-]\nドラマデータの取得に失敗しました。\n再度設定してください。\n(Err:{0})",
        /*PartyCardLockFailed*/					            "[D61900]ネットワークエラー[-]\nロック状態の設定に失敗しました。\n再度設定してください。\n(Err:{0})",

        /*WeaponMakeFailed*/					            "[D61900]ネットワークエラー[-]\n武器の製作に失敗しました。\n再度設定してください。\n(Err:{0})",
        /*WeaponRecycleFailed*/					            "[D61900]ネットワークエラー[-]\n武器の再製作に失敗しました。\n再度設定してください。\n(Err:{0})",
        /*WeaponEquipFailed*/					            "[D61900]ネットワークエラー[-]\n武器のセットに失敗しました。\n再度設定してください。\n(Err:{0})",
        /*WeaponChangeFailed*/					            "[D61900]ネットワークエラー[-]\nメイン武器の設定に失敗しました。\n再度設定してください。\n(Err:{0})",
        /*WeaponLockFailed*/					            "[D61900]ネットワークエラー[-]\n武器のロック状態の設定に失敗しました。\n再度設定してください。\n(Err:{0})",
        /*WeaponSellFailed*/					            "[D61900]ネットワークエラー[-]\n武器の売却に失敗しました。\n再度設定してください。\n(Err:{0})",

        /*GBBattleRegulationError*/                         "イベントに参加できないレブナントが\n含まれています\n参加条件を確認してください。",
        /*GBBattleGeneralError*/                            "[D61900]ネットワークエラー[-]\nERROR(3701)。",
        /*GBBattleEventFinishedError*/                      "大決戦クエスト期間が終了しました。",
        /*GBBattleNoTicketError*/                           "大決戦チケットが足りません。\nチケットはイベント期間中毎日配布されます。",
        /*GBBattleNoDiceError*/                             "残り回数が0になりました。\n大決戦を終了します。",
        /*GBBattleConditionError*/                          "[D61900]ネットワークエラー[-]\nイベントの参加条件を満たしていません(3706)。",
        /*GBBattleNoUserDataError*/                         "[D61900]ネットワークエラー[-]\nプレイデータが存在しません(3707)。",
        /*GBBattleInvalidHeroCardError*/                    "[D61900]ネットワークエラー[-]\n重複したレブナントが存在します(3708)。",
        /*GBBattleCostOverError*/                           "[D61900]ネットワークエラー[-]\nパーティがコストオーバーしています(3709)。",
        /*GBBattleEntryFailed*/                             "[D61900]ネットワークエラー[-]\n大決戦のバトルに参加できません。\n再度パーティを設定してください。",
        /*GBBattleNoPartyIndexError*/                       "[D61900]ネットワークエラー[-]\nパーティーデータが存在しません(3711)。",
        /*GBBattleUnexpectedEntryError*/                    "[D61900]ネットワークエラー[-]\n不正なマスに停止しました(3712)。",
        /*GBBattleNoMasterDataError*/                       "[D61900]ネットワークエラー[-]\nマスターデータが存在しません(-4401)。",
        /*GBBattleOutOfTermError*/                          "大決戦期間が終了しました。\n報酬を受け取ることができます。",
        /*GBBattleNoLeaderError*/                           "パーティにリーダーが設定されていません。",
        /*GBBattleLifeRecoverFailed*/                       "[D61900]ネットワークエラー[-]\nライフの回復に失敗しました。\n再度設定してください。\n(Err:{0})",
        /*PotentialReleaseFailed*/                          "[D61900]ネットワークエラー[-]\n潜在アビリティの強化に失敗しました。\n再度設定してください。\n(Err:{0})",
    };

    /// <summary>
    /// Indexed by (int)GameInfo. Entries built with + are concatenated when the array is
    /// initialized, so the NGUIFontColorTag values and the literal 10 become fixed parts of those
    /// texts.
    /// </summary>
    static readonly string[] GameInfoText = {
        /*Yes*/                                             "はい",
        /*No*/                                              "いいえ",
        /*OK*/                                              "OK",
        /*ToCompose*/                                       "合成へ",
        /*ToSell*/                                          "売却へ",
        /*ToShop*/                                          "ショップ",

        /*LotteryEnd*/						                "当ガチャはすでに終了しています。\n[FF0000]※Eキューブの消費はされていません。[-]",			
        /*LotteryLackofECubeAndBuy*/			            "Eキューブが足りません。\n購入しますか？",			
        /*LotteryConfirmEmptyBox*/				            "全てのレブナントを引きました。\n\n最初から引き直したい場合は、\nリセットボタンを押してください。",
        /*LotteryInvalidWebViewReq*/			            "無効なガチャリクエストです\n({0})",			

        /*PresentNoPresentExceptCard*/			            "レブナント以外のプレゼントはありません。",		

        /*PresentNoPresent*/					            "プレゼントはありません。\n元の画面に戻ります",				

        /*ShopWarningLimitOwnReve*/				            "これ以上、レブナント所持枠を\n拡張することはできません。",
        /*ShopWarningLackofECubeReve*/			            "レブナント所持枠の拡張には、\nEキューブが" + 10 + "個必要です。",
        /*ShopWarningLimitOwnWeapon*/			            "これ以上、武器所持枠を\n拡張することはできません。",
        /*ShopWarningLackofECubeWeapon*/		            "武器所持枠の拡張には、\nEキューブが" + 10 + "個必要です。",
        /*ShopWarningLackofECubeGoods*/			            "Eキューブが足りません。",

        /*ShopGetChainDriver*/					            "チェインドライバーを獲得しました！",
        /*ShopChainDriverNewStory*/				            "？？？で新たな絆クエストが\n解放されました。",

        /*PartyLeaderNotExists*/				            "パーティ編成が不完全です。\n(リーダーが設定されていません)\n\n[ff0000]このまま終了すると、\n変更内容はすべてキャンセルされます。[-]\n\nパーティ編成を終了しますか？[-]",
        /*PartyLonelyCharaExists*/				            "パーティ編成が不完全です。\n(レブナントが設定されていません)\n\n[ff0000]このまま終了すると、\n変更内容はすべてキャンセルされます。[-]\n\nパーティ編成を終了しますか？[-]",
        /*PartySameRevenantSet*/				            "パーティ編成が不完全です。\n(同名レブナントが設定されています)\n\n[ff0000]このまま終了すると、\n変更内容はすべてキャンセルされます。[-]\n\nパーティ編成を終了しますか？[-]",
        /*PartyCostOver*/						            "パーティ編成が不完全です。\n(コストがオーバーしています)\n\n[ff0000]このまま終了すると、\n変更内容はすべてキャンセルされます。[-]\n\nパーティ編成を終了しますか？[-]",

        /*RaidEventHolding*/					            "現在、スケジュール期間内のため、\n襲来キーは使用できません。",
        /*RaidEventFinished*/					            "現在、この襲来は開催されていません。\n襲来画面に戻ります。",
        /*EventFinished*/					                "このイベントは現在行われておりません。\nタイムドライブ画面に戻ります",
        /*NoEvent*/							                "開催中のイベントはありません。\nタイムドライブ画面に戻ります",
        /*RaidNonSkipTicket*/					            "スキップチケットを所持していないため、\nバトルをスキップできません。",
        /*RaidMinRank*/						                "このクエストをSランクでクリアしていません。\nスキップチケットはSランクを取得したことがある\nクエストにのみ使用することができます。",				
        /*RaidMinGrow*/						                "この勝利数でSランクを取得したことがありません。\n連戦バトルでは、Sランクでクリアした勝利数まで\nスキップチケットを使用することができます。",

        /*QuestCardOver*/						            "レブナントの所持上限を超えているため、プレイできません。\nショップで、所持上限を開放しますか？",	
        /*QuestCardLimit*/						            "レブナントの所持上限を超えているため、プレイできません。\n合成か売却をおこないますか？",
        /*QuestWeaponOver*/						            "武器の所持上限を超えているため、プレイできません。\nショップで、所持上限を開放しますか？",	
        /*QuestWeaponLimit*/					            "武器の所持上限を超えているため、プレイできません。\n武器を売却しますか？",					
        /*QuestLackofMaxAP*/					            "最大APを超えたクエストには挑戦できません",					
        /*ItemUseYes*/							            "使う！",
        /*ItemUseNo*/							            "やめる",

        /*MainStoryOpen*/						            "[00ff33]{0}[-]の[00ff33]{1}[-]で\nメインストーリーが発生しています。\n[00ff33]{0}[-]へ行きますか？",

        /*BattleLoseCureAP*/					            "勝利できなかったため\nAPが{0}戻りました",		

        /*ECubeExplanation*/					            "APを回復したり、\nガチャを引くことのできるゲーム内通貨です",

        /*QuestValidationConfirmItemUse*/		            NGUIFontColorTag.green + "{0}[-]を" + NGUIFontColorTag.green + "{1}個[-]使って\nAPを" + NGUIFontColorTag.green + "{2}[-]回復しますか？\n（現在の所持数：{3}個）",
        /*QuestValidationRecoverAP*/			            "APを" + NGUIFontColorTag.green + "{0}[-]回復しました。\n（現在のAP：{1}/{2}）",

        /*RecoverTicket*/			                        "TICKETを" + NGUIFontColorTag.green + "{0}[-]回復しました。\n（現在のTICKET：{1}/{2}）",
        /*RecoverSkip*/			                            "襲来スキップを" + NGUIFontColorTag.green + "{0}[-]回復しました。\n（現在の襲来スキップ：{1}/{2}）",

        /*ChainStoryConfirmDrama*/				            "ストーリーを再生しますか？\n" + NGUIFontColorTag.red + "このクエストはバトルを行いません。",

        /*GBPartyRevenantEmpty*/				            "レブナントがセットされていない\nリライターがいます\n全てのリライターにレブナントを\nセットしてください",
        /*GBPartyRewriterEmpty*/				            "リライターがセットされていない\nレブナントがいます\n全てのレブナントにリライターを\nセットしてください",
        /*GBPartyInvalidRevenant*/				            "使用できないレブナントがセットされています\n使用可能なレブナントをセットしてください",
        /*GBPartyDeadRevenant*/					            "参加可能なレブナントをセットしてください",
        /*GBBattleNoRecoverItem*/				            "復活アイテムを所持していません。",

        /*RaidBookSoonNoBanner*/				            "現在、襲来は開催されておりません。\nすべての「襲来」をご確認ください。",
        /*RaidBookBeginnerNoBanner*/			            "現在、該当の襲来が開催されておりません。\n本日/近日開催の「襲来」をご確認ください。",
        /*RaidBookScheduleOut*/					            "現在、襲来は行われていません。\nHOME画面に戻ります。",
        /*QuestResetAfterDayProceed*/			            "データが更新されました",

        // 追加パック
        /*AdditionalPresent*/				                "以下をプレゼントBOXに送りました\n",
    };

    /// <summary>
    /// Indexed by (int)SystemInfo, so NeedMasterUpdate is 0 and NeedAppUpdate is 1. No method in
    /// this class replaces the [REPLACE_00] marker in the second text, so Get returns it unchanged.
    /// </summary>
    static readonly string[] SystemInfoText = {
        /*NeedMasterUpdate*/                                "ゲームデータの更新があります\n更新のため、一度ゲームを終了します\n\nタイトル画面から、ゲームを再開してください",
        /*NeedAppUpdate*/                                     "アプリが更新されています。\n[REPLACE_00]でバージョンアップしてください。",
    };


    //
    // 取得
    //

    public static string Get(Error error)
    {
        // A value outside 0 to 67, such as one cast from an unrelated int, throws
        // IndexOutOfRangeException; there is no fallback to Unknown.
        return ErrorText[(int)error];
    }

    /// <summary>
    /// レスポンスからエラー表記を取得する
    /// </summary>
    public static string GetErrorCodeMsg(DP_RESULT res)
    {
        // Only the integer value of res is shown: a result whose value is 3 gives (Err:3). No
        // Error text is included.
        string msg = string.Format("(Err:{0})", (int)res);
        return msg;
    }

    /// <summary>
    /// レスポンスからエラー表記を含めたメッセージを取得する
    /// </summary>
    public static string GetErrorMsg(Error error, DP_RESULT res)
    {
        // Appends the code on its own line. For Error.Unknown and a result of value 3, the output
        // is the Unknown text, a newline, then (Err:3).
        string msg = string.Format("{0}\n(Err:{1})", ErrorText[(int)error], (int)res);
        return msg;
    }

    /// <summary>
    /// ErrorText のテキスト内、[__TEXT__] に text を代入して返す
    /// </summary>
    public static string GetErrorMsg(Error error, string text)
    {
        // Formatting with a lone {0} just yields the stored text, and Replace then swaps every
        // [__TEXT__] for text. Texts without the marker come back unchanged, and a null text
        // removes the marker.
        return string.Format("{0}", ErrorText[(int)error]).Replace("[__TEXT__]", text);
    }

    public static string Get(GameInfo info)
    {
        // Same lookup as Get(Error) but against GameInfoText; valid values are 0 to 54, and any
        // other value throws IndexOutOfRangeException.
        return GameInfoText[(int)info];
    }

    public static string Get(SystemInfo info)
    {
        // Valid values are 0 and 1; anything else throws IndexOutOfRangeException.
        return SystemInfoText[(int)info];
    }
}
