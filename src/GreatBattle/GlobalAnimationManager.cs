/*
 * Keeps one lazily created shared instance that records, per string key, whether an animation has
 * already been shown. BEGIN_BATTLE and BEGIN_BATTLE_INFO_VIEW are ready-made keys. Showed sets a
 * key's flag, Clear resets it, and ClearAll drops every key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GreatBattle
{
    public class GlobalAnimationManager
    {
        private static GlobalAnimationManager _instance;

        public static readonly string BEGIN_BATTLE = "begin_battle";
        public static readonly string BEGIN_BATTLE_INFO_VIEW = "begin_battle_info_view";

        Dictionary<string, Status> _statuses = new Dictionary<string, Status>();

        public class Status
        {
            public bool isAlreadyShowed;
            
            public Status()
            {
            }

            public void Clear()
            {
                isAlreadyShowed = false;
            }
        }

        private GlobalAnimationManager() {
            
        }

        /// <summary>
        /// The constructor is private, so this is the only way to obtain the instance.
        /// </summary>
        public static GlobalAnimationManager GetInstance()
        {
            if (_instance == null){
                _instance = new GlobalAnimationManager();
            }
            return _instance;
        }

        public void Showed(string name){
            GetStatus(name).isAlreadyShowed = true;
        }

        public bool IsAlreadyShowed(string name){
            return GetStatus(name).isAlreadyShowed;
        }

        public Status GetStatus(string name){
            // An unknown name gets a new Status with the flag false, so querying or clearing a
            // never-seen name adds an entry.
            if (!_statuses.ContainsKey(name)){
                _statuses[name] = new Status();
            }
            return _statuses[name];
        }

        public void Clear(string name){
            GetStatus(name).Clear();
        }

        public void ClearAll(){
            // Replaces the dictionary instead of resetting flags, so Status objects returned
            // earlier no longer affect lookups.
            _statuses = new Dictionary<string, Status>();
        }
    }
}
