/*
 * A magnet that decides in Start whether it is a box or a circle, from its enabled collider, and
 * sizes its background, particle shapes and sprite pieces to match. While activated, it looks each
 * frame for a player with a Gravity component in its field. It cancels, on entry only, the
 * player's motion away from the magnet, then pulls the player. Activate, which RalphLightning
 * calls, flips the state and refreshes the sprites, particles and sound.
 */
using UnityEngine;
[RequireComponent(typeof(BoxCollider2D))]

public class Magnet : MonoBehaviour
{
    BoxCollider2D box;
    CircleCollider2D circle;
    Vector2 size;
    /// <summary>
    /// Half a unit below the pivot in the magnet's rotated frame; only the gizmo drawing uses it.
    /// </summary>
    Vector2 startOffset
    {
        get
        {
            return transform.rotation * new Vector2(0, -0.5f);
        }
    }
    enum MagnetType
    {
        box,
        circle
    }
    Vector2 direction;
    [SerializeField] LayerMask playerLayer;
    [SerializeField] float length;
    [SerializeField] ParticleSystem upwardsEffect;
    [SerializeField] ParticleSystem lightning;
    [SerializeField] public bool activated;
    [SerializeField] float fadeSpeed;
    [SerializeField] float maxFade;
    [Header("MagnetPieces")]
    [SerializeField] GameObject RightPiece;
    [SerializeField] GameObject LeftPiece;
    [SerializeField] GameObject MiddlePiece;
    [SerializeField] GameObject CirclePiece;
    MagnetType magnetType;
    /// <summary>
    /// Set once the player is found in the field, so the velocity cancel runs on entry only. It is
    /// cleared when the player leaves or the magnet turns off.
    /// </summary>
    bool ralphHit;
    /// <summary>
    /// For a box, particles outside this region are culled; for a circle, particles inside its
    /// inner core are culled.
    /// </summary>
    Bounds particleBounds;
    Transform backgroundEffectObject;

    /// <summary>
    /// The buffer is sized to the system's maximum particle count, so GetParticles can fill it
    /// every frame without a new array.
    /// </summary>
    ParticleSystem.Particle[] particles;

    void Start()
    {
        foreach (Collider2D col in GetComponents<Collider2D>())
        {
            // If both colliders are enabled, the later one in GetComponents order decides. If
            // neither is enabled, the type stays box, the enum's default.
            if (col.enabled == true && col.GetType() == typeof(CircleCollider2D))
            {
                magnetType = MagnetType.circle;
                Debug.Log("IS a Circle!");
            }
           else if (col.enabled == true && col.GetType() == typeof(BoxCollider2D))
            {
                magnetType = MagnetType.box;
            }
        }
        particles = new ParticleSystem.Particle[upwardsEffect.main.maxParticles];
        if (magnetType == MagnetType.box)
        {
            box = GetComponent<BoxCollider2D>();
            size = new Vector2(box.size.x * transform.localScale.x, box.size.y * transform.localScale.y);
            // The field hangs below the magnet. With length 4, the centre is (0,-2.5) and the
            // height of 4 covers y from -0.5 to -4.5.
            particleBounds = new Bounds(new Vector3(0, -(length / 2 + 0.5f), 0), new Vector3(size.x, length, 1));
            // A box magnet uses child 0 as its field background; a circle uses child 1 and hides
            // child 0.
            backgroundEffectObject = transform.GetChild(0);
            backgroundEffectObject.localPosition = particleBounds.center;
            backgroundEffectObject.localScale = particleBounds.size;
            ParticleSystem.ShapeModule shape = upwardsEffect.shape;
            shape.scale = new Vector3(particleBounds.size.x, particleBounds.size.y, 0);
            shape = lightning.shape;
            shape.scale = new Vector3(size.x, shape.scale.y, shape.scale.z);
            ParticleSystem.EmissionModule emission = upwardsEffect.emission;
            // Emission scales with the field's area: a 3 by 4 field emits 0.75 particles per
            // second.
            emission.rateOverTime = particleBounds.size.x * particleBounds.size.y/16;
        }
        else if (magnetType == MagnetType.circle)
        {
            circle = GetComponent<CircleCollider2D>();
            // The outer field's diameter. Radius 0.5, length 2 and scale 1 give 5 by 5.
            size = new Vector2((circle.radius+length) * 2 * transform.localScale.x,  (circle.radius+length) * 2 * transform.localScale.y);
            backgroundEffectObject = transform.GetChild(1);
            Transform backgroundEffectObject2 = transform.GetChild(0);//gets backcgroundparticles
            backgroundEffectObject2.GetComponent<SpriteRenderer>().enabled = false;
            
            particleBounds = new Bounds(Vector3.zero, size);
            backgroundEffectObject.localPosition = particleBounds.center;
            backgroundEffectObject.localScale = particleBounds.size;
            Vector2 circleSize = new Vector2(circle.radius * transform.localScale.x, circle.radius * transform.localScale.y);
            // The region is reused as a small core box for culling. Its side is 0.8 times the
            // scaled radius, so radius 0.5 gives a side of 0.4.
            particleBounds = new Bounds(Vector3.zero, circleSize*0.80f);
            ParticleSystem.ShapeModule shape = lightning.shape;
            shape.shapeType = ParticleSystemShapeType.Circle; 
            shape.position = Vector3.zero;
            shape.scale = Vector3.one;

            shape.radius = circle.radius;

            shape = upwardsEffect.shape;
            shape.radius = circle.radius + length;
        }
        // The pieces are spawned before ChangeMagnets so that it can find their MagnetSprite
        // components.
        SpawnMagnetSegments();
        ChangeMagnets(activated);
        StartEffects();
    }
    public void Activate()
    {
        activated = !activated;
       
        ChangeMagnets(activated);
        StartEffects();
    }

