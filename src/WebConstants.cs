// 外部サイトURLの定数.
public static class WebConstants
{
    // 外部サイトのURL一覧.
    public enum URL
    {
        Info = 0,             // お知らせ.
        EventIndexRevenant = 1,              // レイドイベント.
        EventSchedule = 2,              // イベントスケジュール.
        GreatBattle = 3,              // 魔神祭.
        GreatBattleReward = 4,              // 魔神祭トークンガチャ
        Help = 5,              // 最新情報.
        SupportArticle = 6,              // よくある質問.
        SupportCubeInfo = 7,              // 六角研究室とは.
        News = 8,
        Contact = 9,              // お問い合わせ.
        Agreement = 10,             // 注意事項.
        Credit = 11,             // クレジット.
        License = 12,             // OSSライセンス表記.
        MonthlyBillingItem = 13,             // 商品一覧ページへ.
        MonthlyBillingInfo = 14,             // 課金情報ページへ.
        RevenantInfo = 15,             // 使い方説明.
        /// <summary>
        /// Each value is the index into s_urlArr, so the enum order and the array order must match.
        /// </summary>
        UserInfo = 16,             // プロフィールのURL
    };

    // URL一覧.
    static readonly string[] s_urlArr =
    {
        "web/info/",                // お知らせ.
        "web/event/raid_index",     // レイドイベント.
        "web/event/schedule",       // イベントスケジュール.
        "web/event/greatbattle_index",  // 魔神祭.
        "web/event/greatbattle_token_reward",  // 魔神祭トークンガチャ
        "web/help/",                // 最新情報.
        "web/support/article",      // よくある質問
        "web/support/cube_info",    // 六角研究室とは.
        "web/info/",                // ニュースフィード.
        "web/support/faq",             // お問い合わせ.
        "web/support/article",          // はじめにお読み下さい
        "web/support/credit",           // クレジット.
        "web/support/license",              // OSSライセンス表記.
        "web/shop/purchase_top",   // 商品一覧ページへ.
        "web/user/purchase_info",   // 課金情報ページへ.
        "web/info/revenant_info?cid=",  // 使い方説明.
        "web/user/info"             // プロフィール.
    };

    /// <summary>
    /// Returns a relative path; an index outside the array throws.
    /// </summary>
    public static string GetURLStr( URL e )
    {
        return s_urlArr[ ( int )e ];
    }
}
