/*
 * Drives the running character. It moves right at a constant speed unless paused, jumps only when
 * grounded and fires one bullet at a time. Health is shown by icons. FixedUpdate refreshes the
 * ground flag that Jump and the run animation read. Enemy contact, by trigger or collision, costs
 * one health; at zero, GameOver sets gm.Pause, shows the game-over menu and shows an interstitial
 * on alternate game overs. RespawnPlayer, reached from the rewarded video or the R key, gives back
 * one health and unpauses, once per scene load. The Space and F keys call the same Jump and Attack
 * used by GameManager.MobileInput.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{
    public float _moveSpeed;
    public float _jumpHeigh;
    public LayerMask WatsIsGround;
    public Transform GroundCheck;

    public GameObject _bullet;
    public Transform _posAttack;
    public Animator LightEffect;
    public GameObject MuzzleFlash;

    public int Health = 3;
    public GameObject[] HealthImage;
    public GameManager gm;
    public Animator cam;
    public AudioSource HitSound;
    public GameObject ButtonVideoAds;

    private GameObject _muzzle;
    private Rigidbody2D rb;
    private bool IsGround;
    private bool IsRespawn;
    private Animator anim;
    private GameObject activeBullet;

    private void Start()
    {
        Init();
    }

    private void FixedUpdate()
    {
        // Grounded means a 0.1-radius circle at GroundCheck overlaps any layer in WatsIsGround.
        IsGround = Physics2D.OverlapCircle(GroundCheck.position, .1f, WatsIsGround);
    }

    private void Update()
    {
        if (gm.Pause)
        {
            // While paused, both run speed and animation speed drop to 0, which freezes the
            // character on game over and in the pause menu.
            _moveSpeed = 0;
            anim.speed = 0;
        }
        else
        {
            _moveSpeed = 8;
            anim.speed = 1;
        }
        Move();

        if (Input.GetKeyDown(KeyCode.Space))
        {
            Jump();
        }

        if (Input.GetKeyDown(KeyCode.F))
        {
            Attack();
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            RespawnPlayer();
        }

        HealthManager();
    }

    private void Init()
    {
        rb = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
    }

    private void Move()
    {
        // Velocity is only set for a Dynamic body, so the kinematic player in the tutorial stays
        // put.
        if (rb.bodyType == RigidbodyType2D.Dynamic)
        {
            anim.SetBool("IsGround", IsGround);
            rb.velocity = new Vector2(_moveSpeed, rb.velocity.y);
        }
    }

    public void Jump()
    {
        if (IsGround == true)
        {
            rb.AddForce(new Vector2(0, _jumpHeigh));
            GetComponent<AudioSource>().Play();
        }
    }

    public void Attack()
    {
        if (activeBullet != null)
        {
            //already shot a bullet which is still active on screen
            return;
        }

        LightEffect.Play("Light");
        GameObject _muzzle = Instantiate(MuzzleFlash, _posAttack.position, Quaternion.identity);
        _muzzle.transform.SetParent(transform);
        activeBullet = Instantiate(_bullet, _posAttack.position, Quaternion.identity);
        // Moving at 25 units/s for its 0.7 s lifetime, the bullet covers about 17.5 units.
        activeBullet.GetComponent<Rigidbody2D>().velocity = new Vector2(25, activeBullet.GetComponent<Rigidbody2D>().velocity.y);

        // After Destroy runs, Unity's null check on activeBullet returns true, so the next shot
        // becomes possible. That happens when the timer ends or when an enemy destroys the bullet
        // earlier.
        Destroy(activeBullet, 0.7f);
        Destroy(_muzzle, 0.7f);
    }


    private void HealthManager()
    {
        // With Health at 2 and three icons, icons 0 and 1 are shown and icon 2 is hidden.
        for (int i = 0; i < HealthImage.Length; i++)
        {
            if (i < Health)
            {
                HealthImage[i].SetActive(true);
            }
            else
            {
                HealthImage[i].SetActive(false);
            }
        }
    }

    public void RespawnPlayer()
    {
        // IsRespawn is never cleared in this class, so only one respawn is granted per scene load.
        // Health rises by one from its current value, for example from 0 to 1.
        if (IsRespawn == false)
        {
            Health++;
            GetComponent<SpriteRenderer>().enabled = true;
            gm.Pause = false;
            gm.GameOverMenu.SetActive(false);
            ButtonVideoAds.SetActive(false);
            IsRespawn = true;
        }

    }
    private void GameOver()
    {
        GetComponent<SpriteRenderer>().enabled = false;
        gm.Pause = true;
        gm.GameOverMenu.SetActive(true);

        // countAds is static, so the interstitial shows on the first, third, fifth and later odd
        // game overs of the app session.
        if (GlobalData.countAds == 1)
        {
            GlobalData.countAds = 0;
            FindObjectOfType<Admob_Runner>().ShowInterstitial();
        }
        else
        {
            GlobalData.countAds = 1;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        switch (other.tag)
        {
            case "Coin":
                GlobalData.Coin += 1;
                gm.RoundMoney += 1;
                // A coin must carry a Generator component. The 0.8 s delay lets the coin's
                // AudioSource play before the object is removed.
                other.GetComponent<Generator>().active = false;
                Destroy(other.gameObject, 0.8f);
                other.GetComponent<AudioSource>().Play();
                break;

            case "Enemy":
                cam.Play("Damage");
                HitSound.Play();
                Health -= 1;
                // The Animator is optional. Trigger enemies that have one play "TripClose", and
                // every trigger enemy is removed after 5 s.
                if (other.GetComponent<Animator>())
                {
                    other.GetComponent<Animator>().Play("TripClose");

                }
                Destroy(other.gameObject, 5);

                if (Health <= 0)
                {
                    GameOver();
                }
                break;
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        switch (other.collider.tag)
        {
            case "Enemy":
                // Enemies hit through a solid collision are removed at once, unlike the delayed
                // removal for trigger enemies.
                Destroy(other.gameObject);
                cam.Play("Damage");
                HitSound.Play();
                Health -= 1;
                if (Health <= 0)
                {
                    GameOver();
                }
                break;
        }
    }
}
