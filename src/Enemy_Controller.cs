/*
 * Moves an enemy left at a fixed speed, removes it once it is more than 25 units from the player,
 * and kills it after enough bullet hits. On death it plays a short effect before the object is
 * removed.
 */
using UnityEngine;

public class Enemy_Controller : MonoBehaviour
{
    public float Move_Speed;
    public int Health;
    public GameObject MuzzleFlash;

    private GameManager gm;
    private Rigidbody2D rb;
    private SpriteRenderer sr;

    private Transform Player;
    private float dist;
    private float _timeFlip;

    private void Start()
    {
        Player = GameObject.FindGameObjectWithTag("Player").transform;
        rb = GetComponent<Rigidbody2D>();
        sr = GetComponent<SpriteRenderer>();
        gm = FindObjectOfType<GameManager>();
    }

    private void Update()
    {
        Move();

        dist = Vector2.Distance(transform.position, Player.position);
        // The distance is straight-line, so an enemy that the running player leaves far behind is
        // cleaned up here.
        if (dist > 25)
        {
            Destroy(gameObject);
        }
    }

    private void Move()
    {
        // Move_Speed is overwritten every frame: 2.5 while running and 0 while GameManager.Pause
        // is set, so the inspector value is replaced on the first Update.
        if (gm.Pause)
        {
            Move_Speed = 0;
        }
        else
        {
            Move_Speed = 2.5f;
        }
        rb.velocity = new Vector2(-Move_Speed, rb.velocity.y);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Bullet")
        {
            Health--;
            // With Health set to 3, the third bullet brings it to 0 and starts the death sequence.
            if(Health == 0)
            {
                GameObject _muzzleEffect = Instantiate(MuzzleFlash, transform.position, Quaternion.identity);
                // Hiding the sprite and the collider lets the object stay 0.4 s for the effect
                // without taking more hits.
                GetComponent<SpriteRenderer>().enabled = false;
                GetComponent<CircleCollider2D>().enabled = false;
                Destroy(_muzzleEffect, 0.4f);
                Destroy(gameObject, 0.4f);
            }
            // The bullet is removed on every hit, lethal or not.
            Destroy(other.gameObject);
        }
    }

}
