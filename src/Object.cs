/*
 * Sways a platform sideways once it is given a speed and, if isFader, fades it in and out along
 * with its collider, stopping once the player dies.
 */
using UnityEngine;

public class Object : MonoBehaviour
{
    private float speed;
    private static float alpha;
    [SerializeField]
    private bool isFader;

    private void Update()
    {
        // Alpha is shared by every instance, so all faders pulse together.
        alpha = Mathf.Clamp(Mathf.Sin(Time.time), 0, 1);

        if (Player.isDead)
        {

            return;
        }


        // Speed stays zero unless setSpeed is called, and sin of zero is zero, so those platforms
        // stay put.
        transform.Translate(0.4f * Mathf.Sin(speed * Time.time), 0, 0);

        if (!isFader)
        {
            return;

        }

        GetComponent<SpriteRenderer>().color = new Color(0, 0, 1, alpha);
        GetComponent<BoxCollider2D>().enabled = alpha > 0f;

    }
    public void setSpeed(float speed)

    {
        this.speed = speed;
    }
}
