/*
 * Detects platform rides and reports them to EventTracker. ObjectTrackerManager polls every 0.2 s,
 * starting after 1 s. Once the game is in Play and a player exists, it builds five trackers, casts
 * rays 4 units down and up against the platform layer, and gives both hits to each tracker. It
 * also forwards EventTracker events to the trackers and turns collision callbacks into stumbling
 * and HitTree events. Each tracker keeps its own small state machine and reports a ride only if no
 * bad touch happened during it.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// The base class gives no-op hooks, so each tracker overrides only the ones it needs.
/// </summary>
public abstract class ObjectTracker : IEventObserver {
	protected Transform player;
	public ObjectTracker(Transform player) {
		this.player = player;
	}

	public virtual void HitPlayerDown(RaycastHit2D hit2D) {}
    public virtual void HitPlayerUp(RaycastHit2D hit2D) {}
	public virtual void OnPlayerCollidedWithIsland() { }
    public virtual void OnBadTouchdown() { }
    public virtual void ReceiveEvent(string eventName, float eventValue) { }

}

public class ObjectTrackerManager : MonoBehaviour, IEventObserver {

	private Transform player;
	private List<ObjectTracker> _trackers = new List<ObjectTracker>();
	private GameObject _lastTreeObject;
	private PlayerController playerController;

	/// <summary>
	/// TrySetup can fail here if the game is not yet in Play; UpdateTrackers calls it again on
	/// every tick, so trackers appear once play starts.
	/// </summary>
	private void Start() {
		TrySetup();
		EventTracker.Instance.AddObserver(this);
		InvokeRepeating("UpdateTrackers",1f,0.2f);
	}

	/// <summary>
	/// Looks the player up again on each call. Trackers are added only while the list is empty, so
	/// repeated calls never add duplicates. It returns false outside Play or when no
	/// PlayerController is found.
	/// </summary>
	private bool TrySetup() {
		if (GameManager.Instance.GameState != GameState.Play)
			return false;

		playerController = GameManager.Instance.GetPlayer().GetComponent<PlayerController>();
		player = playerController != null ? playerController.transform : null;
		if (player != null && _trackers.Count == 0) {
			_trackers.Add(new JumpOverIslandTracker(player));
			_trackers.Add(new JumpOverRampTracker(player));
			_trackers.Add(new SpinAfterJumpOverRampTracker(player));
			_trackers.Add(new RideOnPlatformTracker(player));
			_trackers.Add(new RideUnderPlatformTracker(player));
		}
		return player != null;
	}

	private void UpdateTrackers() {
		if (!TrySetup())
			return;

		RaycastHit2D hitDown = SelveFenUtils.CastRayAgainstLayer(SelveFenUtils.LayerMaskFromLayerName(Layers.Platforms_Default), true, player.position, player.position + 4f * new Vector3(0f, -1f, 0f));
		RaycastHit2D hitUp = SelveFenUtils.CastRayAgainstLayer(SelveFenUtils.LayerMaskFromLayerName(Layers.Platforms_Default), true, player.position, player.position + 4f * new Vector3(0f, 1f, 0f));

		for (int i = 0; i < _trackers.Count; i++)
		{
			_trackers[i].HitPlayerDown(hitDown);
			_trackers[i].HitPlayerUp(hitUp);
			// While the player tumbles, every tick counts as a bad touchdown for every tracker.
			if (playerController.isTumbling) {
				_trackers[i].OnBadTouchdown();
			}
		}
	}

    private void OnPlayerCollidedWithIsland(){
		for (int i = 0; i < _trackers.Count; i++) {
            _trackers[i].OnPlayerCollidedWithIsland();
        }
		EventTracker.Instance.SetEvent(Constants.Events.StumblingMovement, 0);
    }

	private void OnPlayerStumbling(){
		EventTracker.Instance.SetEvent(Constants.Events.StumblingMovement, 0);
	}
    
	/// <summary>
	/// A tree is counted once while it stays the last one hit: repeated reports for tree A give one
	/// HitTree, but A, B, A gives three.
	/// </summary>
	private void OnPlayerCollidedWithTree(GameObject treeObject) {
        if (treeObject != this._lastTreeObject) {
            EventTracker.Instance.SetEvent("HitTree", 1);
            this._lastTreeObject = treeObject;
        }
    }

    private void OnBadTouchdown() {
		for (int i = 0; i < _trackers.Count; i++) {
			_trackers[i].OnBadTouchdown();
		}
		EventTracker.Instance.SetEvent(Constants.Events.StumblingMovement, 0);
    }

	/// <summary>
	/// Passes every observed event to all trackers; SpinAfterJumpOverRampTracker relies on this to
	/// see RampExit and SpinStarted.
	/// </summary>
	public void ReceiveEvent(string eventName, float eventValue)
    {
		for (int i = 0; i < _trackers.Count; i++) {
			_trackers[i].ReceiveEvent(eventName, eventValue);
		}
    }

}

/// <summary>
/// A ride starts when the downward ray first hits an object tagged as a platform. It ends when the
/// ray hits nothing or a non-platform, or it is closed and restarted when a different platform is
/// hit.
/// </summary>
public class RideOnPlatformTracker : ObjectTracker {

    bool isOverPlatform;
    bool badTouchedOnPlatform;
    GameObject lastPlatform;

    public RideOnPlatformTracker(Transform player) : base(player){
	}

    public override void HitPlayerDown(RaycastHit2D hit2D)  {
        if (hit2D.collider == null) {
            FinishOverPlatform();
            return;
        }
		
        if (hit2D.collider.gameObject.CompareTag(Tags.Obstacle_Platform)){
            StartOverPlatform(hit2D);
        }
        else{
            FinishOverPlatform();
        }
	}

    void StartOverPlatform(RaycastHit2D hit2D){
        if (!isOverPlatform) {
			Debug.Log("Start OverIsland: - ");
            isOverPlatform = true;
            badTouchedOnPlatform = false;
            lastPlatform = hit2D.collider.gameObject;
            return;
        }
        
		// Switching platforms first finishes the previous ride, which may report it, and then
		// starts a new ride on the new platform.
		if (hit2D.collider.gameObject != lastPlatform) {
            FinishOverPlatform();
            isOverPlatform = true;
            badTouchedOnPlatform = false;
            lastPlatform = hit2D.collider.gameObject;
       
		} else if (player.position.y - hit2D.point.y > 0.5f){
            badTouchedOnPlatform = true;
        }
    }

    /// <summary>
    /// Does nothing when no ride is active; otherwise it reports RideOnPlatforms with value 1
    /// unless a bad touch happened, and then resets both flags.
    /// </summary>
    void FinishOverPlatform() {
        if (isOverPlatform) {
            if (!badTouchedOnPlatform) {
                Debug.Log("RideOnPlatforms!");
                EventTracker.Instance.SetEvent("RideOnPlatforms", 1);
            } else {
                Debug.Log("Not RideOnPlatforms!");
            }

            isOverPlatform = false;
            badTouchedOnPlatform = false;
        }
    }

	/// <summary>
	/// Can be set outside a ride, but StartOverPlatform clears it when the next ride begins, so
	/// only bad touches during a ride matter.
	/// </summary>
	public override void OnBadTouchdown() {
		badTouchedOnPlatform = true;
	}

}

/// <summary>
/// Mirrors RideOnPlatformTracker, but uses the upward ray to find a platform overhead. While under
/// one, any collider found by the downward ray marks the ride as bad.
/// </summary>
public class RideUnderPlatformTracker : ObjectTracker {

    bool isUnderPlatform;
    bool badTouchedOnPlatform;
    GameObject lastPlatform;

    public RideUnderPlatformTracker(Transform player) : base(player){
	}

	/// <summary>
	/// Only has an effect during an active ride: any hit within 4 units below the player spoils it.
	/// </summary>
	public override void HitPlayerDown(RaycastHit2D hit2D)  {
		
		if (isUnderPlatform) {
			if (hit2D.collider != null && hit2D.collider.gameObject != null) {
				Debug.Log("RideUnderPlatformTracker - " + hit2D.collider.gameObject.name);
				badTouchedOnPlatform = true;
			}
			return;
		}
        
	}

	public override void HitPlayerUp(RaycastHit2D hit2D) {
		if (hit2D.collider == null) {
			FinishOverPlatform();
			return;
		}

		Debug.Log("RideUnderPlatformTracker::HitPlayerUp");

        if (hit2D.collider.gameObject.CompareTag(Tags.Obstacle_Platform)){
            StartOverPlatform(hit2D);
        }
        else{
            FinishOverPlatform();
        }
	}

    void StartOverPlatform(RaycastHit2D hit2D){
        if (!isUnderPlatform) {
			Debug.Log("Start UnderPlatform: - ");
            isUnderPlatform = true;
            badTouchedOnPlatform = false;
            lastPlatform = hit2D.collider.gameObject;
            return;
        }
        
		if (hit2D.collider.gameObject != lastPlatform) {
            FinishOverPlatform();
            isUnderPlatform = true;
            badTouchedOnPlatform = false;
            lastPlatform = hit2D.collider.gameObject;
        }
    }

    /// <summary>
    /// Reports the event under the name string used in MissionEvent.Setup, then clears all state,
    /// including lastPlatform.
    /// </summary>
    void FinishOverPlatform() {
        if (isUnderPlatform) {
            if (!badTouchedOnPlatform) {
                Debug.Log("RideUnderPlatforms!");
                EventTracker.Instance.SetEvent("RideUnderPlatfowmWhileTouchingWater", 1);
            } else {
                Debug.Log("Not RideUnderPlatforms!");
            }

            isUnderPlatform = false;
            badTouchedOnPlatform = false;
            lastPlatform = null;
        }
    }

	public override void OnBadTouchdown() {
		Debug.Log("RideUnderPlatformTracker - OnBadTouchdown");
		badTouchedOnPlatform = true;
	}

}
