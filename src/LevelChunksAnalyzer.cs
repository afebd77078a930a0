/*
 * Works out per-chunk metadata in place from each chunk's game elements and returns the same
 * array. Elements are matched by substrings of their prefab paths. From them it rebuilds the
 * checkpoint distance, the extra time from rings, ramps and frozen clocks, the power-up counts and
 * the crossing width on every call. It also tallies chunks per difficulty level and logs the
 * counts for levels 0 to 9.
 */
using UnityEngine;
using System.Collections.Generic;

public static class LevelChunksAnalyzer
{
	public static LevelChunkData[] AnalyzeMetadata(LevelChunkData[] _levelChunksData)
	{
		/* Information about min, max distance to cross */
		int totalCheckPoints = 0;
		int totalChunksWithPowerUps = 0;
		float averageDistanceToCross = 0;
		float averageCheckPointDistance = 0;

		Dictionary<int, int> levelTochunks = new Dictionary<int, int>();
		Dictionary<int, int> levelTochunksWithPowerUps = new Dictionary<int, int>();
		Dictionary<int, int> levelTochunksWithMagnetPowerUps = new Dictionary<int, int>();

		for (int i = 0; i < _levelChunksData.Length; ++i)
		{
			float minDistanceToCheckpoint = float.MaxValue;
			// Every derived field is reset first because the loop below only adds to these totals.
			_levelChunksData[i].hasCheckpoint = false;

			_levelChunksData[i].estimatedAdditionalTime = 0;
			_levelChunksData[i].totalFrozenPowerUp = 0;
			_levelChunksData[i].totalMagnetPowerUp = 0;
			_levelChunksData[i].totalDoubleCoinPowerUp = 0;
			_levelChunksData[i].totalPowerUps = 0;

			for (int j = 0; j < _levelChunksData[i].gameElements.Count; ++j)
			{
				GameElementData gameElementData = (GameElementData)_levelChunksData[i].gameElements[j];

                if (gameElementData.prefabPath.Contains("Checkpoint"))
				{
					// Keeps the nearest checkpoint: with checkpoint elements at x 12 and x 5,
					// distanceToReachCheckpoint ends as 5.
					if (gameElementData.position.x < minDistanceToCheckpoint) {
						minDistanceToCheckpoint = gameElementData.position.x;
					}

					_levelChunksData[i].hasCheckpoint = true;
					_levelChunksData[i].distanceToReachCheckpoint = minDistanceToCheckpoint;
				}

                // Bonus rings add 3 and ramps add 1 to estimatedAdditionalTime; a frozen clock
                // adds 10 and also counts as a power-up.
                if (gameElementData.prefabPath.Contains("BonusRing"))
				{
					_levelChunksData[i].estimatedAdditionalTime += 3;
				}

                if (gameElementData.prefabPath.Contains("Ramp"))
				{
					_levelChunksData[i].estimatedAdditionalTime += 1;
				}

                if (gameElementData.prefabPath.Contains("PowerUp_FrozenClock"))
				{
					_levelChunksData[i].estimatedAdditionalTime += 10;
					_levelChunksData[i].totalFrozenPowerUp ++;
                	_levelChunksData[i].totalPowerUps ++;
				}

                // Magnet and double-coin pickups only raise the power-up counts and add no extra
                // time.
                if (gameElementData.prefabPath.Contains("PowerUp_Magnet"))
				{
                    _levelChunksData[i].totalMagnetPowerUp++;
                    _levelChunksData[i].totalPowerUps++;
				}

                if (gameElementData.prefabPath.Contains("PowerUp_DoubleCoins"))
                {
                    _levelChunksData[i].totalDoubleCoinPowerUp++;
                    _levelChunksData[i].totalPowerUps++;
                }
                
            }
			
			// float.MaxValue remains only when the chunk had no checkpoint element.
			if (minDistanceToCheckpoint == float.MaxValue) 
			{
				// a chunk without a checkpoint doesn't represent the previous calculated distance, it will include the checkpoint distance of the previous chunk
				_levelChunksData[i].distanceToReachCheckpoint = -1;
			}
			// The crossing distance is the horizontal span between the margins, so leftMargin.x
			// -10 and rightMargin.x 30 give 40.
			_levelChunksData[i].estimatedDistanceToCross = _levelChunksData[i].rightMargin.x - _levelChunksData[i].leftMargin.x;

			averageDistanceToCross += _levelChunksData[i].rightMargin.x - _levelChunksData[i].leftMargin.x;

            if (_levelChunksData[i].hasCheckpoint)
			{
				averageCheckPointDistance += _levelChunksData[i].distanceToReachCheckpoint;
				totalCheckPoints ++;
			}

			int difficltyLevel = _levelChunksData[i].difficultyLevel;
			// These are 0 or 1 flags, so adding them counts chunks rather than pickups.
			int hasPowerUp = _levelChunksData[i].totalPowerUps > 0 ? 1 : 0;
            int hasMagnetPowerUp = _levelChunksData[i].totalMagnetPowerUp > 0 ? 1 : 0;


			totalChunksWithPowerUps += hasPowerUp;

			// The three dictionaries are always written together, so a key found in levelTochunks
			// is present in the other two as well.
			if (levelTochunks.ContainsKey(difficltyLevel))
            {
                levelTochunksWithMagnetPowerUps[difficltyLevel] += hasMagnetPowerUp;
                levelTochunksWithPowerUps[difficltyLevel] += hasPowerUp;
                levelTochunks[difficltyLevel] += 1;
			} else
			{
				levelTochunksWithMagnetPowerUps[difficltyLevel] = hasMagnetPowerUp;
				levelTochunksWithPowerUps[difficltyLevel] = hasPowerUp;
				levelTochunks[difficltyLevel] = 1;
			}
			 
		}

		Debug.Log("==================== Chunks =====================");

        // Levels with no chunks are still reported as zero; levels outside 0..9 are tallied but
        // never logged.
        for (int i = 0; i <= 9; ++i)
        {
			if (levelTochunks.ContainsKey(i))
            {
                Debug.Log("There are " + levelTochunks[i] + " chunks with difficulty level " + i);
            } else {
				Debug.Log("There are 0 chunks with difficulty level " + i);
			}
        }

        for (int i = 0; i <= 9; ++i)
        {
            if (levelTochunksWithPowerUps.ContainsKey(i))
            {
                Debug.Log("There are " + levelTochunksWithPowerUps[i] + " PowerUp chunks with difficulty level " + i);
            } else {
                Debug.Log("There are 0 PowerUp chunks with difficulty level " + i);
            }
        }

        for (int i = 0; i <= 9; ++i)
        {
            if (levelTochunksWithMagnetPowerUps.ContainsKey(i))
            {
                Debug.Log("There are " + levelTochunksWithMagnetPowerUps[i] + " Magnet PowerUp chunks with difficulty level " + i);
            } else {
                Debug.Log("There are 0 Magnet PowerUp chunks with difficulty level " + i);
            }
        }

		averageDistanceToCross = averageDistanceToCross / (_levelChunksData.Length);
		averageCheckPointDistance = averageCheckPointDistance / totalCheckPoints;
		return _levelChunksData;
	}
}
