/// <summary>
/// デッキ編成。
/// Nine decks, deck0 to deck8, of four slots each; a slot holds the idx of the character (live) and
/// of the card (hero), -1 when empty. nowDeckIdx is the deck in use. The server sends the decks by
/// these field names: { "nowDeckIdx": 0, "deck0": { "party": [ { "live": 1, "hero": 2 }, ... ] } }.
/// </summary>
public class PartyDeck
{
	/// <summary>
	/// The nine decks are the fields deck0 to deck8, and getDeckStatus and setDeckStatus switch
	/// over them by hand. Changing this count also needs new fields and new switch cases.
	/// </summary>
	public const int DECK_NUM = 9;
	public const int PARTY_NUM = 4;

	/// <summary>
	/// A slot holding -1 in live and hero is empty; a new DeckInfo starts that way.
	/// </summary>
	public class DeckInfo
	{
		public long live = -1;
		public long hero = -1;
	}

	public class DeckStatus
	{
		public DeckInfo[] party;
		public int totalPower;

		public DeckStatus()
		{
			// Every slot gets a DeckInfo, so a newly built deck has no null entries in party.
			party = new DeckInfo[PARTY_NUM];
			for (int i = 0; i < party.Length; i++)
			{
				party[i] = new DeckInfo();
			}
		}

		public void CalcTotalPower()
		{
			totalPower = PartyManager.CalcTotalPower(this);
		}

		public DeckStatus DeepCopy()
		{
			DeckStatus ret = new DeckStatus();
			// The copy takes the source array's length, not PARTY_NUM. A null source slot becomes
			// an empty slot (-1, -1) in the copy.
			ret.party = new DeckInfo[party.Length];
			for (int i = 0; i < party.Length; i++)
			{
				ret.party[i] = new DeckInfo();
				if (party[i] != null)
				{
					ret.party[i].live = party[i].live;
					ret.party[i].hero = party[i].hero;
				}
			}
			// totalPower is copied as it is, not recalculated, so it may be stale if the slots
			// changed since CalcTotalPower.
			ret.totalPower = totalPower;
			return ret;
		}
	}

	/// <summary>
	/// A value outside 0 to 8 makes GetCurrentDeckStatus return null.
	/// </summary>
	public int nowDeckIdx;
	public DeckStatus deck0 = new DeckStatus();
	public DeckStatus deck1 = new DeckStatus();
	public DeckStatus deck2 = new DeckStatus();
	public DeckStatus deck3 = new DeckStatus();
	public DeckStatus deck4 = new DeckStatus();
	public DeckStatus deck5 = new DeckStatus();
	public DeckStatus deck6 = new DeckStatus();
	public DeckStatus deck7 = new DeckStatus();
	public DeckStatus deck8 = new DeckStatus();

	// 範囲外はnull
	public DeckStatus getDeckStatus(int idx)
	{
		switch (idx)
		{
		case 0: return deck0;
		case 1: return deck1;
		case 2: return deck2;
		case 3: return deck3;
		case 4: return deck4;
		case 5: return deck5;
		case 6: return deck6;
		case 7: return deck7;
		case 8: return deck8;
		default: return null;
		}
	}

	private void setDeckStatus(int idx, DeckStatus status)
	{
		// An idx outside 0 to 8 matches no case, so the call does nothing.
		switch (idx)
		{
		case 0: deck0 = status; break;
		case 1: deck1 = status; break;
		case 2: deck2 = status; break;
		case 3: deck3 = status; break;
		case 4: deck4 = status; break;
		case 5: deck5 = status; break;
		case 6: deck6 = status; break;
		case 7: deck7 = status; break;
		case 8: deck8 = status; break;
		}
	}

	public DeckStatus GetCurrentDeckStatus()
	{
		return getDeckStatus(nowDeckIdx);
	}

	// 編成を空にする
	public void remove(int idx)
	{
		// The deck is replaced with a new one, so it has four empty slots and totalPower 0.
		setDeckStatus(idx, new DeckStatus());
	}

	public void CalcTotalPower()
	{
		for (int i = 0; i < DECK_NUM; i++)
		{
			DeckStatus status = getDeckStatus(i);
			// The check guards against a deck field holding null, which DeepCopy carries over from
			// a null source.
			if (status != null)
			{
				status.CalcTotalPower();
			}
		}
	}

	public PartyDeck DeepCopy()
	{
		PartyDeck ret = new PartyDeck();
		ret.nowDeckIdx = nowDeckIdx;
		for (int i = 0; i < DECK_NUM; i++)
		{
			DeckStatus status = getDeckStatus(i);
			// A null deck stays null in the copy. Each other deck gets its own arrays, so editing
			// the copy leaves this object alone.
			ret.setDeckStatus(i, (status == null) ? null : status.DeepCopy());
		}
		return ret;
	}
}
