using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
///  Class responsible of randomly generating the next chunk for the game, it should guarantee several restrictions:
///  	1) The next chunk must allow the player to cross the next check point.
///		
///		If there are not enough chunks for the heuristic to work the generated chunks will only have a tendency to be the same 
/// </summary>
public abstract class ChunkGenerationMethod
{

	protected LevelChunkData[] _levelChunksData;

    // maximum distance a player should be able to reach the next check point.
    protected float maxDistanceToReachCheckpoint;

    // estimated maximum distance a player should be able to cross before reach the next check point. 
    protected float ESTIMATED_MAX_DISTANCE_TO_REACH_CHECKPOINT;

    // desired player speed.
    protected float PLAYER_SPEED;

    // margin of distance that the player should keep before the checkpoint.
    protected float MarginToReachCheckpoint = 10.0f;

    // the estimated time to cross before reach a new checkpoint.
    protected float CHECKPOINT_TIME = 15f;

    // the estimated time to cross before reach the first checkpoint of the level.
    protected float START_TIME = 15f;

    // the time the generation was started. 
    protected float lastChunkStartTime;


    // the distance crossed by the player, this indicate the pacing, i.e the speed at which the player is crossing the chunks. 
    protected float generatedCrossDistance;

    // true when the player already started to cross the screen/chunk, this is important in order to know when to count the pacing.
    protected bool playerAlreadyStartedChunk;


    protected float currentDifficultyLevel;

    protected GameObject player;

    protected int[] chunkHistogram;
    protected int totalChunks;

    protected int totalPowerUps;
    protected int totalFrozenPowerUps;

    protected int totalMagnetPowerUps;

    protected int totalDoubleCoinPowerUps;

    protected int lastChunkwithPowerUp = -1;

    protected int maxPregeneratedSize = 200;

    protected LevelChunkData[] pregeneratedData;
    protected  int currentPregeneratedElement;


    /// <summary>
    /// Metadata is analysed first because the histogram size and every constraint check read the
    /// fields it fills. The index starts at the buffer size, so GetChunk selects live until
    /// PreGenerated runs.
    /// </summary>
    public ChunkGenerationMethod(LevelChunkData[] levelChunksData, int pregeneratedSize = 200)
    {
		_levelChunksData = LevelChunksAnalyzer.AnalyzeMetadata(levelChunksData);
        chunkHistogram = new int[_levelChunksData.Length];
        lastChunkStartTime = Time.time;
        player = GameManager.Instance.GetPlayer();

		if (GameManager.Instance.isOnTutorial)
		{
			START_TIME = 10.0f;
		}

        PLAYER_SPEED = 4.0f;
        // At speed 4, 15 s gives a budget of 60 units per checkpoint. The first budget is 60, or
        // 40 in the tutorial.
        ESTIMATED_MAX_DISTANCE_TO_REACH_CHECKPOINT = CHECKPOINT_TIME * PLAYER_SPEED;
        maxDistanceToReachCheckpoint = START_TIME * PLAYER_SPEED;
        maxPregeneratedSize = pregeneratedSize;

        currentPregeneratedElement = maxPregeneratedSize;

       
    }

    /// <summary>
    /// Each slot runs LateUpdate and then GetChunk. GetChunk selects live here because the index
    /// still equals the size. Resetting the index afterwards makes later calls read from the
    /// buffer. With size 0 no buffer is made, and every call selects live.
    /// </summary>
    public void PreGenerated()
    {
        if (maxPregeneratedSize > 0)
        {
            pregeneratedData = new LevelChunkData[maxPregeneratedSize];
            for (int i = 0; i < maxPregeneratedSize; ++i)
            {
                LateUpdate();
                pregeneratedData[i] = GetChunk();
            }
        }
        currentPregeneratedElement = 0;
    }


    /// <summary>
    /// Serves buffered chunks in order, then falls back to live selection once they run out.
    /// </summary>
    public virtual LevelChunkData GetChunk()
    {
        if (currentPregeneratedElement < maxPregeneratedSize)
        {
            LevelChunkData result = pregeneratedData[currentPregeneratedElement];
            currentPregeneratedElement++;
            return result;
        }
        return SelectChunk();
    }

	public virtual void LateUpdate()
	{
		
	}

    protected virtual LevelChunkData[] GetChunksWithoutCheckpoint()
    {
        List<LevelChunkData> data = new List<LevelChunkData>();

        foreach (LevelChunkData chunk in _levelChunksData)
        {
			if (chunk.hasCheckpoint)
            {
                continue;
            }
            data.Add(chunk);
        }

        return data.ToArray();
    }

    protected LevelChunkData[] GetCheckpointChunks()
    {
        List<LevelChunkData> data = new List<LevelChunkData>();

        foreach (LevelChunkData chunk in _levelChunksData)
        {
            if (!chunk.hasCheckpoint || chunk.distanceToReachCheckpoint >= 2)
            {
                continue;
            }
            data.Add(chunk);
        }

        return data.ToArray();
    }

    protected abstract LevelChunkData SelectChunk();

    /// <summary>
    /// Records a chosen chunk in the histogram, the chunk count, the distance budget and the
    /// power-up totals. Null leaves every counter untouched.
    /// </summary>
    protected void UpdateConstraintState(LevelChunkData data)
    {
        if (data == null)
        {
            return;
        }

        int chunkIndex = Array.IndexOf(_levelChunksData, data);

        if (chunkIndex >= 0)
        {
            if (chunkIndex < chunkHistogram.Length)
            {
                chunkHistogram[chunkIndex]++;
            }
        }

        totalChunks++;

        // The width is subtracted before the checkpoint reset, so a checkpoint chunk always leaves
        // a full budget of 60.
        maxDistanceToReachCheckpoint -= data.estimatedDistanceToCross;
        generatedCrossDistance += data.estimatedDistanceToCross;
        if (data.hasCheckpoint)
        {
            // when the checkpoint is chosen the player will receive a new time bonus, restart the distance check to cross.
            maxDistanceToReachCheckpoint = CHECKPOINT_TIME * PLAYER_SPEED;
        }

        // Frozen-clock power-ups do not move lastChunkwithPowerUp.
        if (data.totalMagnetPowerUp > 0 || data.totalDoubleCoinPowerUp > 0)
        {
            lastChunkwithPowerUp = totalChunks;
        }

        totalPowerUps += data.totalPowerUps;
        totalFrozenPowerUps += data.totalFrozenPowerUp;
        totalMagnetPowerUps += data.totalMagnetPowerUp;
        totalDoubleCoinPowerUps += data.totalDoubleCoinPowerUp;
    }

    /// <summary>
    /// A checkpoint chunk is charged only the distance to its checkpoint; any other chunk is
    /// charged its full width. The test passes only if more than the margin remains. For example, a
    /// budget of 60, a width of 45 and a margin of 10 leave 15, which passes.
    /// </summary>
    protected bool testCheckpointDistanceConstraint(LevelChunkData data)
    {
        float candidateRemainingDistance = 0;

        if (data.hasCheckpoint)
        {
            candidateRemainingDistance = maxDistanceToReachCheckpoint - data.distanceToReachCheckpoint;
        } else
        {
            candidateRemainingDistance = maxDistanceToReachCheckpoint - data.estimatedDistanceToCross;
        }
        return candidateRemainingDistance > MarginToReachCheckpoint;
    }
}
