/*
 * Fills the start banner's title and title-effect textures for the current battle. Start reads the
 * eight name/texture pairs from AssetTexturePairs and loads each texture through TextureManager.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GreatBattle
{
public class StartEffectView : EffectView {

    /// <summary>
    /// Links a texture asset name to the UITexture that should display it.
    /// </summary>
    public class AssetPair {
        public string name = string.Empty;
        public UITexture targetTexture = null;
    }

    [SerializeField]
    UITexture _title01 = null;

    [SerializeField]
    UITexture _title02 = null;

    [SerializeField]
    UITexture _title03 = null;

    [SerializeField]
    UITexture _title04 = null;

    [SerializeField]
    UITexture _titleEffect01 = null;

    [SerializeField]
    UITexture _titleEffect02 = null;

    [SerializeField]
    UITexture _titleEffect03 = null;

    [SerializeField]
    UITexture _titleEffect04 = null;

    /// <summary>
    /// Builds a new list on every read. Names embed the current battle id padded to four digits, so
    /// id 12 gives gbt_0012_start_00 through gbt_0012_start_03.
    /// </summary>
    public List<AssetPair> AssetTexturePairs {
        get {
            int id = MetaDataManager.GetInstance().GetCurrentGreatBattleId();
            // A negative id yields an empty list, so Start assigns no textures.
            if (id < 0) {
                return new List<AssetPair>();
            }

            List<AssetPair> list = new List<AssetPair>();

            // The four title textures take suffixes 00 to 03 in order.
            list.Add(new AssetPair() { name = string.Format("gbt_{0:D4}_start_00", id), targetTexture = _title01 });
            list.Add(new AssetPair() { name = string.Format("gbt_{0:D4}_start_01", id), targetTexture = _title02 });
            list.Add(new AssetPair() { name = string.Format("gbt_{0:D4}_start_02", id), targetTexture = _title03 });
            list.Add(new AssetPair() { name = string.Format("gbt_{0:D4}_start_03", id), targetTexture = _title04 });

            // Each effect texture reuses the same asset name as the title at the same position, so
            // both layers show one image.
            list.Add(new AssetPair() { name = string.Format("gbt_{0:D4}_start_00", id), targetTexture = _titleEffect01 });
            list.Add(new AssetPair() { name = string.Format("gbt_{0:D4}_start_01", id), targetTexture = _titleEffect02 });
            list.Add(new AssetPair() { name = string.Format("gbt_{0:D4}_start_02", id), targetTexture = _titleEffect03 });
            list.Add(new AssetPair() { name = string.Format("gbt_{0:D4}_start_03", id), targetTexture = _titleEffect04 });

            return list;
        }
    }

    /// <summary>
    /// Runs once, so later changes to the battle id do not reload the textures.
    /// </summary>
    void Start() {
        foreach (AssetPair pair in AssetTexturePairs) {
            pair.targetTexture.mainTexture = TextureManager.GetTexture(pair.name);
        }
    }

    void Update() {
    }
};

} // namespace GreatBattle {
