using UnityEngine;
using System.Collections;

//Classe que controla os sprites e seu posicionamento na interface, utilizado para exibição de pontos ao final de cada fase
public class SpriteScoreLabel : MonoBehaviour
{
	private int _score;
	private ArrayList _sprites;
    
	/// <summary>
	/// Setting the same value does nothing, so sprites are rebuilt only when the score changes.
	/// </summary>
	public int Score
	{
		get { return _score; }
		set 
		{
			if(_score == value)
			{
				return;
			}
			
			_score = value;
            HandleSprites();
		}
	}

	// Use this for initialization
    void Start()
    {
        //Test
        InvokeRepeating("AddPoint", 1, 1);
        
    }

    void AddPoint()
    {
        Score += 50;
    }

    private void HandleSprites()
    {
        // Mathf.Min caps this at 1: any score of 10 or more gives 1, below 10 gives 0.
        int points = Mathf.Min(1, _score/10);
        Debug.Log(points + " sprites needed for " + _score);
    }
}
