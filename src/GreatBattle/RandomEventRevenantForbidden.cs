/*
 * Clears the player's buffs, then forbids characters of one attribute. The animation applies the
 * last server response to the player only after its effect finishes, then invokes the callback.
 * The event is never counted as good and always reports itself as continuable.
 */
using System;
using UnityEngine;

namespace GreatBattle
{
	public class RandomEventRevenantForbidden : RandomEvent
	{
		public PlayerPartyCharacter.Attribute attribute;

		public static RandomEventRevenantForbidden Create(int id, PlayerPartyCharacter.Attribute attribute)
		{
			var random = new RandomEventRevenantForbidden();
			random.id = id;
			random.attribute = attribute;
			return random;
		}

		public override void Occur()
		{
			base.Occur();
			GetPlayer().ResetAllBuff();
			GetPlayer().ForbidCharacters(attribute);
		}

		public override void PlayAnimation(Action callback)
		{
			var effect = EffectView.PlayEffect(ResourceManager.Prefab.RandomEventRevenantForbidden, () =>
			{
				var response = MetaDataManager.GetInstance().lastResponse;
				response.Apply(GetPlayer());
				callback.Invoke();
			});

			var showEvent = effect.GetComponent<GreatBattleShowEventRevenantForbidden>();
			showEvent.SetText(GetText());
		}

	    public override bool IsGoodEvent()
	    {
	        return false;
	    }

		public override bool IsContinuable()
		{
			return true;
		}
	}
}
