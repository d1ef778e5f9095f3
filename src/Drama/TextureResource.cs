/*
 * Pairs an asset name with the material or texture loaded for it. It also adds UITexture helpers
 * that test whether anything is assigned, match an assignment by name, or clear it. DramaUtil
 * builds these records and applies them to UITexture widgets.
 */
#region namespace

using System;

using UnityEngine;

#endregion

namespace Drama
{
    public class TextureResource
    {
        public string _assetName = String.Empty;

        public Material _material = null;

        public Texture _texture = null;
    }

    public static class UITextureExtensions
    {
        // ---- publc static methods ----

        public static bool IsSetTextureResource(this UITexture uiTexture)
        {
            if (uiTexture.mainTexture != null || uiTexture.material != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true when either the main texture or the material has exactly this name. The
        /// texture is checked first, and a null on one side falls through to the other.
        /// </summary>
        public static bool IsSetTextureResource(this UITexture uiTexture, string name)
        {
            if (uiTexture.mainTexture == null || uiTexture.mainTexture.name != name)
            {
                // 次のチェック.
            }
            else
            {
                return true;
            }

            if (uiTexture.material == null || uiTexture.material.name != name)
            {
                // 次のチェック.
            }
            else
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Empties both slots, so both IsSetTextureResource overloads return false afterwards.
        /// </summary>
        public static void ClearTextureResource(this UITexture uiTexture)
        {
            uiTexture.mainTexture = null;
            uiTexture.material = null;
        }
    }
}
