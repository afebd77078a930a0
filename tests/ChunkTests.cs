/*
 * Checks the level-chunk pipeline end to end. Chunks built in memory, or taken from editor scene
 * objects, are written to XML and read back with equal metadata and elements. The loader is fed
 * hand-written XML under a German culture, and the analyzer's checkpoint, distance and power-up
 * figures are checked on small chunks. The shipped chunk sets are loaded from Resources and
 * checked against the generators' needs, and a level-editor drag is driven frame by frame through
 * the engine loop. The helpers build chunks and elements and flatten them into arrays and tuples,
 * so Assert.Equal compares them field by field.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChunkTests : EngineTest
{
    const string Elements = "Prefabs/Gameplay/GameElements/";

    /// <summary>
    /// Tests name an element by its path under the game elements folder; zero rotation and unit
    /// scale keep each read-back comparison on the values a test changes.
    /// </summary>
    static GameElementData Element(string path, float x, float y = 1, int layer = 1)
    {
        return new GameElementData { prefabPath = Elements + path, layer = layer, position = new Vector3(x, y, 0), eulerAngles = Vector3.zero, scale = Vector3.one };
    }

    /// <summary>
    /// Margins are vectors on the x axis, so Chunk(0.5f, 22.25f) gives leftMargin (0.5, 0, 0) and
    /// rightMargin (22.25, 0, 0), the same form the loader's Margins left and right attributes take
    /// in the culture test.
    /// </summary>
    static LevelChunkData Chunk(float left, float right, params GameElementData[] elements)
    {
        return new LevelChunkData { leftMargin = Vector3.right * left, rightMargin = Vector3.right * right, gameElements = new ArrayList(elements) };
    }

    /// <summary>
    /// Puts the metadata in a fixed order so that two chunks compare as arrays; the edited chunk's
    /// expected array below lists its values in this same order, with the checkpoint flag ninth.
    /// </summary>
    static object[] Meta(LevelChunkData d)
    {
        return new object[] { d.guid, d.name, d.creationDate, d.lastEditDate, d.originalAuthor, d.lastAuthor, d.difficultyLevel, d.hasWowMoment, d.hasCheckpoint, d.leftMargin, d.rightMargin };
    }

    /// <summary>
    /// Flattens elements to tuples of their fields, so equality is by value and in order, whatever
    /// GameElementData's own Equals does; a reader that reorders elements fails.
    /// </summary>
    static (string, int, Vector3, Vector3, Vector3)[] Items(IEnumerable elements)
    {
        return elements.Cast<GameElementData>().Select(e => (e.prefabPath, e.layer, e.position, e.eulerAngles, e.scale)).ToArray();
    }

    /// <summary>
    /// Two writers are checked: LevelChunkData.GenerateLevelXML from a chunk in memory, and
    /// XMLGenerator from the editor's globals and the scene's Layer objects, whose elements must
    /// also appear unchanged in the brush file it writes.
    /// </summary>
    [Fact]
    public void AChunkWrittenFromDataOrFromTheEditorReadsBackEqual()
    {
        // The island gets a rotation and a non-unit scale after building, so the check covers
        // those fields being carried through the file and not only their defaults.
        LevelChunkData data = Chunk(0.5f, 22.25f, Element("Collectibles/Coin", 2.5f, 1.75f, 2), Element("Obstacles/Isles/Island_Short", 10, -0.7f));
        ((GameElementData)data.gameElements[1]).eulerAngles = new Vector3(0, 0, 15.5f);
        ((GameElementData)data.gameElements[1]).scale = new Vector3(1.5f, 1, 1);
        data.guid = "5f0c"; data.name = "Data"; data.originalAuthor = "Ann"; data.lastAuthor = "Bob";
        data.creationDate = new DateTime(2014, 6, 2); data.lastEditDate = new DateTime(2014, 7, 14);
        data.difficultyLevel = 4; data.hasWowMoment = true; data.hasCheckpoint = true;
        Directory.CreateDirectory(DataPath);
        data.GenerateLevelXML(DataPath + "/");
        // The file is named from the chunk's name and GUID: level_chunk_Data_{5f0c}.xml here.
        LevelChunkData read = LevelChunkLoader.LoadLevelChunk(File.ReadAllText(Path.Combine(DataPath, "level_chunk_Data_{5f0c}.xml")));
        Assert.Equal(Meta(data), Meta(read));
        Assert.Equal(Items(data.gameElements), Items(read.gameElements));

        LevelEditorGlobals.currentChunkGUID = "9a1b"; LevelEditorGlobals.currentChunkName = "Edited";
        LevelEditorGlobals.currentChunkCreated = new DateTime(2014, 1, 30); LevelEditorGlobals.currentChunkLastEdited = new DateTime(2014, 2, 3);
        LevelEditorGlobals.currentChunkOriginalAuthor = "Ann"; LevelEditorGlobals.currentChunkLastAuthor = "Cy";
        LevelEditorGlobals.currentChunkDifficulty = 7; LevelEditorGlobals.currentChunkWow = false; LevelEditorGlobals.currentChunkHasExtender = true;
        // levelData holds no elements, only the margins the edited chunk is expected to carry (0
        // and 24.5); the elements come from the scene.
        LevelEditorGlobals.levelData = Chunk(0, 24.5f);
        // Layer n is scaled n times along x, so its children's local and world positions differ:
        // in Layer2, a child set to world x 7 sits at local x 3.5, and the writer must store the
        // world values the expected tuples take.
        foreach (int n in new[] { 1, 2 })
        {
            var layer = new GameObject("Layer" + n) { tag = Tags.Layer };
            layer.transform.localScale = new Vector3(n, 1, 1);
            foreach (float x in new[] { 3.5f * n, 8.25f * n })
            {
                // Children carry the clone name a scene instance has, and the expected prefabPath
                // drops the (Clone) suffix.
                var child = new GameObject(Elements + "Obstacles/Boxes/Box_Wood(Clone)");
                // Parenting keeps the child's world scale of one, so its lossyScale stays (1, 1,
                // 1) under either layer.
                child.transform.parent = layer.transform;
                child.transform.position = new Vector3(x, 0.5f, 0);
                child.transform.eulerAngles = new Vector3(0, 0, 15 * n);
            }
        }
        // The expected layer numbers follow FindGameObjectsWithTag's order plus one, and each
        // element's values are read from the child's world transform.
        var expected = GameObject.FindGameObjectsWithTag(Tags.Layer).SelectMany((l, i) => Enumerable.Range(0, l.transform.childCount).Select(c => l.transform.GetChild(c))
            .Select(t => (Elements + "Obstacles/Boxes/Box_Wood", i + 1, t.position, t.eulerAngles, t.lossyScale))).ToArray();

        // The generator writes into LevelEditorData folders relative to the working directory, so
        // the test moves there and restores the directory in finally, keeping other tests'
        // relative paths intact.
        string before = Directory.GetCurrentDirectory();
        Directory.CreateDirectory(Path.Combine(DataPath, "LevelEditorData", "LevelChunks"));
        Directory.CreateDirectory(Path.Combine(DataPath, "LevelEditorData", "Brushes"));
        try
        {
            Directory.SetCurrentDirectory(DataPath);
            // The returned name is the chunk name taken from the globals.
            Assert.Equal("Edited", XMLGenerator.GenerateLevelXML());
            XMLGenerator.GenerateBrushXML();
        }
        finally { Directory.SetCurrentDirectory(before); }
        read = LevelChunkLoader.LoadLevelChunk(File.ReadAllText(Path.Combine(DataPath, "LevelEditorData", "LevelChunks", "level_chunk_Edited_{9a1b}.xml")));
        // currentChunkHasExtender = true comes back as the ninth entry, hasCheckpoint.
        Assert.Equal(new object[] { "9a1b", "Edited", new DateTime(2014, 1, 30), new DateTime(2014, 2, 3), "Ann", "Cy", 7, false, true, Vector3.zero, Vector3.right * 24.5f }, Meta(read));
        Assert.Equal(expected, Items(read.gameElements));
        // Single fails unless exactly one brush file matching brush_*.xml was written, since the
        // test does not fix the brush file's name.
        string brush = Directory.GetFiles(Path.Combine(DataPath, "LevelEditorData", "Brushes"), "brush_*.xml").Single();
        Assert.Equal(expected, Items(BrushManager.LoadBrush(File.ReadAllText(brush))));
    }

    /// <summary>
    /// Under de-DE the decimal separator is a comma, so values such as 1.5 or 20.25 would be
    /// misread unless the loader parses with the invariant culture; the finally restores the
    /// culture for later tests.
    /// </summary>
    [Fact]
    public void TheLoaderReadsInvariantNumbersAndTakesHasTimeExtenderAsHasCheckpoint()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // One element a line, as XMLGenerator writes: the forward-only reader skips an element that follows the last one at once.
            LevelChunkData read = LevelChunkLoader.LoadLevelChunk(@"<Level><Meta>
                <GUID>g</GUID>
                <Name>n</Name>
                <DateOfCreation Year=""2014"" Month=""6"" Day=""2"" /><DateOfLastEdit Year=""2014"" Month=""7"" Day=""1"" />
                <OriginalAuthor>a</OriginalAuthor>
                <LastAuthor>b</LastAuthor>
                </Meta><MetaJalremex><DifficultyLevel>3</DifficultyLevel>
                <HasWowMoment>false</HasWowMoment>
                <HasTimeExtender>true</HasTimeExtender>
                </MetaJalremex><Margins left=""1.5"" right=""20.25"" /><Objects />
                <GameObject prefabPath=""P/Coin"" Layer=""2""><Transform><Position X=""2.5"" Y=""-0.75"" Z=""0"" /><Rotation X=""0"" Y=""0"" Z=""0.5"" /><Scale X=""1"" Y=""1.5"" Z=""1"" /></Transform></GameObject></Level>");
            // The HasTimeExtender element sets hasCheckpoint.
            Assert.True(read.hasCheckpoint);
            Assert.Equal(new Vector3(1.5f, 0, 0), read.leftMargin);
            Assert.Equal(new Vector3(20.25f, 0, 0), read.rightMargin);
            // The Rotation element is read as Euler angles: Z=0.5 becomes (0, 0, 0.5).
            Assert.Equal(new[] { ("P/Coin", 2, new Vector3(2.5f, -0.75f, 0), new Vector3(0, 0, 0.5f), new Vector3(1, 1.5f, 1)) }, Items(read.gameElements));
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    /// <summary>
    /// AnalyzeMetadata runs twice and must give the same figures, so its counts are reset on each
    /// run rather than added to.
    /// </summary>
    [Fact]
    public void TheAnalyzerTakesTheNearestCheckpointAndCountsTimeAndPowerUps()
    {
        // With checkpoints at x 7 and x 3, the one at 3 gives distanceToReachCheckpoint 3. The
        // power-ups are 1 frozen clock, 2 magnets and 1 double coins, 4 in all. The crossing
        // distance is the right margin minus the left, 50 - 5 = 45.
        LevelChunkData full = Chunk(5, 50, Element("Obstacles/Bonus/Checkpoint", 7), Element("Obstacles/Bonus/Checkpoint", 3), Element("Obstacles/Bonus/BonusRing", 12),
            Element("Obstacles/Ramps/Ramp", 14), Element("PowerUps/PowerUp_FrozenClock", 20), Element("PowerUps/PowerUp_Magnet", 22), Element("PowerUps/PowerUp_Magnet", 24),
            Element("PowerUps/PowerUp_DoubleCoins", 26));
        LevelChunkData plain = Chunk(0, 18, Element("Collectibles/Coin", 2));
        // The flag is set by hand, but the chunk holds no checkpoint element, so the analyzer must
        // clear it to false and report -1 for the distance.
        plain.hasCheckpoint = true;
        LevelChunkData[] chunks = { full, plain };

        LevelChunksAnalyzer.AnalyzeMetadata(chunks);
        LevelChunksAnalyzer.AnalyzeMetadata(chunks);
        Assert.Equal(new object[] { true, 3f, 45f, 14f, 1, 2, 1, 4 }, new object[] { full.hasCheckpoint, full.distanceToReachCheckpoint, full.estimatedDistanceToCross,
            full.estimatedAdditionalTime, full.totalFrozenPowerUp, full.totalMagnetPowerUp, full.totalDoubleCoinPowerUp, full.totalPowerUps });
        Assert.Equal(new object[] { false, -1f, 18f, 0f, 0 }, new object[] { plain.hasCheckpoint, plain.distanceToReachCheckpoint, plain.estimatedDistanceToCross,
            plain.estimatedAdditionalTime, plain.totalPowerUps });
    }

    /// <summary>
    /// Loads every chunk file under a Resources folder and runs the analyzer on them. Each
    /// element's prefab folder, the path up to its last slash, must be one of the known game
    /// element folders, so a misspelled or moved prefab path fails here. NotEmpty keeps a wrong
    /// folder name from passing with no files.
    /// </summary>
    static LevelChunkData[] Shipped(string folder)
    {
        TextAsset[] files = Resources.LoadAll<TextAsset>(folder);
        Assert.NotEmpty(files);
        LevelChunkData[] chunks = LevelChunksAnalyzer.AnalyzeMetadata(files.Select(f => LevelChunkLoader.LoadLevelChunk(f)).ToArray());
        string[] folders = { "Collectibles", "PowerUps", "Obstacles/Boxes", "Obstacles/Isles", "Obstacles/Platforms", "Obstacles/Ramps", "Obstacles/Bonus", "Obstacles/Bombs", "Obstacles/Poles" };
        Assert.All(chunks.SelectMany(c => c.gameElements.Cast<GameElementData>()),
            e => Assert.Contains(e.prefabPath.Substring(0, e.prefabPath.LastIndexOf('/')), folders.Select(f => Elements + f)));
        return chunks;
    }

    [Fact]
    public void EveryShippedChunkLoadsAndTheSetServesTheGenerators()
    {
        LevelChunkData[] chunks = Shipped("LevelChunks");
        LevelChunkData[] open = chunks.Where(c => !c.hasCheckpoint).ToArray();
        // Chunks without a checkpoint must cover every difficulty from 0 to 9.
        Assert.Equal(Enumerable.Range(0, 10), open.Select(c => c.difficultyLevel).Distinct().OrderBy(d => d));
        // 60 - d > 14 means a crossing distance under 46: a chunk exactly 46 long fails.
        Assert.All(open, c => Assert.True(60 - c.estimatedDistanceToCross > 14, c.name + " never fits the first checkpoint budget"));
        // At least one checkpoint chunk must reach its checkpoint within 2 units.
        Assert.Contains(chunks, c => c.hasCheckpoint && c.distanceToReachCheckpoint < 2);
        Assert.Contains(chunks, c => c.totalMagnetPowerUp > 0);
        Assert.Contains(chunks, c => c.totalFrozenPowerUp > 0);
        Assert.Contains(chunks, c => c.totalDoubleCoinPowerUp > 0);
        Assert.Contains(chunks, c => c.gameElements.Cast<GameElementData>().Any(e => e.prefabPath.EndsWith("Island_Short")));

        // Camera.main needs a camera tagged MainCamera; start is the world x one and a half screen
        // widths from the screen's left edge.
        new GameObject("Main Camera") { tag = Tags.MainCamera }.AddComponent<Camera>();
        float start = Camera.main.ViewportToWorldPoint(new Vector3(1.5f, 0, 0)).x;
        LevelChunkData tutorial = Assert.Single(Shipped("Tutorial"));
        // Counted from that start, the tutorial's checkpoint must land at a world x from 196 to
        // 247, and its right margin must lie beyond 247.
        Assert.InRange(start + tutorial.distanceToReachCheckpoint, 196, 247);
        Assert.True(start + tutorial.rightMargin.x > 247);
        LevelChunkData headStart = Assert.Single(Shipped("HeadStart"));
        // Every element of the head start chunk must be a coin.
        Assert.All(headStart.gameElements.Cast<GameElementData>(), e => Assert.Equal(Elements + "Collectibles/Coin", e.prefabPath));
    }

    /// <summary>
    /// Frames are driven one EngineLoop.Step at a time, with the pointer and keys set before each
    /// step so that frame sees them.
    /// </summary>
    [Fact]
    public void DraggingTheSelectionFollowsTheMouseKeepsIslandsOnTheWaterAndAClickDropsAndDeselects()
    {
        new GameObject("Main Camera") { tag = Tags.MainCamera }.AddComponent<Camera>();
        var editor = new GameObject("LevelEditor");
        editor.AddComponent<LevelEditorManager>();
        PrefabsManager prefabs = editor.AddComponent<PrefabsManager>();
        var island = new GameObject(Elements + "Obstacles/Isles/Island_Short(Clone)");
        island.transform.position = new Vector3(2, 3, 10);
        island.AddComponent<DragObject>();
        prefabs.GetSelectedObjects().Add(island);
        EngineLoop.Step();

        Vector3 from = new Vector3(400, 300, 0), to = new Vector3(560, 380, 0);
        // Pressing M with the pointer up starts moving the selection; the next frame, with the
        // pointer moved, applies the move.
        Input.SetPointer(from, false);
        Input.PressKey(KeyCode.M);
        EngineLoop.Step();
        Input.SetPointer(to, false);
        EngineLoop.Step();
        // The expected x is the world distance between the two screen points, y snaps to the
        // on-water height for the island's name, and z stays 10.
        float moved = (Camera.main.ScreenToWorldPoint(to) - Camera.main.ScreenToWorldPoint(from)).x;
        Assert.Equal(new Vector3(2 + moved, PrefabsSpecifics.PrefabOnWaterPosY(island.name), 10), island.transform.position);

        // A pressed pointer drops the island. Moving the pressed pointer back in the next frame
        // must then leave it where it was, to four decimal places.
        Input.SetPointer(to, true);
        EngineLoop.Step();
        Input.SetPointer(from, true);
        EngineLoop.Step();
        Assert.False(DragObject.isDragging);
        Assert.Empty(prefabs.GetSelectedObjects());
        Assert.Equal(2 + moved, island.transform.position.x, 4);
    }
}
