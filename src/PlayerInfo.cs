/*
 * Holds the client's copy of one player's state: profile counters, stamina and map points,
 * characters, cards, weapons, materials, cores, fragments, item counts, the currency cube, monthly
 * pass history and the deck. It answers lookups against that state. Most lookups are linear scans
 * matched by master ID or by the per-instance idx, and they return null, 0 or -1 when nothing
 * matches. Stamina, the status boost and the monthly pass are recomputed on each read from
 * DataManager.getServerTime(). Item counts sit in a private array indexed by the position of a
 * code within the ItemCode enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PlayerInfo
{
	/// <summary>
	/// Searched by item_id in GetUserFragment. DeepCopy fills the copy with each entry's own
	/// DeepCopy result.
	/// </summary>
	public System.Collections.Generic.List<RaidUserFragmentInfo> userFragmentInfoList = new System.Collections.Generic.List<RaidUserFragmentInfo>();
	/// <summary>
	/// Searched by ID in GetOwnedCoreData and GetOwnedCoreNum. Null entries are skipped there, and
	/// a missing core yields null or 0.
	/// </summary>
	public System.Collections.Generic.List<CoreData> core = new System.Collections.Generic.List<CoreData>();
	/// <summary>
	/// Read by IsOwnedCard and GetOwnedCard through each entry's ID property. Entries are matched
	/// only on the values that OwnedCard.update() has moved into ID.
	/// </summary>
	public System.Collections.Generic.List<OwnedCard> ownedCard = new System.Collections.Generic.List<OwnedCard>();

	// ユーザ情報

	public string name;
	public string heroName;
	public long open_id;
	public int lv;
	public int exp;
	public int disp_exp;
	public int next_exp;
	public int friendCnt;
	public int friendMax;
	public int staminaMax;
	/// <summary>
	/// Server time at or after which staminaNow reports staminaMax. staminaFillTime subtracts the
	/// current server time from it.
	/// </summary>
	public int stmRefillTime;
	/// <summary>
	/// Added unchanged on top of the computed value in staminaNow, so the result can exceed
	/// staminaMax.
	/// </summary>
	public int overflow_stamina;    // 最大値を超えて所持しているスタミナ
	public int searchMax;
	public int searchPt;            // 地図踏破回数
	public int create_time;
	public int skipMax;
	public int skipPt;
	public int costMax;
	public int cardMax;

	public int tutorial;
	public int extra_tutorial;          // チュートリアルの進行状況(追加任務用)
	public int startsale_expire;        // 初回セール売り出し終了時間

	public int abilityCount;							// 必殺技付け替え可能残り回数
	public long abilityTimeLimit;                       // 必殺技つけかえ制限の時間. 0 の場合は初期状態.

	public CharaInfo[] chara;
	public CharaGrowthInfo[] charaGrowth;
	public CardInfo[] card;
	public WeaponInfo[] weapon;
	public int weaponMax;
	public WeaponMaterialInfo[] weaponMaterial;
	public WeaponRecipeInfo weaponRecipe;
	public OwnedWeaponData[] ownedWeapon;
	public ECubeData eCube;

	/// <summary>
	/// One count per element returned by Enum.GetValues(typeof(ItemCode)). It is indexed by that
	/// element's position, which ItemCodeToNum finds, not by the enum's numeric value.
	/// </summary>
	int[] item;

	/// <summary>
	/// Counters for the debug Add methods. Each is incremented before use, so the first added entry
	/// gets idx 1. DeepCopy carries over only cardIdx, so a copy's charaIdx and weaponIdx restart
	/// at 0.
	/// </summary>
	long charaIdx = 0;
	long cardIdx = 0;
	long weaponIdx = 0;

	// campaign flags.
	public int campaign;
	public int presentCnt;
	public int loginTotal;
	public int clientFlag;
	public int optionFlag;

	public CharaResultInfo reinforceResult;     // リインフォース処理返却値
	public StatueExpUp exp_up;                  // ステータス上昇量アップ効果
	public PresentInfo[] presentList;
	public CardProgress[] cardProgress;         // カードの図書館進捗
	public PartyDeck deck = null;                          // デッキ編成

	public int year;                            // サーバから取得したユーザデータの年
	public int month;                            // サーバから取得したユーザデータの月

	// 課金情報.
	public MonthlyPurchaseHistory[]	monthlyPurchase;

	/// <summary>
	/// Leaves card, chara, weapon and the other arrays null until assigned, creates an empty deck,
	/// and sizes the item array. next_exp starts at 10000.
	/// </summary>
	public PlayerInfo()
	{
		name = string.Empty;
		lv = 0;
		exp = 0;
		disp_exp = 0;
		next_exp = 10000;
		friendMax = 0;
		staminaMax = 0;
		searchMax = 0;
		skipMax = 0;
		costMax = 0;
		cardMax = 0;
		deck = new PartyDeck();

		// The array length must match the ItemCode element count, or ItemCodeToNum could return a
		// position past the end of the array.
		item = new int[System.Enum.GetValues(typeof(ItemCode)).Length];

		ownedCard.Clear();
		year = 0;
		month = 0;
	}

	// ステータスアップ効果の有効期限
	public int StatueAffectTime {
		// Unlike onStatueAffect, this property and StatueAffectRate do not check exp_up for null,
		// so exp_up must be set before they are read.
		get { return exp_up.validtime; }
	}
	// ステータスアップ効果の上昇率
	public float StatueAffectRate {
		get { return exp_up.rate; }
	}
	// 現在、ステータスアップ効果中かどうか
	public bool onStatueAffect {
		// Strictly greater than server time: when validtime equals the current time, the effect
		// already counts as ended.
		get { return exp_up != null && exp_up.validtime > DataManager.getServerTime(); }
	}

	/// <summary>
	/// パーティ編成の最大数を返す.
	/// </summary>
	public int PartyFormMax
	{
		get
		{
			// Comes from a static value on PartyManager, not from anything stored on this player.
			return PartyManager._maxPartySetNum;
		}
	}


	/// <summary>
	/// クライアントフラグチェック関数
	/// </summary>
	/// <param name="flag">USER_FLAGS列挙体の値</param>
	/// <returns>true - フラグがオン, false - フラグがオフ</returns>
	public bool CheckClientFlag(USER_FLAGS flag)
	{
		// Returns true if any bit of flag is set. For a multi-bit flag, this is looser than
		// CheckOptionFlag.
		if ((clientFlag & (int)flag) == 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// オプションフラグチェック関数
	/// </summary>
	/// <param name="flag">OPTION_FLAGS 列挙体の値</param>
	/// <returns>true - フラグがオン、false - フラグがオフ</returns>
	public bool CheckOptionFlag(OPTION_FLAGS flag)
	{
		// Returns true only when every bit of flag is set. For example, flag 0b0110 against
		// optionFlag 0b0100 gives false here, whereas the same test in CheckClientFlag would give
		// true.
		return ((optionFlag & (int)flag) == (int)flag);
	}

	/// <summary>
	/// オプションフラグ設定関数
	/// </summary>
	/// <param name="flag">OPTION_FLAGS 列挙体の値</param>
	/// <param name="sw">設定値(true-オン, false-オフ)</param>
	public void SetOptionFlag(OPTION_FLAGS flag, bool sw)
	{
		// OR sets only the flag's bits and AND with the complement clears only them, so all other
		// option bits are preserved.
		if (sw)
		{
			optionFlag |= (int)flag;
		}
		else
		{
			optionFlag &= ~(int)flag;
		}
	}

	/// <summary>
	/// 携帯電気量のトータルを取得
	/// </summary>
	/// <returns>
	/// 携帯電気量のトータル
	/// </returns>
	public int ECubeTotal {
		// ECubeTotal, ECubePay and ECubeGiven all report 0 while eCube is null.
		get { return eCube == null ? 0 : eCube.Total; }
	}

	/// <summary>
	/// プラチナ通貨の総数を取得
	/// </summary>
	/// <returns>
	/// プラチナ通貨の総数
	/// </returns>
	public int ECubePay {
		get { return eCube == null ? 0 : eCube.Pay; }
	}

	/// <summary>
	/// ゴールド通貨の総数を取得
	/// </summary>
	/// <returns>
	/// ゴールド通貨の総数
	/// </returns>
	public int ECubeGiven {
		get { return eCube == null ? 0 : eCube.Given; }
	}

	/// <summary>
	/// 所有カード種類の総数を取得
	/// </summary>
	/// <returns>
	/// 所有カード種類の総数
	/// </returns>
	public int ownedCardTotal { get { return card == null ? 0 : card.Length; } }

	/// <summary>
	/// 所有武器種類の総数を取得
	/// </summary>
	/// <returns>
	/// 所有武器種類の総数
	/// </returns>
	public int ownedWeaponTotal { get { return weapon == null ? 0 : weapon.Length; } }

	/// <summary>
	/// 有効な月間パスを持っているかを取得
	/// </summary>
	/// <returns>
	/// 有効な月間パスを持っていればその情報が返却される。
	/// 存在しなければnullを返却する。
	/// </returns>
	public MonthlyPurchaseHistory ValidMonthlyPurchase
	{
		get
		{
			if (monthlyPurchase == null)
			{
				return null;
			}

			int curTime = DataManager.getServerTime();
			// Returns the first record in array order whose window contains the current time. The
			// start is inclusive and the end exclusive, so at exactly EndTime the record is no
			// longer valid.
			for (int i = 0; i < monthlyPurchase.Length; i++)
			{
				if (curTime >= monthlyPurchase[i].StartTime
					&& curTime < monthlyPurchase[i].EndTime)
				{
					return monthlyPurchase[i];
				}
			}

			return null;
		}
	}

	/// <summary>
	/// 月間パスの継続課金が可能かどうかを取得
	/// </summary>
	/// <returns>
	/// 継続課金可能ならtrueを返却する。
	/// </returns>
	public bool IsMonthlyPurchaseContinuosEnable()
	{
		MonthlyPurchaseHistory validMonthlyPurchase = ValidMonthlyPurchase;
		if (validMonthlyPurchase != null)
		{
			int curTime = DataManager.getServerTime();
			// The continuation window runs from StartTime + 2160000 inclusive to StartTime +
			// 2592000 exclusive. For example, StartTime 1000 gives the window [2161000, 2593000).
			int reqTimeForContinuousStart = validMonthlyPurchase.StartTime + 2160000;
			int reqTimeForContinuousEnd = validMonthlyPurchase.StartTime + 2592000;
			if (curTime >= reqTimeForContinuousStart && curTime < reqTimeForContinuousEnd)
			{
				// Any record starting later than the active one blocks continuation, even inside
				// the window.
				if (System.Array.Exists(monthlyPurchase,
					p => p.StartTime > validMonthlyPurchase.StartTime))
				{
					return false;
				}
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 直近の月間パス購入履歴を取得
	/// </summary>
	/// <returns>
	/// 直近の月間パス購入履歴を返却する。
	/// </returns>
	public MonthlyPurchaseHistory GetLatestMonthlyPurchaseItem()
	{
		if (monthlyPurchase != null)
		{
			// Returns the final array element, not the record with the latest time. An empty array
			// makes Last() throw InvalidOperationException.
			return monthlyPurchase.Last();
		}

		return null;
	}

	/// <summary>
	/// ディープコピーする
	/// </summary>
	/// <returns>ディープコピーした自分自身のクラスを返す</returns>
	public PlayerInfo DeepCopy()
	{
		// Rebuilds card, chara, item, eCube and the fragment list with new elements, while
		// presentList, reinforceResult, exp_up and cardProgress stay shared references. card,
		// chara and deck must be non-null. Fields it never assigns keep the new instance's
		// constructor defaults: weapon arrays, core, charaGrowth, monthlyPurchase, optionFlag,
		// loginTotal, create_time and startsale_expire.
		PlayerInfo ret = new PlayerInfo();
		ret.name = this.name;
		ret.heroName = this.heroName;
		ret.open_id = this.open_id;
		ret.lv = this.lv;
		ret.exp = this.exp;
		ret.disp_exp = this.disp_exp;
		ret.next_exp = this.next_exp;
		ret.friendCnt = this.friendCnt;
		ret.friendMax = this.friendMax;
		ret.staminaMax = this.staminaMax;
		ret.stmRefillTime = this.stmRefillTime;
		ret.overflow_stamina = this.overflow_stamina;
		ret.searchMax = this.searchMax;
		ret.searchPt = this.searchPt;
		ret.skipMax = this.skipMax;
		ret.skipPt = this.skipPt;
		ret.costMax = this.costMax;
		ret.cardMax = this.cardMax;
		ret.tutorial = this.tutorial;
		ret.extra_tutorial = this.extra_tutorial;
		ret.card = new CardInfo[this.card.Length];
		for (int i = 0; i < this.card.Length; i++)
		{
			ret.card[i] = this.card[i].DeepCopy();
		}

		ret.chara = new CharaInfo[this.chara.Length];
		for (int i = 0; i < this.chara.Length; i++)
		{
			ret.chara[i] = this.chara[i].DeepCopy();
		}

		// Replaces the empty deck that the constructor created for ret.
		ret.deck = this.deck.DeepCopy();

		ret.cardIdx = this.cardIdx;

		ret.item = new int[this.item.Length];
		for (int i = 0; i < this.item.Length; i++)
		{
			ret.item[i] = this.item[i];
		}

		if (null != this.eCube)
		{
			ret.eCube = this.eCube.DeepCopy();
		}
		else
		{
			ret.eCube = null;
		}

		// The list itself is new, but it holds the same OwnedCard instances, so a change to an
		// entry's ID or Lv is visible in both objects.
		ret.ownedCard.AddRange(this.ownedCard);
		// 値の更新は行われないので、たいして必要ではない.

		this.userFragmentInfoList.ForEach(p =>
		{
			ret.userFragmentInfoList.Add(p.DeepCopy());
		});

		ret.campaign = this.campaign;
		ret.presentCnt = this.presentCnt;
		ret.clientFlag = this.clientFlag;
		// These assignments copy references only, so mutating an element through either PlayerInfo
		// affects the other.
		ret.presentList = this.presentList;

		ret.reinforceResult = this.reinforceResult;
		ret.exp_up = this.exp_up;
		ret.cardProgress = this.cardProgress;
		ret.month = this.month;
		ret.year = this.year;
		ret.abilityCount = this.abilityCount;
		ret.abilityTimeLimit = this.abilityTimeLimit;

		return ret;
	}

	// 現在の所持ゲーム内通貨数
	public int money {
		get {
			// money, gachaPt and revenantMemory all go through GetOwnItem, which returns 0 if the
			// code is not among the ItemCode elements.
			return GetOwnItem(ItemCode.MONEY);
		}
	}

	// 限定ガチャ用ポイント数
	public int gachaPt {
		get {
			return GetOwnItem(ItemCode.GACHA_COIN);
		}
	}

	// 現在の所持復刻貨幣数
	public int revenantMemory {
		get {
			return GetOwnItem(ItemCode.TOKEN_ITEM);
		}
	}

	// スタミナ回復にかかる時間
	public int staminaFillTime {
		get {
			// Becomes zero or negative once stmRefillTime has passed.
			return stmRefillTime - DataManager.getServerTime();
		}
	}

	// 現在のスタミナ総量
	public int staminaNow {
		get {
			int full = staminaMax;
			int res = full;
			int fillTime = staminaFillTime;
			if (fillTime > 0) {
				// Example: staminaMax 50, stamina_recover 300 and fillTime 1000 give 1000 / 300 =
				// 3. The remainder of 100 removes one more, leaving 46, then overflow_stamina is
				// added. The floor at 0 is applied before overflow is added.
				res = full - (fillTime / DataManager.config.stamina_recover);

				// 1以下は切り上げ
				if (((fillTime % DataManager.config.stamina_recover) != 0)) {
					res--;
				}
				if (res < 0) {
					res = 0;
				}
			}

			return res + overflow_stamina;
		}
	}

	/*
	 * マップ関連の情報群
	 */
	// 現在の所持遊撃部隊数
	public int searchNow {
		get {
			return searchPt;
		}
	}

	/*
	 * マップ関連の情報群
	 */
	// 現在の所持救援信号数
	public int skipNow {
		get {
			return skipPt;
		}
	}

	/// <summary>
	/// チュートリアル用の初期化処理.
	/// </summary>
	public void CreateDefault()
	{
		name = "デフォルトさん";
		heroName = "デフォルト";
		lv = 1;
		exp = 0;
		friendMax = 1;
		staminaMax = 15;
		costMax = 10;
		cardMax = 20;
		tutorial = 1024;
		// Only this second assignment survives: (1 << 9) - 1 = 511, which has the low nine bits
		// set.
		tutorial = (1 << 9) - 1;
	}

	/// <summary>
	/// 引数のカードが所持カード情報に含まれているかを返却する
	/// </summary>
	/// <param name="cid">チェックしたいカードID</param>
	/// <returns>
	/// 見つかればtrueを返す。
	/// 指定したカードIDが負数であればfalseを返却する。
	/// 見つからなければfalseを返却する。
	/// </returns>
	public bool IsOwnedCard(int cid)
	{
		// Negative IDs are rejected before the search. Null list entries are skipped.
		if (cid < 0)
		{
			return false;
		}

		return (ownedCard.Find(p => p != null && p.ID == cid) != null);
	}

	/// <summary>
	/// 引数のカードが所持カード情報に含まれているかを返却する
	/// 見つかった場合、その情報を返却する
	/// </summary>
	/// <param name="cid">チェックしたいカードID</param>
	/// <returns>
	/// 見つかったカード情報を返す。
	/// 見つからなければnullを返す。
	/// </returns>
	public OwnedCard GetOwnedCard(int cid)
	{
		if (ownedCard == null)
		{
			return null;
		}
		
		// Unlike IsOwnedCard, a negative cid is searched normally here.
		return ownedCard.Find(p => p != null && p.ID == cid);
	}

	public CardProgress FindCardProgress(int cid)
	{
		// Same lookup as GetCardProgress, except that a negative cid returns null without
		// scanning.
		if (cid < 0)
			return null;

		if (cardProgress != null)
		{
			for (int i = 0; i < cardProgress.Length; i++)
			{
				if (cardProgress[i].cid == cid)
					return cardProgress[i];
			}
		}
		return null;
	}

	/// <summary>
	/// 所持しているカードかどうか
	/// </summary>
	public bool HasCard(int cid)
	{
		if (cid < 0)
			return false;

		if (card != null)
		{
			for (int i = 0; i < card.Length; i++)
			{
				// Checks the card instance array, not the ownedCard list, and returns true on the
				// first ID match.
				if (card[i].ID == cid)
					return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// デバッグ用に、キャラカードをいくつでも空きに入れる.
	/// </summary>
	void CheckFormationCharaDebug( int cid, long idx )
	{
		PartyDeck.DeckStatus status = deck.GetCurrentDeckStatus();

		int pos = -1;
		for ( int i = 0; i < status.party.Length; ++i )
		{
			// A live value of -1 marks an empty slot. Only the first empty slot receives idx, and
			// if none is free the deck is left unchanged.
			if (pos < 0 && status.party[i].live == -1)
				pos = i;
		}
		if ( pos >= 0 )
		{
			status.party[pos].live = idx;
		}
	}

	/// <summary>
	/// デバッグ用に、何枚でもあるかのごとく編成に入れる.
	/// </summary>
	void CheckFormationCardDebug( int cid, long idx )
	{
		PartyDeck.DeckStatus status = deck.GetCurrentDeckStatus();

		int pos = -1;
		for ( int i = 0; i < status.party.Length; ++i )
		{
			if (pos < 0 && status.party[i].hero == -1)
				pos = i;
		}
		if ( pos >= 0 )
		{
			status.party[pos].hero = idx;
		}
	}

	// デバッグ用 キャラの状態初期化
	public int AddCharaDebug(int cid)
	{
		// Grows chara by one through Array.Resize, assigns the next charaIdx, places the character
		// in the deck, and returns the new length.
		int pos = 0;
		if (chara == null)
		{
			chara = new CharaInfo[1];
		}
		else
		{
			pos = chara.Length;
			System.Array.Resize(ref chara,pos + 1);
		}
		charaIdx++;
		chara[pos] = new CharaInfo();
		chara[pos].ID = cid;
		chara[pos].idx = charaIdx;
		chara[pos].attacker_param = 100;
		chara[pos].rider_param = 100;
		chara[pos].shooter_param = 100;

		CheckFormationCharaDebug( cid, charaIdx );

		return chara.Length;
	}

	/*
	 * デバッグ用
	 */
	public int AddCardDebug(int cid
		, int hp = 100
		, int attack = 100
		, int weaponid = -1)
	{
		int pos = 0;
		if (card == null)
		{
			card = new CardInfo[1];
		}
		else
		{
			pos = card.Length;
			System.Array.Resize(ref card,pos + 1);
		}
		cardIdx++;

		card[pos] = new CardInfo(CardType.Chara, cid);

		card[pos].idx = cardIdx;
		card[pos].HP = hp;
		card[pos].ATK = attack;
		// Only a positive weaponid creates a three-slot weapons array. Slot 0 holds the weapon and
		// slots 1 and 2 stay null.
		if ( weaponid > 0) {
			card[pos].weapons = new CardInfo.WeaponData[3];
			card[pos].weapons[0] = new CardInfo.WeaponData();
			card[pos].weapons[0].wid = weaponid;
		}

		// 必殺技もつける.
		heroCharaParameter chara = DataManager.hero.get(cid);
		if ( chara != null )
		{
			card[pos].skillid = chara.ability_id;
		}

		CheckFormationCardDebug( cid, cardIdx );

		return card.Length;
	}

	public CardInfo GetCardInfoByIndex(long index)
	{
		// card must be non-null. Returns the first card whose idx matches, or null; GetCharaWeapon
		// relies on that null when it passes -1.
		foreach (CardInfo c in card)
		{
			if (c.idx == index)
				return c;
		}
		return null;
	}

	public CharaInfo GetCharaInfoByIndex(long index)
	{
		foreach (CharaInfo c in chara)
		{
			if (c.idx == index)
				return c;
		}
		return null;
	}

	public CharaInfo GetCharaInfoByID(int cid)
	{
		foreach (CharaInfo c in chara)
		{
			if (c.ID == cid)
				return c;
		}
		return null;
	}

	/// <summary>
	/// 指定したCardInfoのインデックスを探し、その内容を入れ替える
	/// </summary>
	/// <param name="info">入れ替え対象のコンテンツ</param>
	/// <returns>
	/// true - 入れ替えに成功
	/// false - 入れ替えに失敗
	/// </returns>
	public bool SetCardInfo(CardInfo info)
	{
		// Swaps in the passed object itself at the first matching idx. Returns false and leaves
		// the array unchanged when no idx matches.
		long index = info.idx;
		for (int i = 0; i < card.Length; i++)
		{
			if(card[i].idx == index)
			{
				card[i] = info;
				return true;
			}
		}
		return false;
	}

	// デバッグ用
	public CharaInfo GetCharaInfoDebug(int index)
	{
		// Only the upper bound is checked. A negative index reaches the array access and throws
		// IndexOutOfRangeException.
		if (index >= chara.Length)
			return null;
		return chara[index];
	}

	/*
		デバッグ用
	 */
	public CardInfo GetCardInfoDebug(int index)
	{
		if (index >= card.Length)
			return null;
		return card[index];
	}

	/*
	 *  目覚め情報の取得処理.
	 *  ＠@param cid        キャラＩＤ
	 *  ＠@param type       成長情報タイプ CHARA_GROWTH_TYPE_LEVELUP= 1:レベルアップ
	 *                                          CHARA_GROWTH_TYPE_ABILITY = 2:タレント
	 *  ＠@param abilityId  目覚め文項目ID
	 *  ＠@return           目覚め情報
	 */
	public CharaGrowthInfo GetCharaGrowthInfo(int cid, int type, int abilityId)
	{
		if (charaGrowth == null)
		{
			return null;
		}

		CharaGrowthInfo retInfo = null;
		// All three of CID, GrowthType and AbilityId must match, and the first match wins.
		foreach (CharaGrowthInfo chkInfo in charaGrowth)
		{
			// ＣＩＤ、Type、目覚め項目ＩＤが合致すれば設定
			if (chkInfo.CID == cid
			&& chkInfo.GrowthType == type
			&& chkInfo.AbilityId == abilityId)
			{
				retInfo = chkInfo;
				break;
			}
		}

		return retInfo;
	}

	/*
	 *  指定キャラの目覚え情報の取得処理.
	 *  ＠@param cid        取得キャラＩＤ
	 *  ＠@return           目覚め情報
	 */
	public CharaGrowthInfo[] GetCharaGrowthInfoByCID(int cid)
	{
		if (charaGrowth == null)
		{
			return null;
		}

		// 指定キャラのもつ目覚え情報を取得
		List<CharaGrowthInfo> retInfo = new List<CharaGrowthInfo>();
		foreach (CharaGrowthInfo chkInfo in charaGrowth)
		{
			// ＣＩＤが合致すれば設定
			if (chkInfo.CID == cid)
			{
				retInfo.Add(chkInfo);
			}
		}

		// 該当情報がなければnullで返却
		if (retInfo.Count == 0)
		{
			// An empty result is reported as null, not an empty array, so callers must check for
			// null; GetCharaAbilitNum turns it into 0.
			return null;
		}

		return retInfo.ToArray();
	}

	/*
	 *  指定キャラの特技部分目覚え情報の取得処理.
	 *  ＠@param cid        取得キャラＩＤ
	 *  ＠@return           目覚め情報(特技)
	 */
	public CharaGrowthInfo[] GetCharaGrowthInfoAbilityByCID(int cid)
	{
		if (charaGrowth == null)
		{
			return null;
		}

		// 指定キャラのもつ目覚え情報を取得
		List<CharaGrowthInfo> retInfo = new List<CharaGrowthInfo>();
		foreach (CharaGrowthInfo chkInfo in charaGrowth)
		{
			// ＣＩＤと特技項目
			if (chkInfo.CID == cid
			&& chkInfo.GrowthType == 2)
			{
				retInfo.Add(chkInfo);
			}
		}

		// 該当情報がなければnullで返却
		if (retInfo.Count == 0)
		{
			return null;
		}

		return retInfo.ToArray();
	}

	/*
	 *  指定キャラの特技目覚え項目数を取得
	 *  ＠@param cid        取得キャラＩＤ
	 *  ＠@return           目覚め情報(特技)の数
	 */
	public int GetCharaAbilitNum(int cid)
	{
		CharaGrowthInfo[] info = GetCharaGrowthInfoAbilityByCID(cid);
		if (info == null)
		{
			return 0;
		}

		return info.Length;
	}

	// デバッグ用 武器状態の初期化
	public int AddWeaponDebug(int wid)
	{
		// Same append pattern as AddCharaDebug, but the new weapon is not placed into the deck.
		int pos = 0;
		if (weapon == null)
		{
			weapon = new WeaponInfo[1];
		}
		else
		{
			pos = weapon.Length;
			System.Array.Resize(ref weapon,pos + 1);
		}
		weaponIdx++;
		weapon[pos] = new WeaponInfo();
		weapon[pos].ID = wid;
		weapon[pos].idx = weaponIdx;

		return weapon.Length;
	}
	// デバッグ用 武器状態の取得
	public WeaponInfo GetWeaponInfoDebug(int index)
	{
		if (index >= weapon.Length)
			return null;
		return weapon[index];
	}

	public int GetCharaIDByIndex(long idx)
	{
		foreach(CharaInfo c in chara)
		{
			if(c.idx == idx)
				return c.ID;
		}
		// Returns -1 when no character has that idx. GetCardIDByIndex follows the same rule for
		// cards.
		return -1;
	}

	public int GetCardIDByIndex(long idx)
	{
		foreach(CardInfo c in card)
		{
			if(c.idx == idx)
				return c.ID;
		}
		return -1;
	}

	/*
	 * 所持カード枚数を数える.
	 */
	public int NumCard(int cid)
	{
		int ret = 0;
		foreach ( CardInfo c in card )
		{
			if (c.ID == cid)
			{
				ret++;
			}
		}
		return ret;
	}

	/*
	 * 同種のカードの中で idx と一致する、同種の中で一番先頭のカードか.
	 */
	public bool isFirstCard(int idx)
	{
		// "First" means first in array order. With cards (idx 5, cid 7) then (idx 9, cid 7),
		// isFirstCard(5) is true and isFirstCard(9) is false.
		int cid = GetCardIDByIndex(idx);
		long start = -1;
		foreach (CardInfo c in card)
		{
			if (c.ID == cid && start == -1)
			{
				start = c.idx;
			}
		}
		return (start == idx);
	}

	/*
	 *  カード削除
	 *  @param idx        削除したいカードの固有にユニークなＩＤ.
	 *  @return           削除したら true.
	 */
	public bool RemoveCard(long idx)
	{
		// Removes every card with that idx, keeps the others in order, and always installs a new
		// array, even when nothing matched.
		bool deled = false;
		int new_count = 0;
		int total_count = card.Length;
		CardInfo[] newCard = new CardInfo[card.Length];
		for (int i = 0;i < total_count;i++)
		{
			if (idx == card[i].idx)
			{
				deled = true;
			}
			else
			{
				newCard[new_count++] = card[i];
			}
		}
		System.Array.Resize(ref newCard,new_count);
		card = newCard;

		return deled;
	}

	/*
	 *  カード削除
	 *  @param cards 削除対象のカードＩＤ
	 *  @return 削除成功数
	 */
	public int RemoveCards(long[] cards)
	{
		// Counts removed cards, not listed IDs. With card idx values [1, 2, 3] and cards [2, 2,
		// 8], the new array is [1, 3] and the method returns 1.
		int new_count = 0;
		int total_count = card.Length;
		CardInfo[] newCard = new CardInfo[card.Length];
		for (int i = 0; i < total_count; i++)
		{
			bool isDel = false;
			foreach (long deli in cards)
			{
				if (card[i].idx == deli)
				{
					isDel = true;

					break;
				}
			}

			if (!isDel)
			{
				newCard[new_count++] = card[i];
			}
		}
		System.Array.Resize(ref newCard, new_count);
		card = newCard;

		return total_count - new_count;
	}

	/// <summary>
	/// 武器を削除する.
	/// 引数をまとめて.
	/// </summary>
	/// <returns>削除した数.</returns>
	public int RemoveWeapon(long[] delWeapons)
	{
		// Same filtering as RemoveCards, applied to the weapon array.
		int new_count = 0;
		int total_count = weapon.Length;
		WeaponInfo[] newWeapons = new WeaponInfo[weapon.Length];
		for (int i = 0; i < total_count; i++)
		{
			bool isDel = false;
			foreach ( long deli in delWeapons )
			{
				if (weapon[i].idx == deli)
				{
					isDel = true;

					break;
				}
			}

			if ( !isDel )
			{
				newWeapons[new_count++] = weapon[i];
			}
		}
		System.Array.Resize(ref newWeapons, new_count);
		weapon = newWeapons;

		return total_count - new_count;
	}

	/// <summary>
	/// カードの進捗データをセットする.
	/// </summary>
	/// <param name="data"></param>
	public void CheckCardProgress(object data)
	{
		// Replaces the whole cardProgress array with the MiniJSON result rather than merging into
		// it.
		this.cardProgress = MiniJSON.Json.ToObjectArray<CardProgress[]>(data);
	}
	/// <summary>
	/// カードの進捗データから、完了したカードの枚数を得る.
	/// </summary>
	public int GetTotalOwnedCard()
	{
		// Counts every progress entry as-is; no field of the entries is inspected.
		if ( this.cardProgress == null )
		{
			return 0;
		}
		else
		{
			return this.cardProgress.Length;
		}
	}

	/// <summary>
	/// カードの進捗データから、とある 1 体の図書館データを引いてくる.
	/// </summary>
	/// <param name="cid">キャラカードのID</param>
	public CardProgress GetCardProgress( int cid )
	{
		if ( this.cardProgress == null )
		{
			return null;
		}
		else
		{
			foreach ( CardProgress cp in this.cardProgress )
			{
				if (cp.cid == cid)
				{
					return cp;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// 所持武器一覧の中から指定の固有インデックスが格納されている情報を検索して返す
	/// </summary>
	public WeaponInfo GetWeapon(long weaponIdx)
	{
		if (weapon != null)
		{
			foreach (WeaponInfo obj in weapon)
			{
				// Null entries are skipped, unlike the card and chara lookups, which would throw
				// on them.
				if (obj == null)
				{
					continue;
				}

				if (obj.idx == weaponIdx)
				{
					return obj;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// 所持武器一覧の中から指定の ID が格納されている情報を検索して返す
	/// </summary>
	public WeaponInfo GetWeaponFromId(int weaponId)
	{
		if (weapon != null)
		{
			foreach (WeaponInfo obj in weapon)
			{
				if (obj == null)
				{
					continue;
				}

				if (obj.ID == weaponId)
				{
					return obj;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// 現在のパーティーで指定のキャラクターが装備している武器情報を取得するのに使用する。
	/// </summary>
	public WeaponInfo GetCharaWeapon(long charaIdx)
	{
		// Resolution order: character by idx, then the deck slot whose live equals it, that slot's
		// hero card, the owned weapon matching the card's main_weapon, then the master hero's
		// main_weapon_id if master weapon data exists. If every step fails, the fallback ID is
		// 11001.
		CharaInfo charaInfo = GetCharaInfoByIndex(charaIdx);
		if (charaInfo != null)
		{
			long heroInfoIndex = -1;
			PartyDeck.DeckStatus status = deck.GetCurrentDeckStatus();
			if (status != null)
			{
				for (int i = 0; i < status.party.Length; ++i)
				{
					// The loop does not break, so if several slots hold this character, the last
					// one decides heroInfoIndex.
					if (status.party[i].live == charaInfo.idx)
					{
						heroInfoIndex = status.party[i].hero;
					}
				}
			}

			CardInfo heroCardInfo = GetCardInfoByIndex(heroInfoIndex);
			if (heroCardInfo != null)
			{
				WeaponInfo weapon = GetWeaponFromId(heroCardInfo.main_weapon);
				if (weapon != null)
				{
					return weapon;
				}
				else
				{
					heroCharaParameter data = DataManager.hero.get(heroCardInfo.ID);
					if (data != null)
					{
						int wid = data.main_weapon_id;

						weaponParameter weaponData = DataManager.weapon.get(wid);
						if (weaponData != null)
						{
							// This WeaponInfo carries only ID and is not added to the weapon
							// array.
							return new WeaponInfo() { ID = wid };
						}
					}
				}
			}
		}

		// Also returned when chara is found but the party has no matching slot, or when the card
		// cannot be found.
		return new WeaponInfo() { ID = 11001 };
	}

	/// <summary>
	/// 指定スロットに装備している武器情報を返す。
	/// </summary>
	/// <param name="cardIdx">対象カードの場所</param>
	/// <param name="slot">スロットの番号</param>
	/// <returns>武器情報</returns>
	public weaponParameter GetWeaponParameter(long cardIdx, int slot)
	{
		CardInfo cardInfo = GetCardInfoByIndex(cardIdx);
		// Returns null when the card is unknown or the slot is empty. Otherwise it returns master
		// data for the slot's wid, which may itself be null.
		if (cardInfo != null && cardInfo.GetWeapon(slot) != null)
		{
			return DataManager.weapon.get(cardInfo.GetWeapon(slot).wid);
		}
		return null;
	}

	public WeaponMaterialInfo GetWeaponMaterialInfo(int id)
	{
		if (this.weaponMaterial != null) {

			foreach (WeaponMaterialInfo obj in this.weaponMaterial) {
				if (obj.ID == id) {
					return obj;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the NUM of the first material with that ID, or 0 when the material is absent or
	/// weaponMaterial is null.
	/// </summary>
	public int GetWeaponMaterialNum(int id)
	{
		if (this.weaponMaterial != null) {

			foreach (WeaponMaterialInfo obj in this.weaponMaterial) {
				if (obj.ID == id) {
					return obj.NUM;
				}
			}
		}

		return 0;
	}

	/*
	 * 最後に追加された武器を返す.
	 */
	public WeaponInfo GetNewWeapon()
	{
		// Returns the last array element. Both the debug append and RemoveWeapon keep insertion
		// order, so this is the most recently appended weapon.
		if (weapon != null && weapon.Length > 0) {
			return weapon[weapon.Length - 1];
		}

		return null;
	}

	/// <summary>
	/// 武器強化で利用した武器になったかどうかを返す.
	/// </summary>
	/// <param name="wid"></param>
	public OwnedWeaponData GetOwnedWeaponData(int wid)
	{
		if (ownedWeapon != null)
		{
			// First entry whose WID matches, or null. ownedWeapon entries themselves must be
			// non-null.
			foreach (OwnedWeaponData owp in ownedWeapon)
			{
				if (owp.WID == wid)
				{
					return owp;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// コアのデータを取得する
	/// </summary>
	/// <param name="coreId"></param>
	public CoreData GetOwnedCoreData(int coreId)
	{
		CoreData coreData = null;
		if (core != null)
		{
			// Null entries are skipped, and a missing core gives null.
			coreData = core.Find(p => p != null && p.ID == coreId);
		}
		return coreData;
	}
	
	/// <summary>
	/// コアの個数を取得する
	/// </summary>
	/// <param name="coreId"></param>
	public int GetOwnedCoreNum(int coreId)
	{
		int num = 0;
		if (core != null)
		{
			CoreData coreData = core.Find(p => p != null && p.ID == coreId);
			if(coreData != null)
			{
				num = coreData.Cnt;
			}
		}
		return num;
	}

	//コードに対応したアイテムの所持数を返す
	private int ItemCodeToNum(int code)
	{
		int code_tmp;

		code_tmp = 0;
		// Returns the position of code within the array that Enum.GetValues returns, or -1 when
		// code is not a member. The array is rebuilt on every call.
		Array itemValues = Enum.GetValues(typeof(ItemCode));
		for (int iItemValuesNum = 0; iItemValuesNum< itemValues.Length; iItemValuesNum++)
		{
			code_tmp = (int)itemValues.GetValue(iItemValuesNum);

			if (code_tmp == code)
			{
				return iItemValuesNum;
			}
		}
		return -1;
		
	}

	/// <summary>
	/// 引数で渡したモノの所持情報を返す
	///（１００以上は武器アイテムのようなIDで渡される）
	///(それ以下はItemCodeのようにenum値で渡される）
	/// </summary>
	/// <param name="e">所持数を調べたいもののコード</param>
	/// <returns>指定のアイテムを所持しているならゼロより大きい値、していないならゼロ</returns>
	public int GetOwnItem(int e)
	{
		int i2;
		i2 = ItemCodeToNum(e);

		// An unknown code returns 0, which cannot be told apart from holding none of a known item.
		if (i2 < 0)
		{
			return 0; 
		}
		return item[i2];
	}
	/// <summary>
	/// 引数で渡したモノの所持情報を返す
	///（１００以上は武器アイテムのようなIDで渡される）
	/// </summary>
	/// <param name="e">所持数を調べたいもののコード</param>
	/// <returns>指定のアイテムを所持しているならゼロより大きい値、していないならゼロ</returns>
	public int GetOwnItem(ItemCode e) { return GetOwnItem((int)e); }    // for compatibility.

	/// <summary>
	/// 所持金情報のセット
	/// </summary>
	/// <param name="e">指定の通貨を指定(ItemCodeで指定した通貨以外はセットされない)</param>
	/// <param name="value">指定した通貨の所持金情報</param>
	/// <returns>成功(true) or 失敗(false )</returns>
	public bool SetOwnItem(int e, int value)
	{
		// Unknown codes return false and change nothing. Known codes store value as-is, with no
		// range check.
		int i2 = ItemCodeToNum(e);

		if (i2 < 0)
		{
			return false; 
		}

		item[i2] = value;

		return true;

	}

	/// <summary>
	/// 所持金情報のセット
	/// </summary>
	/// <param name="e">指定の通貨を指定(ItemCodeで指定した通貨以外はセットされない)</param>
	/// <param name="value">指定した通貨の所持金情報</param>
	/// <returns>成功(true) or 失敗(false )</returns>
	public bool SetOwnItem(ItemCode e,int value) { return SetOwnItem((int)e, value); }   // for compatibility

	/// <summary>
	/// 誕生日情報登録を行っているかどうかを確認
	/// </summary>
	/// <returns>
	/// true - 登録されていない
	/// false - 登録されている
	/// </returns>
	public bool IsNeedRegisterBirthday()
	{
		// year starts at 0 in the constructor, so this stays true until a non-zero year is
		// assigned.
		return (year == 0);
	}

	/// <summary>
	/// 指定した所持削除フラグメントIDのユーザ情報を取得する.
	/// </summary>
	/// <param name="fragmentID">所持カード破片ID</param>
	/// <returns>所持カード破片リストの情報</returns>
	public RaidUserFragmentInfo GetUserFragment(int fragmentID)
	{
		if (userFragmentInfoList == null)
		{
			return null;
		}

		// The count is read once before the loop, and the first entry with a matching item_id is
		// returned.
		for (int count = userFragmentInfoList.Count, i = 0; i < count; i++)
		{
			RaidUserFragmentInfo info = userFragmentInfoList[i];

			if (info.item_id == fragmentID)
			{
				return info;
			}
		}

		return null;
	}

	/// <summary>
	/// 指定した所持削除フラグメントIDのユーザ所有数を取得する.
	/// </summary>
	/// <param name="fragmentID">所持カード破片ID</param>
	/// <returns>所持カード破片の所有数</returns>
	public int GetUserOwnFragmentTotal(int fragmentID)
	{
		// Absent fragments report 0 here and in GetUserAccumFragmentTotal, which reads total_cnt
		// instead of cnt.
		RaidUserFragmentInfo info = GetUserFragment(fragmentID);
		if (info != null)
		{
			return info.cnt;
		}

		return 0;
	}

	/// <summary>
	/// 指定した所持削除フラグメントIDのユーザ累計所有数を取得する.
	/// </summary>
	/// <param name="fragmentID">所持カード破片ID</param>
	/// <returns>所持カード破片の累計所有数</returns>
	public int GetUserAccumFragmentTotal(int fragmentID)
	{
		RaidUserFragmentInfo info = GetUserFragment(fragmentID);
		if (info != null)
		{
			return info.total_cnt;
		}

		return 0;
	}
}
