/*
 * Keeps an NGUI widget showing a CRI Mana movie. While the movie is playing or has just finished,
 * each new frame's shader and material properties are copied onto the widget's draw-call material.
 */
using UnityEngine;

/// <summary>CRI Mana UIWidget 更新助手</summary>
public class MovieUIWidgetHelper : MonoBehaviour 
{
    public CriManaPlayer manaPlayer;
    public UIWidget uiWidget;


    // Update is called once per frame
	void Update () 
    {
        if(manaPlayer == null || uiWidget == null)
            return;
        switch (manaPlayer.status)
        {
            case CriManaPlayer.Status.Playing:
            case CriManaPlayer.Status.PlayEnd:
                // frameUpdated limits the copy to frames where the movie produced new output.
                if (manaPlayer.frameUpdated && uiWidget.drawCall != null && uiWidget.drawCall.dynamicMaterial != null)
                {
                    uiWidget.drawCall.dynamicMaterial.shader = manaPlayer.movieMaterial.shader;
                    uiWidget.drawCall.dynamicMaterial.CopyPropertiesFromMaterial(manaPlayer.movieMaterial);
                }
                break;
        }
    }
}
