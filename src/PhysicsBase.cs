/*
 * Raycast collision for an axis-aligned box. Sensors casts fans of rays down, up, left and right
 * from inside the box, turning hits into contact flags and into the bounds minPos and maxPos. Move
 * then translates by a velocity and clamps the position into those bounds. A frame needs Sensors,
 * then Move, then SensorsLate, because Sensors and Move compare isGrounded with isGroundedPrev,
 * which SensorsLate copies forward. Init must run first to size the ray arrays and spacing.
 */
using UnityEngine;

public class PhysicsBase : MonoBehaviour
{
    #region Constructor

    [Header("Properties")]
    public Vector2 size;
    Vector2 halfSize;
    public float rayLenght = 2f;
    public float maxDistanceToMove = 2f;
    public float sensorBuffer = 0.1f;
    public float startRayBuffer = 0.2f;

    public int rayCountVer;
    public int rayCountHor;

    float rayRangeVer;
    float rayRangeHor;

    public LayerMask groundLayer;

    [Header("State")]
    public Vector2 minPos;
    public Vector2 maxPos;

    [System.Serializable]
    public struct Collisions
    {
        public bool isGrounded;
        public bool isGroundedPrev;

        public bool isTouchLeft;
        public bool isTouchRight;
        public bool isTouchWall;
        public bool isTouchWallPrev;
        public bool isTouchTop;

        public float coyoteTime;
        public float jumpPressTime;
        public float groundedTime;

        /// <summary>
        /// Clears only this frame's contact flags; the Prev flags and the three timers are left
        /// untouched so they carry across frames.
        /// </summary>
        public void Reset()
        {
            isGrounded = false;
            isTouchLeft = false;
            isTouchRight = false;
            isTouchWall = false;
            isTouchTop = false;
        }
    }
    public Collisions collisions;

    [Header("Debug")]
    public bool drawRay;

    RaycastHit2D hitBottom;
    RaycastHit2D hitTop;
    RaycastHit2D hitLeft;
    RaycastHit2D hitRight;
    RaycastHit2D hitSurface;
    RaycastHit2D hitSide;

    #endregion

    public Vector2 velocity;

    public void Init()
    {
        halfSize = size * 0.5f;
        // Ray spacing inset by sensorBuffer at both ends: for size.x 1, sensorBuffer 0.1 and
        // rayCountVer 5 it is 0.2, giving rays at offsets -0.4, -0.2, 0, 0.2 and 0.4. Each count
        // must be at least 2 for the spacing to be finite.
        rayRangeVer = (size.x - 2.0f * sensorBuffer) / (rayCountVer - 1);
        rayRangeHor = (size.y - 2.0f * sensorBuffer) / (rayCountHor - 1);
        rayBot = new RaycastHit2D[rayCountVer];
        botDist = new float[rayCountVer];
    }

    RaycastHit2D[] rayBot;

    #region Sensors

    RaycastHit2D highestRayBot;
    float[] botDist;

