/*
 * Updates the player's PartyDeck from a dictionary payload. Replace and Override fill the deck in
 * place, creating it first when absent. Remove clears each slot from deck0 to deck8 whose key
 * appears in the payload.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class BodyParserUserDeck : BaseBodyParser
{
    public BodyParserUserDeck() { }

    public override void Replace(object data) 
    {
        Parse(data);
    }
    public override void Override(object data) 
    {
        Parse(data);
    }
    public override void Append(object data) 
    {
        throw new NotImplementedException();
    }

    void Parse(object data)
    {
        Dictionary<string, object> dicdata = data as Dictionary<string, object>;
        
        PlayerInfo player = DataManager.user.player;
        if (player.deck == null)
        {
            player.deck = new PartyDeck();
        }
        Json.ToObject(player.deck, dicdata);
    }

    public override void Remove(object data) 
    {
        Dictionary<string, object> removeDeckInfo = data as Dictionary<string, object>;
        PartyDeck player = DataManager.user.player.deck;
        // Only the presence of a key counts, not its value: {"deck3": null} still removes slot 3,
        // and keys deck9 and above are ignored.
        for (int i = 0; i < 9; i++)
        {
            if (removeDeckInfo.ContainsKey("deck" + i))
            {
                player.remove(i);
            }
        }
    }
}
