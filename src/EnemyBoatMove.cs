/*
 * Keeps the enemy boat moving left at 1 unit/s by setting its velocity on every physics step. It
 * halts the boat when it hits the boat named PlayerBoat and resumes leftward motion after it hits
 * a Border.
 */
using UnityEngine;

public class EnemyBoatMove : MonoBehaviour {

    private float speed;
    private bool dire;
    private Vector2 right = new Vector2(1, 0);
    private Rigidbody2D rigibody;
    void Awake()
    {
        rigibody = GetComponent<Rigidbody2D>();
    }
    public void Init()
    {
        rigibody.AddForce(right * -5);
        dire = false;
        speed = 1;
    }
    void FixedUpdate()
    {
        if (dire)
        {
            rigibody.velocity = speed * right;
        }
        else
        {
            rigibody.velocity = speed * right * -1;
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Both the tag and the name must match, so other Player-tagged objects do not halt the
        // boat.
        if (collision.gameObject.CompareTag("Player") && collision.gameObject.name == "PlayerBoat")
        {
            dire = true;
            speed = 0;
        }
        if (collision.gameObject.CompareTag("Border"))
        {
            dire = false;
            rigibody.AddForce(right * -5);
            speed = 1;
        }
    }
}
