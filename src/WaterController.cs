/*
 * Pushes the player upward each physics step while the player's water collider stays inside this
 * trigger box, by sending AddExternalForce to the player.
 */
using UnityEngine;

public class WaterController : MonoBehaviour
{
    private BoxCollider2D _boxCollider;

    private void Awake()
    {
        _boxCollider = GetComponent<BoxCollider2D>();
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag(Tags.Player_WaterCollider))
        {
            GameObject player = GameManager.Instance.GetPlayer();

            // Depth of the player below the box's top edge; it is 0 when the player is above it.
            float difference = Mathf.Max(0, (transform.position.y + _boxCollider.size.y / 2f) - player.transform.position.y);
            Vector2 externalForce = new Vector2(0, -1f * difference * player.rigidbody2D.gravityScale * Physics2D.gravity.y);

            if (player.rigidbody2D.velocity.y > 0f)
            {
                externalForce.y += 10f;
            }

            // The clamp keeps the push between 15 and 25 before the ×50, so the force sent always
            // lies between 750 and 1250 upward.
            externalForce.y = Mathf.Clamp(externalForce.y, 15f, 25f);
            externalForce *= 50f;

            player.SendMessage("AddExternalForce", externalForce);
        }
    }
}
