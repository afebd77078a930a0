using UnityEngine;

/// <summary>
/// The gameplay scene's menus: the home menu with its button prefabs, the missions screen with its
/// three mission rows, and the notifications layer.
/// </summary>
public static partial class Scenes
{
    static partial void Menus()
    {
        GameObject guiCamera = GameObject.FindGameObjectWithTag(Tags.GUICamera);
        // Up from the start, so its message box pool is ready before the first box is asked for.
        NotificationsManager.Instantiate();

        HomeGUIManager home = new GameObject("HomeGUIManager").AddComponent<HomeGUIManager>();
        home.missionsButton = Resources.Load<GameObject>("Prefabs/GUI/HomeScreen/ButtonMissions");
        home.rankingButton = Resources.Load<GameObject>("Prefabs/GUI/HomeScreen/ButtonRanking");
        home.storeButton = Resources.Load<GameObject>("Prefabs/GUI/HomeScreen/ButtonStore");
        home.settingsButton = Resources.Load<GameObject>("Prefabs/GUI/HomeScreen/ButtonSettings");
        home.tapToPlay = Resources.Load<GameObject>("Prefabs/GUI/HomeScreen/TapToPlay");
        home.selveFenLogo = Resources.Load<GameObject>("Prefabs/GUI/HomeScreen/SelveFenLogo");

        MissionScreenManager missions = SelveFenUtils.InstantiatePrefab(Resources.Load<GameObject>("Prefabs/GUI/MissionScreen/MissionScreen"), Vector3.zero).GetComponent<MissionScreenManager>();
        missions.guiCamera = guiCamera.camera;
        GameObject item = Resources.Load<GameObject>("Prefabs/GUI/Missions/MissionItem");
        var rows = new MissionItemController[Constants.MaxNumberRunningMissions];
        for (int i = 0; i < Constants.MaxNumberRunningMissions; i++)
        {
            rows[i] = SelveFenUtils.InstantiatePrefab(item, new Vector3(0, 1.2f - 1.2f * i, 0), missions.board.transform).GetComponent<MissionItemController>();
            rows[i].missionNumber = i;
        }
        missions.mission1 = rows[0];
        missions.mission2 = rows[1];
        missions.mission3 = rows[2];
    }
}
