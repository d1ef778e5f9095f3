/*
 * Builds a fresh ECubeData from the payload for both Replace and Override, calls update() on it,
 * and only then assigns it to the player.
 */
using System;
using MiniJSON;

public class BodyParserStoneCnt : BaseBodyParser
{
    public BodyParserStoneCnt() { }

    public override void Replace(object data)
    {
        Parse(data);
    }

    public override void Append(object data)
    {
        throw new NotImplementedException();
    }

    public override void Override(object data)
    {
        Parse(data);
    }

    public override void Remove(object data)
    {
        throw new NotImplementedException();
    }

    private void Parse(object data)
    {
        // A new object is filled each time, so no field values carry over from the previous eCube.
        ECubeData set = new ECubeData();
        Json.ToObject(set, data);
        set.update();

        DataManager.user.player.eCube = set;
    }
}
