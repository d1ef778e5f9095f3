/*
 * Keeps DataManager.mission._gaMissionInfoList in step with server payloads, where a mission is
 * identified by the pair mission_id and daily_idx. Replace and Append hand the list to the base
 * helpers. Override updates the entry matching that pair or adds a new one. Remove deletes by the
 * pair, or, when daily_idx is absent, deletes every entry with the mission_id.
 */
using System.Collections.Generic;
using MiniJSON;

public class BodyParserMissionList : BaseBodyParser
{
    const string kIDKey = "mission_id";
    const string kIDKey2 = "daily_idx";
    
    public BodyParserMissionList() { }
    public override void Replace(object data)
    {
        ReplaceImpl<GameMissionInfo>(
            DataManager.mission._gaMissionInfoList, data );
    }
    public override void Override(object data)
    {
        List<object> dataList = data as List<object>;
        if (dataList == null)
        {
            return;
        }

        List<GameMissionInfo> gaMissionInfoList = DataManager.mission._gaMissionInfoList;
        foreach (var objData in dataList)
        {
            var info = objData as Dictionary<string, object>;
            GameMissionInfo missionInfo = null;
            // Only entries carrying both keys can match an existing mission; without them a new
            // GameMissionInfo is added.
            if (info.ContainsKey(kIDKey) && info.ContainsKey(kIDKey2))
            {
                int missionID = int.Parse(info[kIDKey].ToString());
                int dailyIdx = int.Parse(info[kIDKey2].ToString());
                missionInfo = gaMissionInfoList.Find((p) =>
                    {
                        return (p.mission_id == missionID) && (p.daily_idx == dailyIdx);
                    });
            }
            // The new entry joins the list before its fields are filled, so the object in the list
            // is the one populated below.
            if (missionInfo == null)
            {
                missionInfo = new GameMissionInfo();
                gaMissionInfoList.Add( missionInfo );
            }
            // The matched or new object is filled in place, so other references to it see the new
            // values.
            MiniJSON.Json.ToObject(missionInfo, objData);
        }
    }
    public override void Append(object data)
    {
        AppendImpl<GameMissionInfo>(
            DataManager.mission._gaMissionInfoList, data);
    }
    public override void Remove(object data)
    {
        List<object> dataList = data as List<object>;
        if (dataList == null)
        {
            return;
        }
        
        List<GameMissionInfo> gaMissionInfoList = DataManager.mission._gaMissionInfoList;
        foreach ( var objData in dataList )
        {
            var info = objData as Dictionary<string, object>;
            if ( info.ContainsKey( kIDKey ) && info.ContainsKey( kIDKey2 ) )
            {
                int missionID = int.Parse( info[ kIDKey ].ToString() );
                int dailyIdx = int.Parse( info[ kIDKey2 ].ToString() );
                // FindIndex takes the first match, so a paired key removes one entry:
                // {mission_id:5, daily_idx:2} removes one entry, while {mission_id:5} alone
                // removes every entry with mission_id 5.
                int index = gaMissionInfoList.FindIndex((p) => {
                        return (p.mission_id == missionID) && (p.daily_idx == dailyIdx);
                    });
                
                if ( index >= 0 ) 
                {
                    gaMissionInfoList.RemoveAt( index );
                }
            }
            else if ( info.ContainsKey( kIDKey ) && !info.ContainsKey( kIDKey2 ) )
            {
                int missionID = int.Parse( info[ kIDKey ].ToString() );
                gaMissionInfoList.RemoveAll( (p)=>{
                        return p.mission_id == missionID ;
                    } );
            }
            
        }
    }
}