    public void Sensors()
    {
        collisions.Reset();

        //Coli check under
        for (int i = 0; i < botDist.Length; i++)
        {
            // Seeds every column with the lowest allowed floor, so a column whose ray misses stays
            // at position minus maxDistanceToMove.
            botDist[i] = transform.position.y - maxDistanceToMove;
        }

        for (int i = 0; i < rayCountVer; i++)
        {
            // Rays start startRayBuffer below the center rather than at the bottom edge, so ground
            // the box has slightly sunk into is still hit.
            rayBot[i] = Physics2D.Raycast(new Vector2(transform.position.x - halfSize.x + sensorBuffer + i * rayRangeVer, transform.position.y - startRayBuffer), Vector2.down, rayLenght, groundLayer);
            if (drawRay)
                Debug.DrawRay(new Vector2(transform.position.x - halfSize.x + sensorBuffer + i * rayRangeVer, transform.position.y - startRayBuffer), Vector2.down * rayBot[i].distance);

            if (rayBot[i])
                botDist[i] = Mathf.Max(botDist[i], rayBot[i].point.y);

            if (i == 0)
            {
                highestRayBot = rayBot[0];
            }
            else
            {
                //Find raycast with the most distance
                if (rayBot[i].point.y > highestRayBot.point.y)
                {
                    highestRayBot = rayBot[i];
                }
            }
        }

        if (rayBot[0] && rayBot[rayBot.Length - 1])
        {
            // With both outer rays on ground the floor is their average, so on a slope with edge
            // hits at 0 and 0.4 the floor is 0.2.
            minPos.y = (botDist[0] + botDist[botDist.Length - 1]) * 0.5f;

            hitSurface = Physics2D.Raycast(transform.position, Vector2.down, maxDistanceToMove, groundLayer);
        }
        else
        {
            hitSurface = highestRayBot;
            // Over a ledge the highest column wins, so the box rests on whichever part still has
            // ground beneath it.
            minPos.y = Mathf.Max(botDist);
        }

        //If touched, then can't continue do stuff
        if (transform.position.y - halfSize.y <= minPos.y + sensorBuffer)
        {
            // Grounded once the bottom edge is within sensorBuffer of the floor, so hovering
            // slightly above it still counts.
            collisions.isGrounded = true;
        }

        //Coli check on top
        maxPos.y = transform.position.y + maxDistanceToMove;
        for (int i = 0; i < rayCountVer; i++)
        {
            hitTop = Physics2D.Raycast(new Vector2(transform.position.x - halfSize.x + sensorBuffer + i * rayRangeVer, transform.position.y + startRayBuffer), Vector2.up, rayLenght, groundLayer);
            if (drawRay)
                Debug.DrawRay(new Vector2(transform.position.x - halfSize.x + sensorBuffer + i * rayRangeVer, transform.position.y + startRayBuffer), Vector2.up * hitTop.distance);

            // The lowest ceiling hit becomes the upper bound; with no hits it stays
            // maxDistanceToMove above the center.
            if (hitTop) maxPos.y = Mathf.Min(maxPos.y, hitTop.point.y);
        }

        if(transform.position.y + halfSize.y >= maxPos.y - sensorBuffer)
        {
            // Only upward motion is cancelled on a ceiling bump, so falling away from it is
            // unaffected.
            if (velocity.y > 0f)
            {
                collisions.isTouchTop = true;

                velocity = new Vector2(velocity.x, 0f);
            }
        }

        //Coli check left and right
        float angle = 0f;
        minPos.x = transform.position.x - maxDistanceToMove;
        for (int i = 0; i < rayCountHor; i++)
        {
            hitLeft = Physics2D.Raycast(new Vector2(transform.position.x - startRayBuffer, transform.position.y - halfSize.y + sensorBuffer + i * rayRangeHor), Vector2.left, rayLenght, groundLayer);
            if (drawRay)
                Debug.DrawRay(new Vector2(transform.position.x - startRayBuffer, transform.position.y - halfSize.y + sensorBuffer + i * rayRangeHor), Vector2.left * hitLeft.distance);

            if (hitLeft) minPos.x = Mathf.Max(minPos.x, hitLeft.point.x);
        }

        if (transform.position.x - halfSize.x <= minPos.x + sensorBuffer)
        {
            hitSide = Physics2D.Raycast(transform.position, Vector2.left, maxDistanceToMove, groundLayer);
            if (hitSide)
            {
                // A wall only counts when the center ray's normal lies within 15 degrees of
                // horizontal, so slopes still limit the bounds but set no touch flag.
                angle = Vector2.Angle(Vector2.right, hitSide.normal);
                if (angle >= -15f && angle <= 15f)
                {
                    collisions.isTouchLeft = true;
                }
            }

        }

        maxPos.x = transform.position.x + maxDistanceToMove;
        for (int i = 0; i < rayCountHor; i++)
        {
            hitRight = Physics2D.Raycast(new Vector2(transform.position.x + startRayBuffer, transform.position.y - halfSize.y + sensorBuffer + i * rayRangeHor), Vector2.right, rayLenght, groundLayer);
            if (drawRay)
                Debug.DrawRay(new Vector2(transform.position.x + startRayBuffer, transform.position.y - halfSize.y + sensorBuffer + i * rayRangeHor), Vector2.right * hitRight.distance);

            // Like the left side, the nearest hit wins: the smallest x here, the largest x on the
            // left.
            if (hitRight) maxPos.x = Mathf.Min(maxPos.x, hitRight.point.x);
        }

        if (transform.position.x + halfSize.x >= maxPos.x - sensorBuffer)
        {
            hitSide = Physics2D.Raycast(transform.position, Vector2.right, maxDistanceToMove, groundLayer);
            if (hitSide)
            {
                angle = Vector2.Angle(Vector2.left, hitSide.normal);
                if (angle >= -15f && angle <= 15f)
                {
                    collisions.isTouchRight = true;
                }
            }

        }

        collisions.isTouchWall = collisions.isTouchLeft || collisions.isTouchRight;

        if (collisions.isGrounded)
        {
            if (!collisions.isGroundedPrev)
            {
                // On the first grounded frame vertical speed is halved and the landing time
                // stored.
                velocity = new Vector2(velocity.x, velocity.y * 0.5f);
                collisions.groundedTime = Time.time;
            }

            //Reset Coyote Time
            collisions.coyoteTime = 0f;
        }
        else
        {
            // Counts seconds since last grounded; it is reset to zero on every grounded frame.
            collisions.coyoteTime += Time.deltaTime;
        }
    }

    public void SensorsLate()
    {
        // Copying at the end of the frame lets the next Sensors and Move detect a landing as
        // grounded now but not before.
        collisions.isGroundedPrev = collisions.isGrounded;
        collisions.isTouchWallPrev = collisions.isTouchWall;
    }

    /// <summary>
    /// Move the object with specific velocity
    /// </summary>
    public void Move(Vector2 velocity)
    {
        // The parameter shadows the velocity field, so this overload moves only by the given
        // vector.
        Debug.DrawRay(transform.position, velocity, Color.blue);

        //Translate outside physics
        transform.Translate(velocity * Time.deltaTime, Space.World);

        //Move obj
        transform.position = new Vector3(Mathf.Clamp(transform.position.x, minPos.x + halfSize.x, maxPos.x - halfSize.x),
                                         Mathf.Clamp(transform.position.y, minPos.y + halfSize.y, maxPos.y - halfSize.y), 0);

        //Before too, else jitter 
        if (collisions.isGrounded && !collisions.isGroundedPrev)
        {
            // On the landing frame the bottom is set exactly onto the floor, removing the gap of
            // up to sensorBuffer that still counted as grounded.
            transform.position = new Vector2(transform.position.x, minPos.y + halfSize.y);
        }
    }

    public void Move()
    {
        Move(velocity);
    }

    #endregion

    public Vector2 GetSurfaceNormal()
    {
        // Normal of the last floor hit: the center ray when both edge rays hit, otherwise the
        // highest column.
        return hitSurface.normal;
    }

    public Vector2 GetSideNormal()
    {
        // hitSide is only set when the box reaches a side bound, the right probe overriding the
        // left, and keeps its old value in frames without side contact.
        return hitSide.normal;
    }
}
