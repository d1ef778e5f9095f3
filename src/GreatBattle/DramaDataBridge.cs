/*
 * Gives access, through one lazily created instance, to the current drama data in DataManager:
 * whether there are opening and ending dramas, and passing the drama to SeqEvent. When
 * DataManager.drama is null, SetDramaInfo does nothing and both drama flags read false. Separately
 * it keeps a hasBattle flag that callers set and read.
 */
using UnityEngine;

namespace GreatBattle
{
    public class DramaDataBridge
    {
        /*************************
         * private variables
         */
        bool _hasBattle;

        /************************
         * function define
         */
        private DramaDataBridge()
            :base()
        {
        }
    
        /***********************
         * static variables
         */
        private static DramaDataBridge _instance = null;
    
        /************************
         * function define
         */
        public static DramaDataBridge GetInstance()
        {
            if (_instance == null)
            {
                _instance = new DramaDataBridge();
            }
            
            return _instance;
        }
        
        /**
         * @fn
         * @brief ドラマ情報の設定
         */
        public void SetDramaInfo ()
        {
            // With no drama loaded, SeqEvent is left as it was.
            if(DataManager.drama==null){
                return;
            }
            SeqEvent.SetDramaInfo( DataManager.drama.dramaID, DataManager.drama.chapter, DataManager.drama, 0);
        }
        
        public bool hasOpeningDrama
        {
            get
            {
                // With no drama loaded, no opening drama is reported.
                if(DataManager.drama == null)
                {
                    return false;
                }
                return DataManager.drama.HasOpeningDrama;
            }
        }
        
        public bool hasEndingDrama
        {
            get
            {
                // With no drama loaded, no ending drama is reported.
                if(DataManager.drama == null)
                {
                    return false;
                }
                return DataManager.drama.HasEndingDrama;
            }
        }
        
        /// <summary>
        /// Stored only here, with no link to DataManager, and false until something sets it.
        /// </summary>
        public bool hasBattle 
        {
            get{ return this._hasBattle; }
            set{ this._hasBattle = value;}
        }
        
    }
}
