/*
 * Reads two player counters from a dictionary payload: the present count and the total login
 * count. Replace treats the payload as complete and resets any missing counter to 0, while
 * Override changes only the counters whose keys are present.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class BodyParserTmpData : BaseBodyParser
{
    const string kPresentCntKey = "present_cnt";
    const string kLoginTotalKey = "total_login_cnt";
    
    public BodyParserTmpData() { }

    public override void Replace(object data)
    {
        // The payload must be a dictionary, and values are parsed from their string form, so 7 and
        // "7" both give 7.
        var dict = data as Dictionary<string, object>;
        object unuse = null;
        if ( dict.TryGetValue( kPresentCntKey, out unuse ) )
        {
            DataManager.user.player.presentCnt = int.Parse( unuse.ToString() );
        }
        else
        {
            // A missing key means zero under Replace: a payload with only total_login_cnt sets
            // presentCnt to 0.
            DataManager.user.player.presentCnt = 0;
        }
        
        if ( dict.TryGetValue( kLoginTotalKey, out unuse ) )
        {
            DataManager.user.player.loginTotal = int.Parse( unuse.ToString() );
        }
        else
        {
            DataManager.user.player.loginTotal = 0;
        }
    }

    public override void Append(object data)
    {
        throw new NotImplementedException();
    }
    
    public override void Override(object data)
    {
        var dict = data as Dictionary<string, object>;
        object unuse = null;
        // Absent keys leave the current values as they are.
        if ( dict.TryGetValue( kPresentCntKey, out unuse ) )
        {
            DataManager.user.player.presentCnt = int.Parse( unuse.ToString() );
        }
        
        if ( dict.TryGetValue( kLoginTotalKey, out unuse ) )
        {
            DataManager.user.player.loginTotal = int.Parse( unuse.ToString() );
        }
    }
    
    public override void Remove(object data)
    {
        throw new NotImplementedException();
    }	
}
