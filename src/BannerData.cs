// 本クラスをモデルとして箱庭で定義したクラスを生成する

using UnityEngine;

public enum BannerTarget
{
    /// <summary>
    /// Both is 3, the bitwise OR of iOS 1 and Android 2.
    /// </summary>
    iOS = 1,			// 対象OS	：iOSのみ
    Android = 2,		// 対象OS	：Androidのみ
    Both = 3,			// 対象OS	：両OS

}

public enum BadgeType
{
	None,					// 表示無し
	Limited,                // 期間限定
	Sale					// セール対象
}

public enum BannerType
{
	StartDash,
	Beginner,
	EventStory,
	GachaPickup,
	Gacha,
	GrandBattle,
	SeasonStory,
	ChainStory,
	InfoApp,
	Main,
	Raid,
	Subjugation,
	JUMP_SCENE,
	Max,
}
