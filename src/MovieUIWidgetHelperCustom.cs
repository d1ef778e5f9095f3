/*
 * While the movie is playing or has ended, copies the controller material's shader and properties
 * onto the widget's draw-call dynamic material each frame.
 */
using UnityEngine;

//Movie用Widgetで描画されるため、マテリアルはMovieUIMaterialクラスで作られるが
//ダイナミックマテリアルのほうへ反映させるようにする.
public class MovieUIWidgetHelperCustom : MonoBehaviour {
	//Movie制御しているCriManaMovieController
	public CriManaMovieController controller;
	//Movie表示しているUIWidget
	public UIWidget uiWidget;

	void Update() {
		if (controller == null || uiWidget == null) {
			return;
		}

		switch (controller.player.status) {
		case CriMana.Player.Status.Playing:
		case CriMana.Player.Status.PlayEnd:
			// If any piece is not ready yet, this frame is skipped and the next frame tries again.
			if (controller.material == null || uiWidget.drawCall == null ||
			    uiWidget.drawCall.dynamicMaterial == null) {
				return;
			}
			uiWidget.drawCall.dynamicMaterial.shader = controller.material.shader;
			uiWidget.drawCall.dynamicMaterial.CopyPropertiesFromMaterial(controller.material);
			break;
		}
	}
}
