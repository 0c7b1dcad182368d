/*
 * Draws a waterfall as a column of pre-spawned segment objects running from an anchor along
 * fallDirection until it meets a collider. Start caches the first child as the audio transform,
 * spawns every segment and one splash object; each Update raycasts for the nearest obstacle, shows
 * only the segments needed to reach it, shortens the last, and moves splash and audio to the
 * impact point. Segments are never destroyed, only toggled. The object needs at least one child
 * before Start.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class WaterfallSource : MonoBehaviour
{
    [Header("Prefabs")]
    [SerializeField] private GameObject segmentPrefab;
    [SerializeField] private GameObject splashPrefab;

    [Header("Raycasting")]
    [SerializeField] private LayerMask collisionLayer;
    [SerializeField] private float raycastOffset;

    [Header("Settings")]
    [SerializeField] private Vector2 fallDirection = Vector2.down;
    [SerializeField] private Vector2 segmentAnchor = Vector2.down;
    [SerializeField] private int maxSegmentsAmount = 10;

    //RUNTIME VARIABLES
    private float obstacleDistance;
    /// <summary>
    /// Filled once by InstantiateAllSegments; entry i sits i fall steps past the anchor.
    /// </summary>
    private List<Segment> _segments;
    private Transform audioTransform;
    private GameObject splashGO;
    private Vector3 previousPosition;
    //getters
    public List<Segment> Segments
    {
        get
        {
            // Created lazily so the list exists even if read before Start.
            if (_segments == null)
            {
                _segments = new List<Segment>();
            }

            return _segments;
        }
        private set { _segments = value; }
    }
    public Vector2 RayStart => (Vector2)transform.position + segmentAnchor + fallDirection * raycastOffset + fallDirection / 100f;
    /// <summary>
    /// RayStart skips raycastOffset steps plus a hundredth of a step past the anchor, and RayEnd
    /// subtracts the same amounts, so it always lands at position plus anchor plus
    /// maxSegmentsAmount steps; e.g. anchor (0,0), direction (0,-1) and 10 segments give an end 10
    /// units below, whatever the offset.
    /// </summary>
    public Vector2 RayEnd => RayStart + fallDirection * maxSegmentsAmount - fallDirection * raycastOffset - fallDirection / 100f;
    public float RayLength => Vector2.Distance(RayStart, RayEnd);

    private void Start()
    {
        audioTransform = transform.GetChild(0);
        InstantiateAllSegments();
        InstantiateSplashGO();
    }
    private void FixedUpdate()
    {
    }
    private void Update()
    {
        obstacleDistance = GetDistanceToObstacle();
        // Counts the fall steps needed to cover the distance; with a unit direction and distance
        // 3.4, four segments are shown and the fourth is scaled to 0.4, which is 3.4 minus three
        // full steps. A distance of zero shows none.
        int obstacleSegmentIndex = Mathf.CeilToInt(obstacleDistance / fallDirection.magnitude);
        float endSegmentScale = obstacleDistance - (obstacleSegmentIndex > 0 ? obstacleSegmentIndex - 1 : 0) * fallDirection.magnitude;

        ActivateAndScaleSegmentAmount(obstacleSegmentIndex, endSegmentScale);
        // Impact point measured from the anchor; splash and audio both move there.
        SetSplashPositionAndRotation((Vector2)transform.position + segmentAnchor + obstacleDistance * fallDirection);
    }
    //Instantiate all segments and gets all the renderers and colliders
    public void InstantiateAllSegments()
    {
        for (int i = 0; i < maxSegmentsAmount; i++)
        {
            GameObject segment = Instantiate(
                segmentPrefab,
                transform.position + (Vector3)segmentAnchor + (Vector3)fallDirection * i,
                Quaternion.identity,
                transform);
            Segment newSegment = new Segment(segment);
            newSegment.SetDirection(fallDirection);
            Segments.Add(newSegment);
        }
    }
    //Sets the state of the selected segments amount
    public void ActivateAndScaleSegmentAmount(int segmentAmount, float endSegmentScale)
    {
        // Keeps the count within the spawned segments.
        if (segmentAmount > maxSegmentsAmount)
        {
            segmentAmount = maxSegmentsAmount;
        }
        for (int i = 0; i < Segments.Count; i++)
        {
            Segments[i].SetActive(i < segmentAmount);
            // Only the last shown segment gets the partial y scale and a world z of 1; every other
            // segment is reset to full scale each frame, so one shortened earlier regains its size
            // once the water reaches past it. With segmentAmount 0 no segment matches.
            if (i == segmentAmount - 1)
            {
                Segments[i].Scale(new Vector3(1, endSegmentScale, 1));
                Segments[i].GO.transform.position = new Vector3(Segments[i].GO.transform.position.x, Segments[i].GO.transform.position.y, 1);
                continue;
            }
            Segments[i].Scale(Vector3.one);
        }
    }
    //Returns the distance between the first segmnet and the closest obstacle
    public float GetDistanceToObstacle()
    {
        return Vector3.Distance((Vector2)transform.position + segmentAnchor, GetObstacleCollisionPosition());
    }
    //Sets the position of the splash based on the position passed
    public void SetSplashPositionAndRotation(Vector3 position)
    {
        audioTransform.position = position;
        splashGO.transform.position = position;
        //orientate the segment to the direction its running towards, based on the segments normal on impact
        RaycastHit2D[] hits = new RaycastHit2D[2];
        int hitCount = Physics2D.RaycastNonAlloc(RayStart, fallDirection, hits, RayLength, collisionLayer);
        // Only the first of up to two hits is used; no hit or a WaterPass tag leaves the splash
        // rotation unchanged.
        if (hitCount > 0 && hits[0].collider.tag != "WaterPass")
        {
            //orientating based on normal from first hit
            float rotationOffset = Mathf.Atan2(hits[0].normal.x, hits[0].normal.y) * Mathf.Rad2Deg;
            // rotation
            Quaternion targetRotation = Quaternion.Euler(0, 0, Mathf.Atan2(fallDirection.y, fallDirection.x) * Mathf.PI / 180 - rotationOffset);
            splashGO.transform.rotation = targetRotation;
        }
    }
    //Scales the specified segment
    public void ScaleSegment(int segmentIndex, Vector3 scale)
    {
        Segments[segmentIndex].Scale(scale);
    }
    public void InstantiateSplashGO()
    {
        // Atan2 returns radians, and Euler takes degrees.
        Quaternion splashRotation = Quaternion.Euler(0, 0, Mathf.Atan2(fallDirection.y, fallDirection.x) * Mathf.Rad2Deg);
        // Spawned at the source; every Update moves it to the impact point.
        splashGO = Instantiate(splashPrefab, transform.position, splashRotation, transform);
    }
    //Returns the closest obstacle
    public Vector3 GetObstacleCollisionPosition()
    {
        RaycastHit2D hit = Physics2D.Raycast(RayStart, fallDirection, RayLength, collisionLayer);
        // An object named WaterPipe hides the splash but still stops the water there unless it is
        // also tagged WaterPass.
        if (hit && hit.transform.name == "WaterPipe")
        {
            splashGO.SetActive(false);
        }
        else
        {
            splashGO.SetActive(true);
        }
        // A WaterPass collider lets the water run to full length, and since Raycast reports only
        // the first hit, colliders behind it are not found.
        return hit && hit.collider.tag != "WaterPass" ? hit.point : RayEnd;
    }
    //SCENE GIZMOS
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        for (int i = 0; i < maxSegmentsAmount; i++)
        {
            // Each box is centered half a step into its segment slot.
            Gizmos.DrawWireCube((Vector2)transform.position + segmentAnchor + (i + 0.5f) * fallDirection, Vector2.one);
        }
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(RayStart, RayEnd);
    }
    /// <summary>
    /// Wraps a spawned segment with its cached SpriteRenderer and Collider2D.
    /// </summary>
    public class Segment
    {
        public readonly SpriteRenderer spriteRenderer;
        public readonly Collider2D collider;
        public readonly GameObject GO;
        public Segment(GameObject GO)
        {
            this.GO = GO;
            // With a null object both component references stay null and SetActive does nothing.
            if (GO != null)
            {
                spriteRenderer = this.GO.GetComponent<SpriteRenderer>();
                collider = this.GO.GetComponent<Collider2D>();
            }
        }
        /// <summary>
        /// Toggles rendering and collision only; the GameObject itself is left active.
        /// </summary>
        public void SetActive(bool state)
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.enabled = state;
            }
            if (collider != null)
            {
                collider.enabled = state;
            }
        }
        public void Scale(Vector3 scale)
        {
            GO.transform.localScale = scale;
        }
        public void SetDirection(Vector2 direction)
        {
            // Vector2.Angle is unsigned, 0 to 180, so the sign comes from x; direction (1,0)
            // yields +90, turning the local down axis to point right.
            float angle = Vector2.Angle(Vector2.down, direction);
            angle = direction.x > 0 ? angle : -angle;
            GO.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }
    }
}
