/*
 * Moves a projectile through its CharacterController each physics step along dir. It removes its
 * GameObject after 3 seconds of flight, once it drops below a height of 0.3, or when it enters a
 * trigger that carries a Wall, an Obstacle or any of the four armor components.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    private float timer;
    public Vector3 dir;
    public float bulletSpeed = 200;
    private float interval = 3.0f;
    private CharacterController Cc;

    void Start()
    {
        Cc = this.gameObject.GetComponent<CharacterController>();
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // The distance per step is dir times speed times the step: a unit dir at 200 with a 0.02 s
        // step moves 4 units, and a longer dir moves proportionally further.
        Cc.Move(dir * bulletSpeed * Time.fixedDeltaTime);
        timer += Time.fixedDeltaTime;
        if (timer > interval)
        {
            Destroy(this.gameObject);
            timer = 0;
        }
        if (this.transform.position.y < 0.3)
        {
            Destroy(this.gameObject);
            timer = 0;
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        Wall cmp2 = null;
        // No check returns early, so several component types can match in one call and each one
        // calls Destroy.
        if (other.TryGetComponent<Wall>(out cmp2))
        {
            Destroy(this.gameObject);
            timer = 0;
        }
        Obstacle cmp3 = null;
        if (other.TryGetComponent<Obstacle>(out cmp3))
        {
            Destroy(this.gameObject);
            timer = 0;
        }

        FrontArmor cmpp1 = null;
        if (other.TryGetComponent<FrontArmor>(out cmpp1))
        {
            Destroy(this.gameObject);
            timer = 0;
        }

        RearArmor cmpp2 = null;
        if (other.TryGetComponent<RearArmor>(out cmpp2))
        {
            Destroy(this.gameObject);
            timer = 0;
        }

        RightArmor cmpp3 = null;
        if (other.TryGetComponent<RightArmor>(out cmpp3))
        {
            Destroy(this.gameObject);
            timer = 0;
        }
        LeftArmor cmpp4 = null;
        if (other.TryGetComponent<LeftArmor>(out cmpp4))
        {
            Destroy(this.gameObject);
            timer = 0;
        }



    }
}
