/*
 * Tells a spin made just after a ramp exit apart from other spins by recording the times of
 * RampExit, SpinStarted and PointsInASpin. On PointsInASpin it emits SpinAfterJumpOverRamp if the
 * spin started after the ramp exit, within 2 s of it, and scored after starting. The times start
 * at -100, so the positive-time checks reject any sequence that has no ramp exit yet.
 */
using UnityEngine;

public class SpinAfterJumpOverRampTracker : ObjectTracker {
    public float lastJumpOverRamp;
    public float lastSpinStartValue;
    public float lastSpinValue;

    public float lastJumpOverRampChangeTime = -100;
    public float lastSpinStartChangeTime = -100;
    public float lastSpinChangeTime = -100;

	public SpinAfterJumpOverRampTracker(Transform player) : base(player) {

	}

    public override void HitPlayerDown(RaycastHit2D hit2D)
    {
		
	}

	public override void ReceiveEvent(string eventName, float eventValue) {

		if (eventName == "RampExit") {
			this.lastJumpOverRampChangeTime = Time.time;
            return;
        }

		if (eventName == "SpinStarted") {
            this.lastSpinStartChangeTime = Time.time;
			return;
		}

		if (eventName == "PointsInASpin") {
			this.lastSpinChangeTime = Time.time;


            // Example: ramp exit at 10.0, spin start at 11.5 and points at 12.0 give a gap of 1.5,
            // so the event fires; a spin start at 12.5 gives 2.5 and does not fire.
            if (this.lastJumpOverRampChangeTime > 0 && this.lastSpinChangeTime > 0 &&
                this.lastJumpOverRampChangeTime < this.lastSpinStartChangeTime &&
                this.lastSpinChangeTime > this.lastSpinStartChangeTime &&
                this.lastSpinStartChangeTime - this.lastJumpOverRampChangeTime < 2f) {

                EventTracker.Instance.SetEvent("SpinAfterJumpOverRamp", 1);
                Debug.Log("SpinAfterJumpOverRamp");

            }

			return;
		}
    }

}
