/*
 * Replaces the player's monthly purchase history with the array parsed from the payload, for both
 * Replace and Override, and then calls update() on each entry.
 */
using System;
using MiniJSON;

public class BodyParserMonthlyPurchase : BaseBodyParser
{
    public BodyParserMonthlyPurchase() { }
    
    public override void Replace(object objData)
    {
        Parse(objData);
    }

    public override void Append(object data)
    {
        throw new NotImplementedException();
    }

    public override void Override(object objData)
    {
        Parse(objData);
    }

    public override void Remove(object data)
    {
        throw new NotImplementedException();
    }
    
    void Parse(object data)
    {
        DataManager.user.player.monthlyPurchase = Json.ToObjectArray<MonthlyPurchaseHistory[]>(data);
        // A payload that parses to null leaves monthlyPurchase null, and no update calls are made.
        if ( DataManager.user.player.monthlyPurchase != null )
        {
            foreach ( var a in DataManager.user.player.monthlyPurchase )
            {
                a.update();
            }
        }
    }
}
