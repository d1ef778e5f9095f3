/*
 * Maintains DataManager.map._placeCurrentList, with one PlaceCurrent per area_id. Replace hands
 * the list to the base helper. Append merges each incoming area into the entry with the same
 * area_id by concatenating place_id arrays, or adds it as a new area.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class BodyParserPlaceList : BaseBodyParser
{
    public BodyParserPlaceList() { }
    public override void Replace(object data)
    {
        ReplaceImpl<PlaceCurrent>(
            DataManager.map._placeCurrentList, data );
    }
    public override void Override(object data)
    {
        throw new NotImplementedException();
    }
    public override void Append(object data)
    {
        List<PlaceCurrent> placeCurList = DataManager.map._placeCurrentList;
        
        var arrays = Json.ToObjectArray<PlaceCurrent[]>(data);

        foreach( var placeCurrent in arrays )
        {
            PlaceCurrent pc = placeCurList.Find((p) => {
                    return p.area_id == placeCurrent.area_id;
                });
            
            if ( pc != null )
            {
                // Existing ids are kept and the incoming ones are copied after them: [1,2] plus
                // [3] resizes to length 3 and gives [1,2,3]. No check is made for ids already
                // present, so they are copied again.
                int startIdx = pc.place_id.Length;
                int size = startIdx + placeCurrent.place_id.Length;
                Array.Resize<int>( ref pc.place_id, size);
                int[] addPlaceIDArray = placeCurrent.place_id;
                for ( int i = 0; i < addPlaceIDArray.Length; ++i )
                {
                    int placeID = addPlaceIDArray[ i ];
                    pc.place_id[ startIdx + i ] = placeID;
                }
            }
            else
            {
                placeCurList.Add( placeCurrent );
            }
        }
    }
    public override void Remove(object data)
    {
        throw new NotImplementedException();
    }
}
