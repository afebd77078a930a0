/*
 * Keeps the static list of live maneuver labels and lays them out as a vertical stack. Add and
 * Remove change the list and then re-run the layout, tweening every label to its slot.
 * GetNumberOfManeuvers reports the list size, which EventManeuver uses to hold its finish while
 * labels are shown. The state is static, so it is shared by every label in the game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ManeuverTextStackController
{
    /// <summary>
    /// Created lazily on the first Add; until then the count is 0 and Remove does nothing.
    /// </summary>
    private static List<ManeuverTextController> textControllerList = null;
	
    public static void Add(ManeuverTextController textController)
	{
        if (textControllerList == null)
        {
            textControllerList = new List<ManeuverTextController>();
        }
        textControllerList.Add(textController);
        UpdateTextStack();
	}

    public static void Remove(ManeuverTextController textController)
    {
        if (textControllerList == null || textController == null)
        {
            return;
        }
        if (textControllerList.Contains(textController))
        {
            textControllerList.Remove(textController);
        }
        UpdateTextStack();
    }

    public static int GetNumberOfManeuvers()
    {
        if (textControllerList == null)
        {
            return 0;
        }
        return textControllerList.Count;
    }

    /// <summary>
    /// Labels sit at viewport x 0.5, starting at y 0.3 and dropping 0.06 each. For example, three
    /// labels land at 0.3, 0.24 and 0.18. Each slides in over 0.2 s from 0.25 lower, moving from z
    /// 10 to -10. Null entries or labels without an object take no slot. The return value is the
    /// next free y.
    /// </summary>
    private static float UpdateTextStack(List<ManeuverTextController> controllersList, float initialPosY = 0.3f)
    {
        const float posX = 0.5f;
        float posY = initialPosY;
        for (int i = 0; i < controllersList.Count; i++)
        {
            ManeuverTextController mtc = controllersList[i];
            if (mtc != null && mtc.gameObject != null)
            {
                LeanTweenUtil.animateTo(mtc.gameObject, new Vector3(posX, posY, 0f)
                                                            .FromViewportToWorld().SetZ(-10f), 0.2f)
                             .setFrom(new Vector3(posX, posY - 0.25f, 0)
                                                            .FromViewportToWorld().SetZ(10f))
                             .setEase(LeanTweenType.easeOutQuad);
                posY -= 0.06f;
            }
        }
        return posY;
    }

    /// <summary>
    /// Callers only reach this after the list exists, since Add creates it and Remove returns early
    /// on null.
    /// </summary>
    private static void UpdateTextStack()
    {
        float posY = 0.3f;
        posY = UpdateTextStack(textControllerList, posY);
    }
}
