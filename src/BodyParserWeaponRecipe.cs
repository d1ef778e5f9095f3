/*
 * Maintains the player's weapon recipe info. Replace fills the existing WeaponRecipeInfo in place,
 * creating it when absent. Append parses the payload into a new WeaponRecipeInfo and merges its
 * recipe_id_ary into the player's, adding only ids not already present.
 */
using MiniJSON;
using System;
using System.Collections.Generic;

public class BodyParserWeaponRecipe : BaseBodyParser
{
	public BodyParserWeaponRecipe() { }

	public override void Replace(object objData)
	{
		Dictionary<string, object> recipe = objData as Dictionary<string, object>;

		if (recipe != null)
		{
			PlayerInfo _player = DataManager.user.player;
			if (_player.weaponRecipe == null)
			{
				_player.weaponRecipe = new WeaponRecipeInfo();
			}
			Json.ToObject(_player.weaponRecipe, recipe);
		}
	}
    public override void Override(object objData)
    {
        throw new NotImplementedException();
    }
	public override void Append(object objData)
	{
		var recipe = new WeaponRecipeInfo(); 
		var recipeInfo = objData as Dictionary<string, object>;
		if (recipeInfo != null)
		{
			Json.ToObject(recipe, recipeInfo);
		}
		// Without incoming recipe ids, the player's recipes are left unchanged.
		if(recipe.recipe_id_ary != null)
		{
			if (DataManager.user.player.weaponRecipe == null || DataManager.user.player.weaponRecipe.recipe_id_ary == null)
			{
                // When the player has no recipe ids yet, the parsed recipe replaces the whole
                // object.
                DataManager.user.player.weaponRecipe = recipe;
			}
			else
			{
				int totalnum = DataManager.user.player.weaponRecipe.recipe_id_ary.Length;

                foreach (var array in recipe.recipe_id_ary)
				{
					bool isContain = false;
					// totalnum grows with each added id, so an id repeated in the same payload is
					// added once: existing [10,11] plus incoming [11,12,12] gives [10,11,12].
					for(int i = 0; i < totalnum; ++i)
					{
						if(array == DataManager.user.player.weaponRecipe.recipe_id_ary[i])
						{
							isContain = true;
							break;
						}
					}

					if(!isContain)
					{
                        Array.Resize<int>(ref DataManager.user.player.weaponRecipe.recipe_id_ary, totalnum + 1);
						DataManager.user.player.weaponRecipe.recipe_id_ary[totalnum] = array;
						totalnum++;
					}
				}
			}
		}
		
	}
	public override void Remove(object data) 
	{ 
        throw new NotImplementedException();
	}
}
