/*
 * Picks any chunk uniformly, checkpoint or not, without updating the constraint counters; the
 * pregeneration size is 200.
 */
using UnityEngine;
 
public class RandomChunkGeneration : ChunkGenerationMethod {

	public RandomChunkGeneration(LevelChunkData[] levelChunksData): 
		base(levelChunksData, 200)
	{
       
    }

    protected override LevelChunkData SelectChunk()
    {
		return _levelChunksData.GetRandom();
    }
}
