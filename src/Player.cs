/*
 * Runs the player: a tap or click fires a ray toward the pointer, and a hit makes Pull lerp the
 * player to the hook with physics off. Start resets the static isDead, height and clicks that the
 * UI and platforms read, and Die saves the highscore and tells the UI.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    [SerializeField]
    private LineRenderer line;
    [SerializeField]
    private Rigidbody2D rb;
    [SerializeField]
    private Transform hookPos;
    [Space]
    [SerializeField]
    private GameObject deathFX;
    [SerializeField]
    private Material background;

    [Space]
    [SerializeField]
    private float fireDistance;
    private Vector2 initPos;
    private bool attached;

    public static bool isDead;
    public static int height;
    public static int clicks;

    private void Start()
    {

        SetUpHook();
        initPos = transform.position;
        isDead = false;
        height = 0;
        clicks = 0;

    }

    private void Update()
    {

        // Scrolls the background with both the player's travel since start and elapsed time, at a
        // tenth of each.
        background.SetTextureOffset("_MainTex", new Vector2(transform.position.x - initPos.x, transform.position.y - initPos.y) * 0.1f + new Vector2(Time.time, Time.time) * 0.1f);

        // Falling 150 units below the height where the next level will spawn kills the player; the
        // isDead check keeps Die from running twice.
        if (!isDead && transform.position.y < WorldGen.currentLevel - 150)
        {
            Die();
        }

        if (isDead)
        {
            return;
        }

        FireHook();
        DrawHook();
        Pull();

        transform.Translate(Input.GetAxis("Horizontal") * 0.2f, 0f, 0f);
        // Height holds the highest whole-number y reached, so falling never lowers the score.
        height = (int)transform.position.y > height ? (int)transform.position.y : height;

    }

    private void SetUpHook()
    {

        line.sortingLayerName = "OnTop";
        line.sortingOrder = 5;

    }

    private void DrawHook()
    {

        if (!attached)

        {
            line.enabled = false;
            return;

        }

        line.enabled = true;

        line.positionCount = 2;
        line.SetPosition(0, transform.position);
        line.SetPosition(1, hookPos.position);

    }

    private void FireHook()
    {

        Vector3 mousePos = Vector3.zero;

        if (Input.touchSupported && Input.touchCount > 0)
        {

            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                mousePos = Input.GetTouch(0).position;
            }

        }

        if (Input.GetMouseButtonDown(0))
        {
            mousePos = Input.mousePosition;
        }

        // A zero vector means no new tap or click this frame.
        if (mousePos != Vector3.zero)
        {

            mousePos.z = 0;

            Vector3 worldMousePos = Camera.main.ScreenToWorldPoint(mousePos);

            GetHookPoint(worldMousePos);

            // On a miss GetHookPoint moves the hook onto the player, so no click is counted and
            // attachment is left as it was.
            if (hookPos.position == transform.position)
            {
                return;
            }
            clicks++;
            attached = true;
        }

    }

    private void Pull()
    {
        // Physics is on by default and switched off only while being pulled, so gravity and
        // collisions resume once the hook releases.
        rb.simulated = true;
        if (transform.position != hookPos.position && attached)
        {
            hookPos.position = new Vector3(hookPos.position.x, hookPos.position.y, 0);
            rb.simulated = false;
            rb.velocity = Vector2.zero;
            transform.position = Vector3.Lerp(transform.position, hookPos.position, Time.deltaTime * 5);

            // The pull ends within one unit of the hook; for example, at a deltaTime of 0.02 each
            // frame covers a tenth of the remaining gap.
            attached &= (transform.position - hookPos.position).magnitude >= 1f;
        }
    }

    private void GetHookPoint(Vector3 point)
    {

        Vector3 dir = (point - transform.position).normalized;
        RaycastHit2D ray = Physics2D.Raycast(transform.position, dir, fireDistance);

        if (!ray)
        {

            hookPos.SetParent(transform);
            hookPos.position = transform.position;
            return;

        }

        hookPos.position = ray.point;
        // Parenting the hook to the hit object lets it follow a moving platform.
        hookPos.parent = ray.transform;
    }

    private void Die()
    { 
        isDead = true;
        rb.simulated = false;
        GetComponent<SpriteRenderer>().enabled = false;
        Instantiate(deathFX, transform);
        // The stored highscore is only ever raised.
        if (PlayerPrefs.HasKey("Highscore"))
        {
            if (PlayerPrefs.GetInt("Highscore") < height)
            {
                PlayerPrefs.SetInt("Highscore", height);
            }
        }
        else
        {
            PlayerPrefs.SetInt("Highscore", height);
        }
        UI.main.OnDeath();
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {

        // Any contact releases the hook.
        attached = false;

        if(collision.gameObject.tag.Equals("Danger"))
        {

            Die();

        }

        // Touching an object whose origin is more than one unit below makes the player ride along
        // with it.
        if(collision.transform.position.y < transform.position.y - 1)
        {

            transform.parent = collision.transform;

        }

    }

    private void OnCollisionExit2D(Collision2D collision)
    {

        if(collision.transform == transform.parent)
        {
            transform.parent = null;
        }

    }

}
