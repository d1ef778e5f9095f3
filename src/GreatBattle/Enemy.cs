/*
 * Holds one enemy's id, its encounter data and a battle status that starts as Normal. Defeated()
 * and Rematch() overwrite that one status value, so isDefeated and isRematch can never both be
 * true. The encounter data is attached after construction with SetData. totalHp walks every wave
 * in that data and returns the summed scaled hit points.
 */
using UnityEngine;

namespace GreatBattle
{
    public class Enemy
    {
        private int _id;

        private EnesetInfo _eneset;
        private Status _status;

        enum Status
        {
            Normal,
            Defeated,
            Rematch
        }

        public Enemy(int id) {
            _id = id;
            _status = Status.Normal;
        }

        public void SetData(EnesetInfo eneset) {
            _eneset = eneset;
        }

        public void Defeated() {
            _status = Status.Defeated;
        }

        public void Rematch() {
            _status = Status.Rematch;
        }

        public bool isDefeated() {
            return _status == Status.Defeated;
        }

        public bool isRematch() {
            return _status == Status.Rematch;
        }

        public EnesetInfo GetData() {
            return _eneset;
        }

        public int GetWaveSize () {
            // With no data or no waves the size is reported as 1, not 0.
            if (_eneset == null || _eneset.wave == null) return 1;
            return _eneset.wave.Length;
        }

        /// <summary>
        /// エネミー総HPを取得する
        /// 色設定等でHPが変更される為、EnemyParameterで算出
        /// </summary>
        public int totalHp{
            get{
                int totalHp = 0;
                if (_eneset != null && _eneset.wave != null){
                    enemyParameter enemy = null;
                    foreach(WaveInfo w in _eneset.wave){
                        foreach(EnemyInfo ene in w.enemy){
                            // Keeps the last looked-up parameter, so the lookup runs only when
                            // eneid differs from the previous entry.
                            if (enemy == null || enemy.cid != ene.eneid){
                                enemy = DataManager.enemy.get(ene.eneid);
                            }
                            // ene.hp scales the base hp by percent with integer truncation per
                            // entry, e.g. 333 * 50 / 100 = 166.
                            totalHp += enemy.hp * ene.hp /  100;
                        }
                    }
                }
                // The rule multiplier is applied once to the whole sum and floored, e.g. 750 * 1.5
                // = 1125.
                return Mathf.FloorToInt(totalHp * DataManager.battle.rule.strength_hp);
            }
        }

        public int id{
            get{return _id;}
        }
    }
}