    void SpawnMagnetSegments()
    {
        if (magnetType == MagnetType.box)
        {
            // A width of exactly 1 gets one middle piece; any other width under 2 gets none.
            if (size.x == 1)
            {
                Instantiate(MiddlePiece, transform);
            }
            else if (size.x >= 2)
            {
                GameObject leftPiece = Instantiate(LeftPiece, transform);
                // For width 4, the end pieces sit at -1.5 and 1.5. The loop runs for i = 0 and 1,
                // putting middle pieces at -0.5 and 0.5.
                leftPiece.transform.localPosition = new Vector2(-((size.x - 1) / 2), 0);
                GameObject rightPiece = Instantiate(RightPiece, transform);
                rightPiece.transform.localPosition = new Vector2((size.x - 1) / 2, 0);
                if (size.x > 2)
                {
                    for (int i = 0; i <= size.x - 3; i++)
                    {
                        GameObject middlePiece = Instantiate(MiddlePiece, transform);
                        middlePiece.transform.localPosition = new Vector2(-((size.x - 1) / 2) + 1 + i, 0);
                    }
                }
            }
        }
        else if (magnetType == MagnetType.circle)
        {
            GameObject circlePiece = Instantiate(CirclePiece, transform);
            Vector2 circleSize = new Vector2(circle.radius * transform.localScale.x, circle.radius * transform.localScale.y);
            Bounds circleBounds = new Bounds(Vector3.zero, circleSize);
            circlePiece.transform.localPosition = circleBounds.center;
            circlePiece.transform.localScale = circleBounds.size;

        }

    }
    void StartEffects()
    {
        if (activated == true)
        {
            if (upwardsEffect != null)
            {
                upwardsEffect.Play();
            }
            lightning.Play();
            // StartEffects also runs from Start, so each magnet plays its on or off sound when the
            // scene begins.
            CarryoverInfo.Instance.GetComponent<AudioManager>().Play("MagnetizeOn");
        }
        else
        {
            if (upwardsEffect != null)
            {
                upwardsEffect.Stop();
            }
            lightning.Stop();
            CarryoverInfo.Instance.GetComponent<AudioManager>().Play("MagnetizeOff");
        }
    }
    void ChangeMagnets(bool b)
    {
        // This also picks up a MagnetSprite on this object itself, if it has one, as well as those
        // on the spawned pieces.
        MagnetSprite[] magnetPieces = GetComponentsInChildren<MagnetSprite>();
        foreach (MagnetSprite m in magnetPieces)
        {
            m.ChangeSprite(b);
        }
    }
    void FadeBackground()
    {
        SpriteRenderer boxSprite = backgroundEffectObject.GetComponent<SpriteRenderer>();
        float alp = boxSprite.color.a;
        // Alpha moves fadeSpeed per second towards maxFade or towards zero. With fadeSpeed 2 and
        // maxFade 0.5, a full fade takes 0.25 s. It runs every frame, whether or not the magnet is
        // on.
        alp += activated == false ? -fadeSpeed * Time.deltaTime : fadeSpeed * Time.deltaTime;
        alp = Mathf.Clamp(alp, 0, maxFade);
        Color c = boxSprite.color;
        c.a = alp;
        boxSprite.color = c;
    }
    void Update()
    {
        FadeBackground();
        if (activated == false)
        {
            // Clearing the flag while the magnet is off means the next activation re-runs the
            // velocity cancel for a player already inside. The pull and the particle culling are
            // skipped while off.
            if(ralphHit==true)
            {
                ralphHit = false;
            }
            return;
        }
        Gravity grav = CheckIfPlayerIsUnder();
        if (grav != null)
        {
            

            if (ralphHit == false)
            {
                ralphHit = true;
                Vector2 vel = Vector2.zero;
                // Rounding up to two places makes tiny rotation noise read as zero. A positive
                // product means the player moves opposite to up on that axis, away from the
                // magnet, and only that component is cancelled. For an upright box magnet, up is
                // (0,1): check is 0, so x is kept, and a fall at vy -3 gives check2 = 3, so vy is
                // zeroed.
                float check = grav.transform.GetComponent<Rigidbody2D>().velocity.x * -Mathf.Round(transform.up.x * 100) / 100;
                if (check < 0)
                {
                }
                else if (check > 0)
                {
                    vel = new Vector2(grav.transform.GetComponent<Rigidbody2D>().velocity.x, 0);
                }
                else if (check == 0)
                {
                }

                float check2 = grav.transform.GetComponent<Rigidbody2D>().velocity.y * -Mathf.Round(transform.up.y * 100) / 100;
                if (check2 < 0)
                {
                }
                else if (check2 > 0)
                {
                    vel = new Vector2(vel.x, grav.transform.GetComponent<Rigidbody2D>().velocity.y);
                }
                else if (check2 == 0)
                {
                }
                grav.transform.GetComponent<Rigidbody2D>().velocity -= vel;
            }
            if (magnetType == MagnetType.box)
            {
                // A box pulls along up, back towards the magnet and opposite to the cast
                // direction; a circle pulls towards its centre.
                grav.Pull(transform.up);
            }
            else if (magnetType == MagnetType.circle)
            {
                grav.Pull((transform.position - grav.transform.position).normalized);

            }
        }
        else
        {
            if (ralphHit == true)
            {
                ralphHit = false;
            }

        }
        particleBounds.center = Vector2.zero;
        if (magnetType == MagnetType.box)
        {
            int particleCount = upwardsEffect.GetParticles(particles);
            for (int i = 0; i < particleCount; i++)
            {
                if (particleBounds.Contains(particles[i].position) == false)
                {
                    particles[i].remainingLifetime = -1;
                }
            }
            upwardsEffect.SetParticles(particles, particleCount);
        }
        else if (magnetType == MagnetType.circle)
        {
            
            int particleCount = upwardsEffect.GetParticles(particles);
            for (int i = 0; i < particleCount; i++)
            {
                if (particleBounds.Contains(particles[i].position) == true)
                {
                    particles[i].remainingLifetime = -1;
                }
            }
            upwardsEffect.SetParticles(particles, particleCount);
        }
    }
    Gravity CheckIfPlayerIsUnder()
    {
        Collider2D hit = null;
        if (magnetType == MagnetType.box)
        {
            float rotation = transform.eulerAngles.z;
            // Sweeps the scaled box along -up for length, rotated with the magnet, and takes only
            // the first hit on the player layer.
            RaycastHit2D ray = Physics2D.BoxCast(transform.position, size, rotation, -transform.up, length, playerLayer);
            hit = ray.collider;
            
        }
        else if (magnetType == MagnetType.circle)
        {
            hit = Physics2D.OverlapCircle(transform.position, length + GetComponent<CircleCollider2D>().radius, playerLayer);
        }
        if (hit != null && hit.transform != null)
        {
            // Returns null when nothing on playerLayer is in reach or when the object hit has no
            // Gravity.
            if (hit.transform.GetComponent<Gravity>() != null)
            {
                Debug.Log("We have a gravity!");
                return hit.transform.GetComponent<Gravity>();
            }

        }


        return null;
    }
    void OnDrawGizmos()
    {
        // Repeats Start's type detection and box sizing so the gizmo matches in the editor. This
        // also writes magnetType, box and size.
        foreach (Collider2D col in GetComponents<Collider2D>())
        {
            if (col.enabled == true && col.GetType() == typeof(CircleCollider2D))
            {
                magnetType = MagnetType.circle;

            }
            else if (col.enabled == true && col.GetType() == typeof(BoxCollider2D))
            {
                magnetType = MagnetType.box;
            }
        }
        Gizmos.color = Color.red;
        if (magnetType == MagnetType.box)
        {
            box = GetComponent<BoxCollider2D>();
            size = new Vector2(box.size.x * transform.localScale.x, box.size.y * transform.localScale.y);
            Vector2 dimentions = new Vector2(box.size.x * transform.localScale.x, 0);
            dimentions = transform.rotation * dimentions;
            Vector2 offset = (Vector2)transform.position + startOffset;
            // Draws the two sides and the far edge of the box field, starting half a unit below
            // the pivot.
            Gizmos.DrawLine(offset - dimentions / 2, offset - dimentions / 2 - (Vector2)transform.up * length);
            Gizmos.DrawLine(offset + dimentions / 2, offset + dimentions / 2 - (Vector2)transform.up * length);
            Gizmos.DrawLine(offset - dimentions / 2 - (Vector2)transform.up * length, offset + dimentions / 2 - (Vector2)transform.up * length);
        }
        else if (magnetType == MagnetType.circle)
        {
            Gizmos.DrawWireSphere(transform.position, length + GetComponent<CircleCollider2D>().radius);
        }
        Gizmos.color = Color.green;
    }
}
