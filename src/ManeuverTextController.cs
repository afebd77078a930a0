/*
 * Owns one on-screen maneuver label showing "name +points". The constructor creates the text
 * through TextMeshUtil and registers itself with ManeuverTextStackController, which re-lays out
 * every label. ChangePoint and ChangeManeuver rewrite the text; ChangeManeuver also pulses its
 * size. CancelManeuver flashes red and then fades, while FinishManeuver only fades. Both end by
 * removing the label from the stack and destroying its object. A label stays in the stack until
 * its fade completes, so EventManeuver's pending count includes labels that are still fading.
 */
using System.Collections.Generic;
using UnityEngine;

public class ManeuverTextController
{
    private GameObject _maneuverTextObject;
    private string _maneuverText;
    private int _maneuverPoint;

    /// <summary>
    /// Base text size used at creation and as the start of the pulse in ChangeManeuver.
    /// </summary>
    private float textSize = 0.35f;
    private float textSizeModifiers = 0.25f;

    public int ManeuverValue
    {
        get { return _maneuverPoint; }
    }

    public GameObject gameObject
    {
        get { return _maneuverTextObject; }
    }


    public ManeuverTextController(string maneuver, int point)
    {
        _maneuverText = maneuver;
        _maneuverPoint = point;
        string displayedText = GetText();
        _maneuverTextObject = TextMeshUtil.Instance.CreateText(displayedText, textSize);
        ManeuverTextStackController.Add(this);
    }

    private string GetText()
    {
        // For example, "Spinning" with 25 points shows "Spinning +25".
        return _maneuverText + " +" + _maneuverPoint;
    }

    public static ManeuverTextController CreateManeuverText(string maneuver, int point)
    {
        return new ManeuverTextController(maneuver, point);
    }

    public void ChangePoint(int point)
    {
        _maneuverPoint = point;
        string displayedText = GetText();
        TextMeshUtil.SetText(_maneuverTextObject, displayedText);
    }
    public void ChangeManeuver( string maneuver )
    {
        _maneuverText = maneuver;
        string displayedText = GetText();
        TextMeshUtil.SetText(_maneuverTextObject, displayedText);
        // Grows from 0.35 to 0.40 over 0.5 s and back, ping-pong, repeated twice; estimated time
        // keeps the pulse running independently of the game's time scale.
        LeanTweenUtil.animateTextMeshSize(_maneuverTextObject, textSize, textSize + 0.05f, 0.5f).setEase(LeanTweenType.easeOutQuad).setRepeat(2).setUseEstimatedTime(true).setLoopPingPong();
    }

    public void CancelManeuver()
    {
        // color change to red
        LeanTweenUtil.animateTextMeshColor(_maneuverTextObject, new Vector3(1, 1, 1), new Vector3(1, 0, 0), 0.8f)
            .setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true).setRepeat(1).setLoopPingPong();
        FinishManeuver(0.5f);
    }

    public void FinishManeuver(float delay = 1.0f)
    {
        // Fades alpha to 0 over 1.8 s after the delay. On completion the label leaves the stack
        // first, so the remaining labels slide up, and then its object is destroyed.
        LeanTweenUtil.animateTextMeshAlpha(_maneuverTextObject, 0, 1.8f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true).setDelay(delay)
            .setOnComplete(() =>
            {
                ManeuverTextStackController.Remove(this);

                TextMeshUtil.DestroyText(_maneuverTextObject);
            });
    }
}
