using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The gameplay scene's HUD, pause screen and game over, under the GUI camera: the HUD hidden
    /// until a run starts it, the pause and game over boards waiting above the screen, each with the
    /// three mission rows and a screen fade of its own.
    /// </summary>
    static partial void Hud()
    {
        GameObject guiCamera = GameObject.FindGameObjectWithTag(Tags.GUICamera);
        Vector3 front = guiCamera.transform.position + new Vector3(0, 0, 10);
        SelveFenUtils.InstantiatePrefab(Resources.Load<GameObject>("Prefabs/GUI/HUD/HUD"), front, guiCamera.transform);

        PauseScreenManager pause = SelveFenUtils.InstantiatePrefab(Resources.Load<GameObject>("Prefabs/GUI/PauseScreen/PauseScreen"), front, guiCamera.transform).GetComponent<PauseScreenManager>();
        pause.guiCamera = guiCamera.camera;
        MissionItemController[] rows = MissionRows(pause.board.transform, front);
        pause.mission1 = rows[0];
        pause.mission2 = rows[1];
        pause.mission3 = rows[2];

        GameOverManager gameOver = SelveFenUtils.InstantiatePrefab(Resources.Load<GameObject>("Prefabs/GUI/GameOver/GameOver"), front, guiCamera.transform).GetComponent<GameOverManager>();
        GameOverBoard board = gameOver.gameOverBoard.GetComponent<GameOverBoard>();
        board.guiCamera = guiCamera.camera;
        rows = MissionRows(board.transform, front);
        board.mission1 = rows[0];
        board.mission2 = rows[1];
        board.mission3 = rows[2];

        GameObject fade = Resources.Load<GameObject>("Prefabs/GUI/Fade");
        SelveFenUtils.InstantiatePrefab(fade, front, pause.transform);
        SelveFenUtils.InstantiatePrefab(fade, front, gameOver.transform);
    }

    /// <summary>The three mission rows of a board, one under the other.</summary>
    static MissionItemController[] MissionRows(Transform board, Vector3 center)
    {
        GameObject item = Resources.Load<GameObject>("Prefabs/GUI/Missions/MissionItem");
        var rows = new MissionItemController[Constants.MaxNumberRunningMissions];
        for (int i = 0; i < Constants.MaxNumberRunningMissions; i++)
        {
            rows[i] = SelveFenUtils.InstantiatePrefab(item, center + new Vector3(0, 1.1f - 1.1f * i, 0), board).GetComponent<MissionItemController>();
            rows[i].missionNumber = i;
        }
        return rows;
    }
}
