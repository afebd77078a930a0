/*
 * Narrows the heuristic chunk choice to one difficulty band plus the difficulty-0 chunks, with the
 * band rising as more distance is generated. LateUpdate turns generatedCrossDistance into
 * currentDifficultyLevel in 0..1 and shrinks MarginToReachCheckpoint as it grows.
 * GetChunksWithoutCheckpoint maps that level to a band of 1 to 9, and GetChunkHeuristic boosts
 * difficulty-0 chunks right after a power-up chunk.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class  LevelChunksDataExtensions
{
	/// <summary>
	/// Random.Range's upper bound is exclusive, so every index is valid; an empty array yields a
	/// new blank LevelChunkData instead of an index error.
	/// </summary>
	public static LevelChunkData GetRandom(this LevelChunkData[] v){
		if (v.Length > 0)
		    return v[Random.Range(0,v.Length)];
		else
			return new LevelChunkData();
	}

	/// <summary>
	/// Keeps exact matches only, in their original order, and returns an empty array when none
	/// match.
	/// </summary>
	public static LevelChunkData[] getChunksByDifficulty(this LevelChunkData[] data, int difficulty){
		List<LevelChunkData> chunks = new List<LevelChunkData>();
		for (int i = 0; i < data.Length; ++i){
			if (data[i].difficultyLevel == difficulty){
				chunks.Add(data[i]);
			}
		}
		return chunks.ToArray();
	}

}

public class ChunkGenerationByDifficulty : HeuristicRandomChunkGeneration
{
	const int MAX_DIFFICULTY = 9;
	const int MIN_DIFFICULTY = 1;

	protected const float MIN_MARGIN_TO_REACH_CHECKPOINT = 2.0f;
    protected const float MAX_MARGIN_TO_REACH_CHECKPOINT = 14.0f;

    protected float difficultyVelocity = 0.25f;
    protected float[] difficultProbability = new float[] { 1f, 1f, 1f, 1f, 1f,
            1f, 1f, 1f, 1f, 1f };

    protected int minChunkInterval = 1;
    protected int maxChunkInterval = 1;
    protected float desiredPlayTime = 210f;

    public ChunkGenerationByDifficulty(LevelChunkData[] levelChunksData)
        : base(levelChunksData)
    {
    }

    protected override LevelChunkData[] GetChunksWithoutCheckpoint()
    {

		ShowDifficulty();

        LevelChunkData[] chunksWithoutCheckpoint = base.GetChunksWithoutCheckpoint();

		int currentDifficulty = GetCurrentDifficulty();

		List<LevelChunkData> chunks = new List<LevelChunkData>();
		chunks.AddRange(chunksWithoutCheckpoint.getChunksByDifficulty(currentDifficulty));
		// Difficulty-0 chunks are added at every difficulty level, alongside the current band.
		chunks.AddRange(chunksWithoutCheckpoint.getChunksByDifficulty(0));
		return chunks.ToArray();
    }

    protected override float GetChunkHeuristic(LevelChunkData data)
    {
        float heuristicValue = base.GetChunkHeuristic(data);

        // Only difficulty-0 chunks that passed the checkpoint test are scaled. With
        // lastChunkwithPowerUp 9 and totalChunks 10, distanceCrossed is 1 and the difference is 1,
        // so the value is multiplied by 4. Two chunks later the multiplier drops to 0.01.
        if (heuristicValue != -1 && data.difficultyLevel == 0)
        {
            float distanceCrossed = (totalChunks - lastChunkwithPowerUp);
            float distanceThreshold = 2f;
            float distanceDifference = distanceThreshold - distanceCrossed;
            heuristicValue *= distanceDifference > 0 ? (3 + 1 * distanceDifference) : 0.01f;
        }

        return heuristicValue;
    }

	protected virtual int GetCurrentDifficulty()
	{
		// Maps level 0..1 onto 1..9 with truncation, so level 0.5 gives 1 + 8*0.5 = 5.
		int currentDifficulty = (int)(MIN_DIFFICULTY + (MAX_DIFFICULTY - MIN_DIFFICULTY) * currentDifficultyLevel);
        currentDifficulty = Mathf.Clamp(currentDifficulty, MIN_DIFFICULTY, MAX_DIFFICULTY);

		return currentDifficulty;
	}


    public override void LateUpdate()
    {
        if (player == null)
        {
			player = GameManager.Instance.GetPlayer();
        }
		if (player == null)
        {
            return;
        }

        // The level reaches 1 once generatedCrossDistance hits desiredPlayTime*4 = 840, so a
        // distance of 420 gives 0.5.
        currentDifficultyLevel = (1.0f / (desiredPlayTime * 4)) * generatedCrossDistance;

        currentDifficultyLevel = Mathf.Clamp(currentDifficultyLevel, 0, 1);
        // The margin falls linearly from 14 at level 0 to 2 at level 1, and is 8 at level 0.5.
        MarginToReachCheckpoint = MIN_MARGIN_TO_REACH_CHECKPOINT + (1 - currentDifficultyLevel) * (MAX_MARGIN_TO_REACH_CHECKPOINT - MIN_MARGIN_TO_REACH_CHECKPOINT);
    }

    public void ShowDifficulty()
    {
    }
}
