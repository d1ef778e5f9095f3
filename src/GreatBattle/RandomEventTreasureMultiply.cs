/*
 * Multiplies treasure as a random event: Occur clears the player's buffs and adds a
 * treasure-multiply buff of value. PlayAnimation runs two steps in order. First comes the banner
 * effect. Then each square that still holds treasure and is neither an enemy nor stepped on gets a
 * temporary highlight, destroyed when the board-wide square effect ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GreatBattle
{
	public class RandomEventTreasureMultiply : RandomEvent
	{
		public int value;

		public static RandomEventTreasureMultiply Create(int id, int value)
		{
			var random = new RandomEventTreasureMultiply();
			random.id = id;
			random.value = value;
			return random;
		}

		public override void Occur()
		{
			base.Occur();
			GetPlayer().ResetAllBuff();
			GetPlayer().AddTreasureMultiplyBuff(value);
		}

		public override void PlayAnimation(Action callback)
		{
			var processes = new SerialProcessPool();

			processes.Register(caller =>
			{
				var effect = EffectView.PlayEffect(ResourceManager.Prefab.RandomEventTreasureMultiply, () =>
				{
					caller.Finish(processes);
				});

				var showEvent = effect.GetComponent<GreatBattleShowEventTreasureMultiply>();
				showEvent.SetText(GetText());
			});

			processes.Register(caller =>
			{
				var squareEffects = new List<GameObject>();
				var squares = GetBoard().AllSquares();
				foreach (var square in squares)
				{
					if (square.treasureId == 0 || square.IsEnemy() || square.IsStepped()) continue;

					squareEffects.Add(ViewManager.GetInstance().AddSquareEffect(square.id, "gbt_eff_status_up_a"));
				}

				EffectView.PlayEffect(ResourceManager.Effect.TreasureMultiplySquareEffect, () =>
				{
					foreach (var effect in squareEffects)
					{
						GameObject.Destroy(effect);
					}
				});

				// The response is applied and the callback invoked right away, without waiting for
				// the square highlights to be destroyed.
				var response = MetaDataManager.GetInstance().lastResponse;
				response.Apply(GetPlayer());
				callback.Invoke();
			});

			processes.Flush();
		}

		public override bool IsContinuable()
		{
			return true;
		}

		/// <summary>
		/// 表示するのに必要な宝箱の種類を取得する
		/// </summary>
		/// <returns>The chest type.</returns>
		public int GetChestType()
		{
			// Maps value to a chest type: 2 or less gives 1, exactly 3 gives 2, and above 3 gives
			// 3, so a value of 5 shows chest type 3.
			if (value <= 2)      return 1;
			else if (value == 3) return 2;
			else if (value > 3)  return 3;
			else                 return 1;
		} 
	}
}
