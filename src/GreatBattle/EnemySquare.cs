/*
 * Binds an enemy to a board square and queues the asset loads that enemy needs. SetData stores the
 * square and enemy ids and creates the Enemy. It then reads the enemy's parameters and registers
 * requests for its character model, its main weapon and, for riders, its mount model. For example,
 * main weapon 12 requests "wac_weapon12_body".
 */
using System.Collections.Generic;

namespace GreatBattle
{
    public class EnemySquare
    {
        private int _squareId;
        private int _enemyId;
        private Enemy _enemy;
        private List<string> _resourceNames = new List<string>();

        public EnemySquare()
        {
        }

        public void SetData(int squareId, int enemyMasterId)
        {
            _squareId = squareId;
            // Passes _enemyId, assigned from the enemyMasterId argument.
            _enemyId = enemyMasterId;
            SetEnemy(_enemyId);

            // 仮のID
            int rightEnemyId = (enemyMasterId == 0)? 80001 : enemyMasterId;
            // An enemy id of 0 is replaced by a fixed id for this parameter lookup only; _enemyId
            // and the Enemy object keep 0.
            enemyParameter enemyData = DataManager.enemy.@get(rightEnemyId);

            //騎乗データ
            horseParameter riding = DataManager.other.GetHorse(enemyData.horse_id);

            //フィールド、キャラクターバトルモデル取得
            if (enemyData.model_name.Contains("enemy")) {
                AssetRequestPool.GetInstance().Register("Bundle/Character", enemyData.model_name);
            }
            else {
                AssetRequestPool.GetInstance().Register("Bundle/Character", enemyData.model_name);
            }

            //武器の取得
            AssetRequestPool.GetInstance().Register("Bundle/Weapon", string.Format("wac_weapon{0}_body", enemyData.main_weapon_id));

            //ライダーなら騎乗モデルの取得
            if(riding != null && enemyData.job_type == JobType.Rider) {
                // The mount model is registered only when horse data exists and the job is Rider.
                AssetRequestPool.GetInstance().Register("Bundle/Character", riding.model_name);
            }
        }

        /// <summary>
        /// 外部アセットをロードして取得したリソース名のリスト
        /// </summary>
        public string GetResourceName(int index)
        {
            return _resourceNames[index];
        }

        public void DefeatEnemy()
        {
            _enemy.Defeated();
        }

        public int id
        {
            get { return _squareId; }
        }

        public Enemy enemy
        {
            get { return _enemy; }
        }

        private void SetEnemy(int id)
        {
            _enemy = new Enemy(id);
        }
    }
}
