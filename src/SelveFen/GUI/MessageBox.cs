/*
 * Shows one modal message box built from a Resources prefab. The messageBox property creates it on
 * first use, centred on the GUI camera. Show freezes game time, sets the text and bounces the box
 * in. A click on its button shrinks and destroys the box and restores time. isShown and the
 * NotificationsManager fades mark the open state for other code.
 */
using UnityEngine;

namespace SelveFen.GUI {
  public class MessageBox : MonoBehaviour {
    static GameObject _messageBox = null;
    static GameObject messageBox {
      get {
        // After Destroy, Unity's null check treats the field as null, so the next Show builds a
        // fresh instance.
        if (_messageBox == null) {
          // First instantiate prefab and set position in the world.
          var prefab = Resources.Load<GameObject>("Prefabs/GUI/MessageBox");
          _messageBox = SelveFenUtils.InstantiatePrefab(prefab, new Vector3(0, 0, 1), null);

          // Find GUI camera and position prefab in the middle of the camera.
          if (guiCamera == null) {
            guiCamera = GameObject.FindGameObjectWithTag(Tags.GUICamera);
          }
          var cameraWorldPosition = guiCamera.camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f));
          // z is forced to 0 so the box sits on the GUI plane.
          cameraWorldPosition = new Vector3(cameraWorldPosition.x, cameraWorldPosition.y, 0);
          _messageBox.transform.position = cameraWorldPosition;
        }
        return _messageBox;
      }
    }

    static GameObject guiCamera;
    public static bool isShown = false;

    public static void Show(string message) {
      // With timeScale at 0, gameplay pauses, but the tweens use estimated (unscaled) time, so the
      // box still animates.
      Time.timeScale = 0;
      // Reset messageBox size.
      messageBox.transform.localScale = Vector3.zero;
      // Set message text to the desired string.
      var messageTextMesh = messageBox.GetComponentInChildren<TextMesh>();
      messageTextMesh.text = message;
      // Animate messageBox appearance.
      LeanTween.scale(messageBox, Vector3.one, 0.6f)
        .setEase(LeanTweenType.easeOutBounce).setUseEstimatedTime(true);
      // The handler belongs to this instance's button and is lost when onClicked destroys the box.
      messageBox.GetComponentInChildren<RoundTweenButton>().onClickedHandler += onClicked;
      isShown = true;
      NotificationsManager.Instance.FadeIn();
    }

    static void onClicked() {
      LeanTween.scale(messageBox, Vector3.zero, 0.5f)
        .setEase(LeanTweenType.easeOutCubic)
        .setUseEstimatedTime(true)
        .setOnComplete(() => {
          Destroy(_messageBox);
          Time.timeScale = 1;
          isShown = false;
          NotificationsManager.Instance.FadeOut();
        });
    }
  }
}
