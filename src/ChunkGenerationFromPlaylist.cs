/*
 * Hands out the chunks in array order and wraps to the first after the last. With no
 * pregeneration, every GetChunk call goes straight to SelectChunk.
 */
using UnityEngine;

public class ChunkGenerationFromPlaylist : ChunkGenerationMethod {

  	private int _playlistIndex = -1;

    public ChunkGenerationFromPlaylist(LevelChunkData[] levelChunksData)
           : base(levelChunksData, 0)
    {

    }

    protected override LevelChunkData SelectChunk()
    {
		if ((++_playlistIndex) >= _levelChunksData.Length)
			_playlistIndex = 0;
		return _levelChunksData[_playlistIndex];
    }

}
