/*
 * Mirrors the enemy boat: velocity is set on each physics step to 1 unit/s rightward. It drops to
 * zero after hitting the boat named EnemyBoat and returns to rightward after hitting a Border.
 */
using UnityEngine;

public class PlayerBoatMove : MonoBehaviour {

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
        rigibody.AddForce(right * 5);
        dire = true;
        speed = 1;
    }
    void FixedUpdate()
    {
        if (dire)
        {
            // Because velocity is assigned every step, speed and dire alone decide the motion;
            // speed 0 holds the boat still whatever dire says.
            rigibody.velocity = speed * right;
        }
        else
        {
            rigibody.velocity = speed * right * -1;
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Enemy") && collision.gameObject.name == "EnemyBoat")
        {
            dire = false;
            speed = 0;
        }
        if (collision.gameObject.CompareTag("Border"))
        {
            dire = true;
            rigibody.AddForce(right * 5);
            speed = 1;
        }
    }
}
