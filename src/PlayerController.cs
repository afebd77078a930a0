using UnityEngine;

// SKELETON: members as called; the player developer replaces this file.
public class PlayerController : MonoBehaviour
{
	public bool isRolling, isDoubleJumping, canJump, isTumbling, isUnderWater, isOnWater, isOnPlatform;
}
