/*
 * Builds board events from master data and gives them the player and board they act on.
 * CreateByEventId picks the subclass by the record's type string. The caller then sets player and
 * board before Occur applies the effect and PlayAnimation shows it.
 */
using System;

using UnityEngine;

namespace GreatBattle
{
	/// <summary>
	/// イベントマスに突入した時に確率で抽選が成功する各種イベント
	/// </summary>
	public class RandomEvent
	{
		public int id;
		private Player _player;
		private Board _board;

		public static RandomEvent CreateByEventId(int eventId)
		{
			// Id 0, an unknown id and an unrecognized type string all yield null, so callers must
			// null-check.
			if (eventId == 0) {
				return null;
			}

			MasterData.Event data = DataManager.greatBattle.GetEvent(eventId);
			if (data == null) {
				return null;
			}

			switch (data.type)
			{
			case "Hp":
				return RandomEventHp.Create(eventId, data.odds);
			case "RevenantParam":
				return RandomEventRevenantParam.Create(eventId, (PlayerPartyCharacter.Attribute)data.revenantType, (PlayerPartyCharacter.ParameterType)data.parameterType, data.odds, data.value);
			case "TokenGrant":
				return RandomEventToken.Create(eventId);
			default:
				break;
			}
			return null;
		}
		
		public void SetPlayer(Player player)
		{
			_player = player;
		}

		public void SetBoard(Board board)
		{
			_board = board;
		}

		public virtual void Occur()
		{
		}

		/// <summary>
		/// The base version does nothing and never calls callback; the subclasses here call it when
		/// their display ends.
		/// </summary>
		public virtual void PlayAnimation(Action callback)
		{
		}

		/// <summary>
		/// Whether the roulette shows the event as good news.
		/// </summary>
		public virtual bool IsGoodEvent()
		{
			return true;
		}

		/// <summary>
		/// Whether the event's effect lasts past the square it happened on.
		/// </summary>
		public virtual bool IsContinuable()
		{
			return false;
		}

		public virtual string GetText()
		{
			return DataManager.greatBattle.GetEvent(id).name;
		}
		
		protected Player GetPlayer()
		{
			return _player;
		}
		protected Board GetBoard()
		{
			return _board;
		}
	}
}
