/*
 * Keeps the player's present list and present count in step with server payloads. Replace swaps in
 * the parsed PresentInfo array. Remove collects the "idx" values, records the items of the
 * matching presents in DataManager.localPresent as the last received items, and then removes those
 * presents from the list. Both recompute presentCnt from the array length.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class BodyParserPresentList : BaseBodyParser
{
    const string kIDKey = "error";
    
    public BodyParserPresentList() { }
    
    public override void Replace(object data)
    {
        var player = DataManager.user.player;
        player.presentList = ReplaceImpl<PresentInfo>(data);
        player.presentCnt = player.presentList != null ? player.presentList.Length : 0;
    }
    
    public override void Remove(object data)
    {
        // present_recv only sets the starting capacity of the index list; more indices can still
        // be added.
        int presentRecv = DataManager.config.present_recv;
        List<int>	removeList			= new List<int>(presentRecv);
        List<object> removePresentList	= data as List<object>;

        foreach (object objData in removePresentList)
        {
            Dictionary<string, object> infomation	= objData as Dictionary<string, object>;
            string		removeIdx		= infomation["idx"].ToString();
            int			idx;
            // An idx that does not parse as an int is skipped, so it is never recorded as
            // received.
            if (int.TryParse(removeIdx, out idx))
            {
                removeList.Add(idx);
            }
        }
        
        var player = DataManager.user.player;
        PresentInfo[] presentArr = player.presentList;
        if ( presentArr != null )
        {
            // The received item list is cleared so it holds only this batch, while
            // _lastReceivedIdxList keeps growing without being cleared.
            List<ItemDetail> receivedItemList = DataManager.localPresent._lastReceivedItemList;
            receivedItemList.Clear();
            removeList.ForEach((idx)=> {
                        // Each requested idx is looked up before removal; an idx with no matching
                        // present adds nothing.
                        var p = Array.Find<PresentInfo>( presentArr, (e) => { return e.idx == idx; } );
                        if ( p != null )
                        {
                            receivedItemList.Add( p.data );
                            DataManager.localPresent._lastReceivedIdxList.Add( idx );
                        }
                    } );
            
            // RemoveImpl matches on each present's _uniqueKey (its idx) and does not read kIDKey.
            player.presentList = RemoveImpl<PresentInfo>(
                player.presentList, data, kIDKey );
        }
        // A null list gives a count of 0.
        player.presentCnt = player.presentList != null ? player.presentList.Length : 0;
    }

    public override void Append(object data)
    {
        throw new NotImplementedException();
    }
    
    public override void Override(object data)
    {
        throw new NotImplementedException ();
    }
}
