/*
 * Shows a mission notification label, passing its text through SelveFenUtils.TrimString with
 * textMaxLength (30) on Start and on every SetDescription.
 */
using UnityEngine;

public class MissionNotificationPopup : MonoBehaviour
{
  public MultipleTextMeshLabel textLabel;
  public readonly int textMaxLength = 30;

  void Start() {
    TrimDescription();
  }

  public void SetDescription(string description) {
    textLabel.Text = description;
    TrimDescription();
  }

  public void TrimDescription() {
    // When Text was never set and is null, the first child TextMesh's current text is used
    // instead.
    textLabel.Text = SelveFenUtils.TrimString(textLabel.Text ?? textLabel.GetComponentInChildren<TextMesh>().text, textMaxLength);
  }
}
