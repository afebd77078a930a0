/*
 * Always hands out the first chunk; a pregeneration size of 0 makes each GetChunk call select
 * directly.
 */
using UnityEngine;

public class TutorialChunkGeneration : ChunkGenerationMethod
{

	public TutorialChunkGeneration(LevelChunkData[] levelChunksData):
		base(levelChunksData, 0)
	{

	}


    protected override LevelChunkData SelectChunk()
    {
        return _levelChunksData[0];
    }
}
