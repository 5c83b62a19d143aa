/*
 * For the local player only, this code charges a jump while Space is held. On release, it sets a
 * momentum multiplier from how soon after landing the key came up, then launches the Rigidbody
 * forward. Update runs GroundCheck before HandleJumpInput so isGrounded and lastLandTime are
 * current for that frame. HandleJumpInput calls UpdateMomentumOnJump before LaunchJump, which
 * reads the multiplier.
 */
using Mirror;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class TomatoPlayerMovement : NetworkBehaviour
{
    Rigidbody rb;

    [Header("Ground Check")]
    public Transform groundCheck;
    public LayerMask groundMask;
    bool isGrounded = true;

    [Header("Jump Charge Settings")]
    public float jumpForceGrowSpeed = 2.33f;
    public float minJumpForce = 3f;
    public float maxJumpForce = 10f;
    float currentJumpForce = 0f;
    bool isChargingJump = false;

    [Header("Momentum Settings")]
    public float perfectWindow = 0.1f;
    public float okWindow = 0.3f;

    public float momentumIncreaseFactor = 1.1f;
    public float momentumDecayFactor = 0.9f;

    public float momentumMin = 1.0f;
    public float momentumMax = 2.5f;

    float momentumMultiplier = 1.0f;
    /// <summary>
    /// Starts far in the past and isGrounded starts true, so no landing is recorded until a real
    /// false-to-true transition; a jump before then gets the late case.
    /// </summary>
    float lastLandTime = -10f;

    [Header("Jump Height Settings")]
    public float jumpHeight = 2f;
    public float groundCheckRadius = 0.3f;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        if (!isLocalPlayer) return;

        GroundCheck();
        HandleJumpInput();
    }

    void GroundCheck()
    {
        // Only consider objects tagged "Ground" or "Surface"
        Collider[] colliders = Physics.OverlapSphere(groundCheck.position, groundCheckRadius, groundMask);
        // A landing is the frame where isGrounded goes from false to true; only that transition
        // stamps lastLandTime.
        bool wasGrounded = isGrounded;
        isGrounded = false;

        foreach (var col in colliders)
        {
            if (col.gameObject.CompareTag("Ground") || col.gameObject.CompareTag("Surface"))
            {
                isGrounded = true;
                break;
            }
        }

        if (isGrounded && !wasGrounded)
        {
            lastLandTime = Time.time;
        }
    }

    void UpdateMomentumOnJump()
    {
        float timeSinceLanding = Time.time - lastLandTime;
        // Timing is measured at key release. With the defaults, 0.05 s after landing gives ×1.1
        // capped at 2.5, 0.2 s gives ×0.9 floored at 1.0, and anything later resets to
        // momentumMin.
        if (timeSinceLanding <= perfectWindow)
        {
            momentumMultiplier = Mathf.Min(momentumMultiplier * momentumIncreaseFactor, momentumMax);
            Debug.Log($"Perfect timing! Momentum increased to {momentumMultiplier:F3}");
        }
        else if (timeSinceLanding <= okWindow)
        {
            momentumMultiplier = Mathf.Max(momentumMultiplier * momentumDecayFactor, momentumMin);
            Debug.Log($"OK timing! Momentum stays at {momentumMultiplier:F3}");
        }
        else
        {
            momentumMultiplier = momentumMin;
            Debug.Log($"Late timing! Momentum set to {momentumMultiplier:F3}");
        }
    }

    void HandleJumpInput()
    {
        if (!isChargingJump && Input.GetKeyDown(KeyCode.Space))
        {
            isChargingJump = true;
            currentJumpForce = minJumpForce;
        }

        if (isChargingJump)
        {
            // The charge grows from minJumpForce at jumpForceGrowSpeed per second. With the
            // defaults it reaches 10 after about (10 − 3) / 2.33 ≈ 3 s, then stays clamped.
            currentJumpForce += jumpForceGrowSpeed * Time.deltaTime;
            currentJumpForce = Mathf.Clamp(currentJumpForce, minJumpForce, maxJumpForce);

            if (Input.GetKeyUp(KeyCode.Space))
            {
                UpdateMomentumOnJump();

                // Do the jump immediately
                LaunchJump(currentJumpForce);

                isChargingJump = false;
                currentJumpForce = 0f;
                // The next GroundCheck reads this as wasGrounded, so any ground overlap on that
                // frame is stamped as a fresh landing.
                isGrounded = false; // block repeated jumps
            }
        }
    }

    /// <summary>
    /// Receives the charged jump force and treats it as the intended horizontal distance before
    /// momentum weighting.
    /// </summary>
    void LaunchJump(float horizontalDistance)
    {
        if (!isGrounded)
            return; // Block if not grounded

        // Launch forward direction from main camera
        Vector3 forward = Camera.main.transform.forward;
        // Flattening keeps the launch direction horizontal whatever the camera's pitch.
        forward.y = 0f;
        if (forward.sqrMagnitude < 0.0001f)
            forward = Vector3.forward; // fallback if camera looking straight down
        else
            forward.Normalize();

        // Calculate horizontal distance weighted by momentum
        float weightedDistance = horizontalDistance * momentumMultiplier;

        // Calculate required vertical velocity for max height = jumpHeight
        // v = sqrt(2 * g * h)
        float gravity = Mathf.Abs(Physics.gravity.y);
        // With gravity 9.81 and jumpHeight 2, this gives v ≈ 6.26 and airTime ≈ 1.28 s, so a force
        // of 3 at momentum 1.0 yields a horizontal speed of about 2.35.
        float verticalVelocity = Mathf.Sqrt(2 * gravity * jumpHeight);

        // Estimate horizontal velocity to achieve weightedDistance during jump air time
        // t_air = 2 * v / g
        float airTime = verticalVelocity / gravity * 2f;

        // horizontal velocity = distance / air time
        float horizontalVelocity = weightedDistance / airTime;

        Vector3 velocity = forward * horizontalVelocity + Vector3.up * verticalVelocity;

        // Assigning rather than adding velocity discards any motion the body had before the jump.
        rb.velocity = velocity;

        Debug.Log($"Jump launched! Distance: {weightedDistance:F3}, Momentum: {momentumMultiplier:F3}");
    }
}
