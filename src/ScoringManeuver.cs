/*
 * Base behaviour for every maneuver: a per-frame state machine driven by Update. When idle, it
 * asks IdentifyManeuverStart. Once started, it checks cancel first, then finish, and otherwise
 * refreshes the preview points. Start, cancel and finish notify PlayerScoreController, which is
 * found on the same GameObject in Awake. Subclasses supply the three Identify tests and
 * CalculatePoints, and configure themselves in SetupManeuver, which Awake calls after caching the
 * score controller.
 */
using UnityEngine;
using System;

public abstract class ScoringManeuver : MonoBehaviour
{
    public int maneuverPriority;
	public bool _isStarted = false;
	protected PlayerController _playerController;
    public int currentManeuverPoint = 0;
	protected PlayerScoreController _playerScoreController;
	
	protected abstract bool IdentifyManeuverStart();
    protected abstract bool IdentifyManeuverCancel();
	protected abstract bool IdentifyManeuverFinish();

    public String maneuverDescription = "Maneuver";
    public String ManeuverName = "Maneuver";
    protected bool isShowingText = true;

	protected ScoringManeuver()
	{
	}

	/// <summary>
	/// The score controller must be cached before SetupManeuver runs, because subclass setup may
	/// rely on the components being in place.
	/// </summary>
	private void Awake()
	{
		this._playerScoreController = this.gameObject.GetComponent<PlayerScoreController>();
		SetupManeuver();
	}

    public virtual void SetupManeuver()
    {
        this._playerController = base.GetComponent<PlayerController>();
    }

    public void Update()
    {
        // Nothing is tracked during the tutorial, including ReachingMilestone's distance scoring.
        if (GameManager.Instance.isOnTutorial)
        {
            return;
        }
        if (!IsStarted())
        {
            if (IdentifyManeuverStart())
            {
                OnManeuverStart();
            }
        }
        else
        {
            // Cancel is tested before finish, so if both hold on the same frame the maneuver is
            // cancelled and scores nothing.
            if (IdentifyManeuverCancel())
            {
                OnManeuverCancel();
            }
            else
            {
                if (IdentifyManeuverFinish())
                {
                    OnManeuverFinish();
                }
                else
                {
                    OnManeuverUpdate();
                }
            }
        }
    }

    public virtual bool IsStarted()
    {
        return _isStarted;
    }

	protected virtual void OnManeuverStart()
	{
		this._isStarted = true;
        _playerScoreController.OnManeuverStart(this);
	}
    protected virtual void OnManeuverCancel()
    {
        this._isStarted = false;
        _playerScoreController.OnManeuverCancel(this);
        currentManeuverPoint = 0;
    }

    
    /// <summary>
    /// Live preview with audio off, so in-progress values never fire commentator sounds or
    /// counters.
    /// </summary>
    protected virtual void OnManeuverUpdate()
    {
        currentManeuverPoint = CalculatePoints(false);
    }

    protected virtual void OnManeuverFinish()
    {
        // The order matters: points are computed with audio, reported to the score controller, and
        // only then cleared along with the started flag.
        currentManeuverPoint = CalculatePoints();
        _playerScoreController.OnManeuverFinish(this);
    	this._isStarted = false;
        currentManeuverPoint = 0;
    }

    /// <summary>
    /// Hook for subclasses that react to awarded points; it does nothing here.
    /// </summary>
    public virtual void OnScorePoints(int points)
    {
    }

    protected virtual int CalculatePoints(bool playAudio = true)
    {
        return 0;
    }
}
