/*
 * Exposes left and right margin transforms as settable properties; nothing in this class reads or
 * assigns them.
 */
using UnityEngine;

public class LevelChunkController : MonoBehaviour 
{
	public Transform LeftMargin   { get; set; }
	public Transform RightMargin  { get; set; }
}
