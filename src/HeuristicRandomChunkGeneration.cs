using UnityEngine;
using System;

public class HeuristicRandomChunkGeneration : ChunkGenerationMethod
{
	// importances of the heuristics.
    protected float powerUpsWeight = 25;
    protected float noveltyWeight = 75;

	// desired probabilities of the powerups.
    protected float desiredPowerUpsProbability = 0.10f;
    protected float desiredMagnetPowerUpsProbability = 0.08f;
    protected float desiredFrozenPowerUpsProbability = 0.01f;
    protected float desiredDoubleCoinsPowerUpsProbability = 0.01f;


	public HeuristicRandomChunkGeneration(LevelChunkData[] levelChunksData) : 
		base(levelChunksData, 200)
	{
	}

    /// <summary>
    /// Draws 60 samples with replacement and keeps the highest positive score. The comparison is
    /// strict, so a tie keeps the earlier pick. If no sample scores above 0, a checkpoint chunk is
    /// taken, which resets the distance budget.
    /// </summary>
    protected override LevelChunkData SelectChunk()
    {
        // select a number of random chunks and analyze to get the best one.
        LevelChunkData candidateChunk = null;
        float chunkHeuristic = 0;

        float maximumHeuristic = float.MinValue;
        LevelChunkData bestChunk = null;
				
		LevelChunkData[] candidateChunks = GetChunksWithoutCheckpoint();

		int numberOfSamples = 60;
        for (int i = 0; i < numberOfSamples; ++i)
        {
            candidateChunk = candidateChunks.GetRandom();
            chunkHeuristic = GetChunkHeuristic(candidateChunk);
            if ( chunkHeuristic > 0 && chunkHeuristic > maximumHeuristic)
            {
                maximumHeuristic = chunkHeuristic;
                bestChunk = candidateChunk;
            }
        }

        candidateChunk = bestChunk;

        if (candidateChunk == null)
        {
			candidateChunk = GetCheckpointChunks().GetRandom();
        }

        UpdateConstraintState(candidateChunk);
        return candidateChunk;
    }

    /// <summary>
    /// -1 marks a candidate that would leave no more than the margin. SelectChunk rejects any score
    /// that is not above 0.
    /// </summary>
    protected virtual float GetChunkHeuristic(LevelChunkData data)
    {
        float heuristic = 0;

        if (testCheckpointDistanceConstraint(data))
        {
            heuristic = noveltyWeight * GetChunkNoveltyFactor(data) + powerUpsWeight * GetChunkPowerUpFactor(data);
        }
        else
        {
            heuristic = -1;
        }
        return heuristic;
    }

    protected float GetChunkNoveltyFactor(LevelChunkData data)
    {
        if (totalChunks == 0)
        {
            return 1;
        }
        int chunkIndex = Array.IndexOf(_levelChunksData, data);
        // One minus the chunk's share of all picks. For example, 3 picks out of 12 gives 0.75.
        return (1 - (chunkHistogram[chunkIndex] * 1.0f) / (totalChunks));
    }

    protected float GetChunkPowerUpFactor(LevelChunkData data)
    {
        if (totalChunks == 0)
        {
            return 0;
        }

        // Chunks without power-ups score 0 here, which makes them neutral rather than penalised.
        if (data.totalPowerUps == 0)
        {
            return 0;
        }

        // calculates the increment or decrement in the probability of choosing a power up, if this value is negative then choosing chunk will decrease the difference between the desired and the actual value 
        // for the other values I used the same logic, for the frozen, magnet and doublecoins power ups I gave more weight since is not as easy for the random to choose these ones.
        float result = 0;
        // Each term is the target rate minus the rate after taking this chunk, so it turns
        // negative once a type is over target. For example, 1 frozen clock in 10 chunks plus one
        // more gives 0.33*(0.01-0.2).
        result += 0.01f *(desiredPowerUpsProbability - (totalPowerUps + data.totalPowerUps)*1.0f / (totalChunks));
        result += 0.33f * (desiredFrozenPowerUpsProbability - (totalFrozenPowerUps + data.totalFrozenPowerUp) * 1.0f / (totalChunks));
        result += 0.33f * (desiredMagnetPowerUpsProbability - (totalMagnetPowerUps + data.totalMagnetPowerUp) * 1.0f / (totalChunks));
        result += 0.33f * (desiredDoubleCoinsPowerUpsProbability - (totalDoubleCoinPowerUps + data.totalDoubleCoinPowerUp) * 1.0f / (totalChunks));

        return result;
    }

}
