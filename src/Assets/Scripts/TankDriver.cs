/*
 * Drives a tank actor each frame by running exactly one movement mode, picked by priority: timed
 * fly, then skill jump, then hover, then dive-bomb; otherwise the tracks scroll and ram, sting,
 * boost or normal driving runs, and only normal driving also looks for walls to jump onto. The
 * public skill methods set a countdown, and sometimes actor controller flags. Update decrements
 * that countdown and restores the flags when fly or hover expires. Every skill method first
 * cancels any wall jump in progress. After the mode runs, Update recomputes EnginePower and
 * TurningPower from velocity and input.
 */
using com.ootii.Actors;
using com.ootii.Geometry;
using com.ootii.Timing;
using UnityEngine;

namespace com.ootii.Actors {
    public class TankDriver : ActorDriver {
        [Header ("speed multipliers")]
        public float flySpeedMultiplier = 0.5f;
        /// <summary>
        /// Multiplies _MovementSpeed in UpdateRam; stingSpeed does the same in UpdateSting but
        /// drives backwards.
        /// </summary>
        public float ramSpeed = 15;
        public float stingSpeed = 15;

        [Header ("engine info for sound")]
        public float EnginePower;
        public float TurningPower;

        [Header ("Track UV scrolling properties")]
        public MeshRenderer leftTrack;
        public MeshRenderer rightTrack;

        /// <summary>
        /// When true the accumulated offset goes into the texture's X offset, otherwise into Y.
        /// </summary>
        [SerializeField] private bool scroll_x = true;
        /// <summary>
        /// Offset added per frame for full input; it is multiplied by each track's direction factor
        /// and the input magnitude.
        /// </summary>
        [SerializeField, Tooltip ("Scroll Rate for X axis.")] private float scrollRate = -0.05f;
        [SerializeField, Tooltip ("Texture Name in the shader.")] private string textureName = "_MainTex";

        [Header ("Jump to wall settings")]
        public LayerMask JumpToWallRaycastMask;
        const int JumpToWallLayer = 13;
        /// <summary>
        /// Default probe height and distance, and the lift added above the hit point to form the
        /// destination.
        /// </summary>
        const float jumpToWallDestUpOffset = 1.5f;
        public float JumpToWallSpeed = 4f;
        public float JumpToWallOrientSpeed = 0.75f;
        public float JumpToWallHeight = jumpToWallDestUpOffset;
        public float JumpToWallDistance = jumpToWallDestUpOffset;
        /// <summary>
        /// Half of this is the retry interval between wall checks; when positive it also aborts a
        /// jump that runs longer.
        /// </summary>
        public float JumpToWallTimeout = 1f;
        /// <summary>
        /// Distance to the destination under which the wall jump counts as finished.
        /// </summary>
        public float JumpToWallArrivalDistance = 0.03f;

        // Cached jump destination point to move towards
        protected Vector3 mJumpToWallPoint = Vector3.zero;

        // Cached jump destination normal to orient towards
        protected Vector3 mJumpToWallNormal = Vector3.zero;

        // Tells us if we are actually in JumpToWall
        protected bool mIsInJumpToWall = false;

        // How long we've trying to JumpToWall
        protected float mJumpToWallElapsedTime = 0f;

        // Keep the original orient to ground speed saved so we can return it
        // after the jump is over
        protected float mSavedOrientToGroundSpeed = 1f;

        /// <summary>
        /// Starting at -1 lets the first check pass once Time.time exceeds -1 + timeout/2, e.g. 0.5
        /// s with a 1 s timeout. It is updated only on a successful jump or a timeout.
        /// </summary>
        private float _lastJumpToWallTry = -1f;
        private float _flyTimeRemaining = 0f;
        private float _ramTimeRemaining = 0f;
        private float _stingTimeRemaining = 0f;
        private float _boostTimeRemaining = 0f;
        private float _jumpTimeRemaining = 0f;

        /// <summary>
        /// Captured only when no boost is running, so stacked boosts scale the pre-boost speed
        /// rather than an already boosted one.
        /// </summary>
        private float resetMovementSpeed;
        private float resetRotationSpeed;

        /// <summary>
        /// Vertical offset applied each jump frame, reduced by skillJumpFalloff every frame while
        /// positive.
        /// </summary>
        private float skillJumpForce = 2;
        private float skillJumpFalloff = 0.2f;
        private float skillJumpTime;

        private bool diving;
        /// <summary>
        /// Target steered toward while diving; it must be set whenever divingTime is positive,
        /// because UpdateDiveBomb reads its transform.
        /// </summary>
        private ITargettable insect;
        private float divingTime;

        /// <summary>
        /// Hover countdown; the height and bob fields below are overwritten by each Hover call.
        /// </summary>
        private float skillHoverTime;
        private float skillHoverHeight = 2.68f;
        private bool hoverHeightReached;
        /// <summary>
        /// Absolute height the hover climbs to, fixed at the moment Hover is called.
        /// </summary>
        private float endY;

        public float skillHoverBobMinimum = -0.03f;
        public float skillHoverBobMaximum = 0.03f;
        public float hoverSpeed = 10f;
        public float skillHoverBobRate = 1f;
        /// <summary>
        /// Lerp parameter for the bob, running from 0 to just past 1 before the bob limits swap.
        /// </summary>
        private float hoverBobStart = 0;

        private float boostSpeed;
        /// <summary>
        /// Per-renderer material instances whose texture offsets are scrolled; null unless both
        /// track renderers were assigned.
        /// </summary>
        private Material leftTrackMaterial;
        private Material rightTrackMaterial;

        // Track texture offsets
        private float offsetLVal;
        /// <summary>
        /// Offsets accumulate without wrapping for as long as the tracks scroll.
        /// </summary>
        private float offsetRVal;

        private Vector3 rotVelocityTest = new Vector3 (30f, 0f, 0f);

        /// <summary>
        /// Takes each track's own material instance and assigns it back as the shared material, so
        /// the renderer and the cached reference use one object. If either renderer is missing,
        /// both materials stay null and track scrolling is skipped.
        /// </summary>
        private void Start () {
            if (leftTrack != null && rightTrack != null) {
                leftTrackMaterial = leftTrack.material;
                rightTrackMaterial = rightTrack.material;
                leftTrack.sharedMaterial = leftTrackMaterial;
                rightTrack.sharedMaterial = rightTrackMaterial;
            }
        }
        /// <summary>
        /// Reverse means negative forward input, not the actual velocity.
        /// </summary>
        public bool IsMovingInReverse () {
            return mInputSource.MovementY < 0;
        }
        /// <summary>
        /// Stores the jump profile; Update runs UpdateJump while jumptime counts down. Clearing
        /// IsGrounded lets the controller treat the actor as airborne from the first frame.
        /// </summary>
        public void Jump (float force, float falloff, float jumptime) {
            ResetJumpToWallVariables ();

            skillJumpForce = force;
            skillJumpFalloff = falloff;
            skillJumpTime = jumptime;

            mActorController.State.IsGrounded = false;
        }
        /// <summary>
        /// Uses a fixed three-second dive, which UpdateDiveBomb can cut short when the height gap
        /// closes.
        /// </summary>
        public void DiveBomb (Transform tankTransform, ITargettable insect) {
            this.insect = insect;
            ResetJumpToWallVariables ();

            divingTime = 3f;
            mActorController.State.IsGrounded = false;
        }

        /// <summary>
        /// Turning off gravity, ground orientation and forced grounding keeps the controller from
        /// pulling the tank back down while it rises. The target height is the current y plus
        /// hoverHeight.
        /// </summary>
        public void Hover (float hoverTime, float hoverBobRate, float bobMaxHeight, float bobMinHeight, float hoverHeight) {
            ResetJumpToWallVariables ();

            skillHoverTime = hoverTime;
            skillHoverBobRate = hoverBobRate;
            skillHoverBobMinimum = bobMinHeight;
            skillHoverBobMaximum = bobMaxHeight;
            skillHoverHeight = hoverHeight;

            mActorController.IsGravityEnabled = false;
            mActorController.OrientToGround = false;
            mActorController.ForceGrounding = false;
            mActorController.InvertRotationOrder = true;
            mActorController.State.IsGrounded = false;

            hoverHeightReached = false;
            hoverBobStart = 0f;
            endY = transform.position.y + skillHoverHeight;
        }

        /// <summary>
        /// Uses the same controller flags as Hover; Update restores them in the frame the timer
        /// crosses zero.
        /// </summary>
        public void Fly (float time) {
            ResetJumpToWallVariables ();
            _flyTimeRemaining = time;
            mActorController.IsGravityEnabled = false;
            mActorController.OrientToGround = false;
            mActorController.ForceGrounding = false;
            mActorController.InvertRotationOrder = true;
        }
        /// <summary>
        /// Ram and Sting only set a timer; they run only while no fly, jump, hover or dive timer is
        /// active.
        /// </summary>
        public void Ram (float time) {
            ResetJumpToWallVariables ();
            _ramTimeRemaining = time;
        }
        public void Sting (float time) {
            ResetJumpToWallVariables ();
            _stingTimeRemaining = time;
        }
        /// <summary>
        /// Example: _MovementSpeed 6 and boost 2 give boostSpeed 12. A second Boost while active
        /// keeps resetMovementSpeed at 6, so the result is not compounded to 24.
        /// </summary>
        public void Boost (float time, float boost) {
            ResetJumpToWallVariables ();
            if (_boostTimeRemaining <= 0) {
                resetMovementSpeed = _MovementSpeed;
            }
            _boostTimeRemaining = time;
            boostSpeed = resetMovementSpeed * boost;
        }
        /// <summary>
        /// The if/else chain runs one mode per frame. A later mode's timer is frozen, not
        /// decremented, while an earlier one is active.
        /// </summary>
        protected override void Update () {
            if (_flyTimeRemaining > 0) {
                // The timer is decremented before UpdateFly, so the final frame still flies before
                // the flags are restored.
                _flyTimeRemaining -= Time.deltaTime;
                UpdateFly ();
                if (_flyTimeRemaining <= 0) {
                    mActorController.IsGravityEnabled = true;
                    mActorController.OrientToGround = true;
                    mActorController.ForceGrounding = true;
                    mActorController.InvertRotationOrder = false;
                }
            }

            else if (skillJumpTime > 0f) {
                // The jump has no end-of-skill restore; gravity was never disabled, and the
                // controller resumes normal behaviour when the timer runs out.
                skillJumpTime -= Time.deltaTime;
                UpdateJump ();
            }

            else if (skillHoverTime > 0) {
                skillHoverTime -= Time.deltaTime;
                UpdateHover ();
                if (skillHoverTime <= 0) {
                    mActorController.IsGravityEnabled = true;
                    mActorController.OrientToGround = true;
                    mActorController.ForceGrounding = true;
                    mActorController.InvertRotationOrder = false;
                }
            }

            else if (divingTime > 0) {
                divingTime -= Time.deltaTime;
                UpdateDiveBomb ();
                // Ending the dive only turns ground orientation back on, because DiveBomb changed
                // no other flag.
                if (divingTime <= 0) {
                    mActorController.OrientToGround = true;
                    diving = false;
                }
            }

            else {

                // Tracks scroll only in this grounded branch, so they stand still during fly,
                // jump, hover and dive.
                UpdateTrackUVs ();

                if (_ramTimeRemaining > 0) {
                    _ramTimeRemaining -= Time.deltaTime;
                    UpdateRam ();
                    if (_ramTimeRemaining <= 0) {
                    }
                } else if (_stingTimeRemaining > 0) {
                    _stingTimeRemaining -= Time.deltaTime;
                    UpdateSting ();
                }

                else if (_boostTimeRemaining > 0) {
                    _boostTimeRemaining -= Time.deltaTime;
                    UpdateBoost (boostSpeed);
                    if (_boostTimeRemaining <= 0) {
                        // UpdateBoost overwrote _MovementSpeed, so it is put back once the boost
                        // expires.
                        _MovementSpeed = resetMovementSpeed;
                    }
                }

                else {
                    UpdateNormal ();
                    // Wall detection runs only when no timed skill is active.
                    TryToJumpToWall ();
                }
            }

            float v = mInputSource.MovementY;
            float direction;
            // Zero input counts as reverse, so a tank coasting with no input reports negative
            // EnginePower.
            if (v > 0) {
                direction = 1;
            } else {
                direction = -1;
            }
            // The projected magnitude is unsigned, so the sign comes only from input. Example:
            // forward speed 3, _MovementSpeed 6 and positive input give 0.5.
            EnginePower = (Vector3.Project (mActorController.Velocity, transform.forward).magnitude * direction) / _MovementSpeed;
            // The rotation speed cancels out, so this equals MovementX whenever _RotationSpeed is
            // nonzero.
            TurningPower =  (mInputSource.MovementX * _RotationSpeed) / _RotationSpeed;
        }

        // Update the UV scrolling of the tracks
        private void UpdateTrackUVs()
        {
            if (leftTrackMaterial == null || rightTrackMaterial == null)
            {
                return;
            }

            float horizontal = mInputSource.MovementX;
            float vertical = mInputSource.MovementY;

            // Atan2 gives the input direction in degrees, from -180 to 180, with 90 meaning
            // straight forward.
            float angle = Mathf.Atan2(vertical, horizontal) * Mathf.Rad2Deg;
            angle = Mathf.Atan2(vertical, horizontal) * Mathf.Rad2Deg;

            // Input magnitude scales the scroll, so no input means no scroll.
            float velocity = new Vector2(horizontal, vertical).magnitude;

            float scrollVal = 1f;
            float scrollValR = 1f;

            // Each quadrant holds one track at full forward or reverse and varies the other with
            // the angle. Example: input (1, 0) is angle 0, giving left 1 and right -1 from the
            // 0/-1 endpoint, so the tracks counter-rotate. Input (0, 1) is angle 90, giving both
            // tracks 1.
            if (vertical >= 0)
            {
                if (horizontal < 0)
                {
                    scrollVal = angle.Remap(90, 180, 1, -1);
                    scrollValR = 1;
                }
                else
                {
                    scrollVal = 1;
                    scrollValR = angle.Remap(0, 90, -1, 1);
                }
            }
            else
            {
                if (horizontal < 0)
                {
                    scrollVal = -1;
                    scrollValR = angle.Remap(-180, -90, 1, -1);
                }
                else
                {
                    scrollVal = angle.Remap(-90, 0, -1, 1);
                    scrollValR = -1;
                }
            }

            // The step is not scaled by frame time, so the scroll speed depends on frame rate.
            offsetLVal += scrollRate * scrollVal * velocity;
            leftTrackMaterial.SetTextureOffset (textureName, new Vector2 (scroll_x ? offsetLVal : 0, scroll_x ? 0 : offsetLVal));

            offsetRVal += scrollRate * scrollValR * velocity;
            rightTrackMaterial.SetTextureOffset (textureName, new Vector2 (scroll_x ? offsetRVal : 0, scroll_x ? 0 : offsetRVal));
        }

        private void UpdateHover () {
            if (!_IsEnabled) {
                return;
            }
            if (mActorController == null) {
                return;
            }
            if (mInputSource == null || mInputSource.IsEnabled == false) {
                return;
            }
            // Smoothed delta time scales horizontal movement; the rise and bob steps below are
            // fixed per frame.
            float deltaTimeSpeed = TimeManager.SmoothedDeltaTime;
            Vector3 verticalOffset = new Vector3 (0, 0, 0);
            Vector3 myPos = transform.position;
            // Lifts 0.1 units per frame until endY is reached, then latches hoverHeightReached so
            // the climb never restarts during this hover.
            if (myPos.y < endY && !hoverHeightReached) {
                Vector3 offset = new Vector3 (0, 0.1f, 0.001f * deltaTimeSpeed);
                mActorController.RelativeMove (offset);
            } else if (!hoverHeightReached) {
                hoverHeightReached = true;
            }
            if (hoverHeightReached) {
                // The bob value is passed to RelativeMove as a per-frame offset. It acts as a
                // vertical speed that sweeps between the limits, not as a target height.
                verticalOffset = new Vector3 (0, Mathf.Lerp (skillHoverBobMinimum, skillHoverBobMaximum, hoverBobStart), 0);
                hoverBobStart += skillHoverBobRate * Time.deltaTime;
                // Swapping the limits when the parameter passes 1 makes the next sweep run back
                // the other way. At a rate of 1, each sweep takes about one second.
                if (hoverBobStart > 1f) {
                    float temp = skillHoverBobMaximum;
                    skillHoverBobMaximum = skillHoverBobMinimum;
                    skillHoverBobMinimum = temp;
                    hoverBobStart = 0f;
                }
            }

            if (mInputSource.MovementX != 0 || mInputSource.MovementY != 0f) {
                // Only yaw follows input while hovering; pitch stays identity, so the tank stays
                // level.
                Quaternion yawRotation = Quaternion.Euler(0f, mInputSource.MovementX * mDegreesPer60FPSTick, 0f);
                Quaternion pitchRotation = Quaternion.Euler(0f, 0f, 0f);
                mActorController.Rotate(yawRotation, pitchRotation);

                Vector3 offset = new Vector3 (0, verticalOffset.y, mInputSource.MovementY * hoverSpeed * deltaTimeSpeed);
                mActorController.RelativeMove (offset);
            } else {
                Vector3 offset = new Vector3 (0, verticalOffset.y, 0);
                mActorController.RelativeMove (offset);
            }
        }

        private void UpdateSting () {
            if (!_IsEnabled) {
                return;
            }
            if (mActorController == null) {
                return;
            }
            float deltaTimeSpeed = TimeManager.SmoothedDeltaTime;
            // The negative z moves the actor backwards relative to itself.
            Vector3 offset = new Vector3 (0, 0, -(_MovementSpeed * stingSpeed * deltaTimeSpeed));

            mActorController.RelativeMove (offset);
        }

        /// <summary>
        /// Acts only during a wall jump: it restores the saved orient speed, clears the forced
        /// ground normal and turns gravity back on. Calling it with no jump active changes nothing.
        /// </summary>
        private void ResetJumpToWallVariables () {
            if (mIsInJumpToWall == true) {
                mIsInJumpToWall = false;

                mJumpToWallPoint = Vector3.zero;
                mJumpToWallNormal = Vector3.zero;

                mJumpToWallElapsedTime = 0f;

                mActorController.OrientToGroundSpeed = mSavedOrientToGroundSpeed;
                mActorController.SetTargetGroundNormal (Vector3.zero);

                mActorController.IsGravityEnabled = true;
            }
        }

        private void TryToJumpToWall () {
            // Only try every 0.5 seconds or so
            if (Time.time > (_lastJumpToWallTry + (JumpToWallTimeout / 2.0f))) {
                bool shouldJump = false;

                ////////////////////////////////////////////////////////////////////////////////////
                // check if we should jump
                ////////////////////////////////////////////////////////////////////////////////////
                if (!shouldJump) {
                    if (mIsInJumpToWall == false) {
                        shouldJump = true;

                        // Only attempt to jump to a wall if we detect a wall ahead of us.
                        RaycastHit lHitInfo;
                        // The probe starts JumpToWallHeight above the tank and reaches
                        // JumpToWallDistance straight ahead.
                        Vector3 lOrigin = transform.position + (transform.up * JumpToWallHeight);
                        // A miss leaves _lastJumpToWallTry unchanged, so once the interval has
                        // passed the raycast repeats every frame until a wall is found.
                        if (RaycastExt.SafeRaycast (lOrigin, transform.forward, out lHitInfo, JumpToWallDistance, JumpToWallRaycastMask.value, null, null, true, false)) {
                            // Requiring a normal that is not pointing downward skips undersides,
                            // and the layer check limits jumps to climbable surfaces.
                            if (lHitInfo.normal.y >= -0.001f && lHitInfo.transform.gameObject.layer == JumpToWallLayer) {
                                ////////////////////////////////////////////////////
                                // jump
                                ////////////////////////////////////////////////////
                                _lastJumpToWallTry = Time.time;
                                mIsInJumpToWall = true;

                                // Generate our destination point
                                mJumpToWallPoint = lHitInfo.point + (transform.up * jumpToWallDestUpOffset);
                                mJumpToWallNormal = lHitInfo.normal;

                                // Start tracking our jump time so we can time out
                                mJumpToWallElapsedTime = 0f;

                                // Update the way we orient to the ground (which will thus orient it to the wall)
                                mSavedOrientToGroundSpeed = mActorController.OrientToGroundSpeed;
                                // A custom orient speed makes the controller tilt toward the wall
                                // normal at a controlled rate while travelling.
                                mActorController.OrientToGroundSpeed = JumpToWallOrientSpeed;
                                // Requires an AgentTank with a cameraDolley on this object.
                                GetComponent<AgentTank> ().cameraDolley.OnJumpedToWall ();
                                // The upward impulse starts the jump; UpdateNormalJumpToWall then
                                // steers toward the destination point.
                                mActorController.AddImpulse (transform.up * _JumpForce);
                            }
                        }
                    }
                }
            }
        }

        private void UpdateRam () {
            if (!_IsEnabled) {
                return;
            }
            if (mActorController == null) {
                return;
            }

            float deltaTimeSpeed = TimeManager.SmoothedDeltaTime;
            // Forward speed during a ram is _MovementSpeed times ramSpeed, independent of input.
            Vector3 offset = new Vector3 (0, 0, _MovementSpeed * ramSpeed * deltaTimeSpeed);

            mActorController.RelativeMove (offset);
        }

        private void UpdateBoost (float moveSpeed) {
            if (!_IsEnabled) {
                return;
            }
            if (mActorController == null) {
                return;
            }

            // Leaves _MovementSpeed raised after returning; Update restores it when the boost
            // ends.
            _MovementSpeed = moveSpeed;
            UpdateNormal ();
        }

        private void UpdateJump () {
            if (!_IsEnabled) {
                return;
            }
            if (mActorController == null) {
                return;
            }
            float deltaTimeSpeed = TimeManager.SmoothedDeltaTime;

            // Example: force 2 with falloff 0.2 gives 1.8, 1.6 and so on per frame. The force can
            // end just below zero and then stays there, since it is only reduced while positive.
            if (skillJumpForce > 0)
                skillJumpForce -= skillJumpFalloff;

            // The vertical part is a fixed per-frame offset not scaled by time, while forward
            // speed follows _MovementSpeed.
            Vector3 offset = new Vector3 (0, skillJumpForce,
                _MovementSpeed * deltaTimeSpeed);

            mActorController.RelativeMove (offset);

        }

        private void UpdateFly () {
            if (!_IsEnabled) {
                return;
            }
            if (mActorController == null) {
                return;
            }
            if (mInputSource == null || mInputSource.IsEnabled == false) {
                return;
            }
            if (mInputSource.MovementX != 0 || mInputSource.MovementY != 0) {
                Quaternion yawRotation = Quaternion.Euler(0f, mInputSource.MovementX * mDegreesPer60FPSTick, 0f);
                // Forward input pitches the nose, with positive input giving negative x rotation,
                // and horizontal input yaws.
                Quaternion pitchRotation = Quaternion.Euler(-mInputSource.MovementY * mDegreesPer60FPSTick, 0, 0);
                mActorController.Rotate(yawRotation, pitchRotation);
            }

            float deltaTimeSpeed = TimeManager.SmoothedDeltaTime;
            // The tank always advances while flying, even with no input.
            Vector3 offset = new Vector3 (0, 0,
                _MovementSpeed * flySpeedMultiplier * deltaTimeSpeed);

            mActorController.RelativeMove (offset);
        }

        private void UpdateDiveBomb () {
            if (!_IsEnabled) {
                return;
            }
            if (mActorController == null) {
                return;
            }
            float mag = Vector3.Distance (transform.position, insect.transform.position);
            Vector3 diff = transform.position - insect.transform.position;
            float x = Mathf.Abs (diff.x);
            float z = Mathf.Abs (diff.z);
            // Only the absolute height gap decides when the dive ends: under 2 units the timer is
            // zeroed, and Update restores ground orientation in the same frame.
            float y = Mathf.Abs (diff.y);
            float sum = x + z;
            float yVal = 1;
            if (y < 2) {
                divingTime = 0;
            }
            // Uses the horizontal Manhattan distance, |dx| + |dz|, as the gate and also as the
            // speed, so the tank closes faster when farther away and stops moving under 2 units.
            if (sum > 2) {
                Vector3 targetDir = (insect.transform.position - transform.position).normalized;
                Quaternion targetRotation = Quaternion.LookRotation(targetDir);
                // Snaps straight to face the target each frame rather than turning gradually.
                transform.rotation = targetRotation;
                float deltaTimeSpeed = TimeManager.SmoothedDeltaTime;
                Vector3 offset = new Vector3 (0, yVal, (sum) * deltaTimeSpeed);
                mActorController.RelativeMove (offset);
            }
        }

        private void UpdateNormal () {
            if (!_IsEnabled) {
                return;
            }
            if (mActorController == null) {
                return;
            }
            if (mInputSource == null || mInputSource.IsEnabled == false) {
                return;
            }
            float deltaTimeSpeed = TimeManager.SmoothedDeltaTime;

            if (mIsInJumpToWall == true) {
                UpdateNormalJumpToWall ();
            } else {
                // Horizontal input turns and vertical input drives; the x part is zeroed below so
                // the tank never strafes.
                Vector3 lMoveDir = new Vector3 (mInputSource.MovementX, 0f, mInputSource.MovementY);
                if (lMoveDir.sqrMagnitude > 0f) {
                    // Rotate us
                    float lRotationVelocity = mInputSource.MovementX * _RotationSpeed;
                    if (lRotationVelocity != 0f) {
                        // Rotation is scaled by smoothed delta time, so the turn rate is
                        // _RotationSpeed degrees per second at full input.
                        Quaternion yawRotationReal = Quaternion.Euler(0f, deltaTimeSpeed * lRotationVelocity, 0f);
                        mActorController.Rotate(yawRotationReal);
                    }

                    // Move us forward
                    lMoveDir.x = 0;

                    Vector3 lVelocity = (lMoveDir * _MovementSpeed * deltaTimeSpeed);
                    if (lVelocity.sqrMagnitude > 0f) {
                        // Move us if we can
                        if (mActorController.PrevState.IsGrounded == false || (mActorController.PrevState.IsGrounded == true && mActorController.CanOrientTo(mActorController.PrevState) == true)) {
                            mActorController.RelativeMove(lVelocity);
                        }
                    }
                }
            }
        }

        private void UpdateNormalJumpToWall () {
            float deltaTimeSpeed = TimeManager.SmoothedDeltaTime;

            Vector3 lVelocity = Vector3.zero;
            Quaternion yawRotationReal = Quaternion.identity;

            Vector3 lInputDir = new Vector3 (mInputSource.MovementX, 0f, mInputSource.MovementY);

            // Calculate where we need to travel to
            Vector3 lDestination = mJumpToWallPoint - transform.position;

            // Keep track of the elapsed time
            mJumpToWallElapsedTime += UnityEngine.Time.deltaTime;

            // If we get near our destination, exit jump to wall
            if (lDestination.magnitude < JumpToWallArrivalDistance || (JumpToWallTimeout > 0f && mJumpToWallElapsedTime > JumpToWallTimeout)) {
                if (JumpToWallTimeout > 0f && mJumpToWallElapsedTime > JumpToWallTimeout) {
                    _lastJumpToWallTry = Time.time;
                }
                ResetJumpToWallVariables ();
            }

            // Otherwise, keep moving towards out destination
            else {

                // The target ground normal is reapplied each frame so the controller keeps
                // orienting to the wall during travel.
                mActorController.SetTargetGroundNormal (mJumpToWallNormal);

                // Caps the step at the remaining distance to avoid overshooting. Example: a speed
                // of 4 at 0.016 s gives 0.064, but with only 0.05 left the step is 0.05.
                lVelocity = lDestination.normalized * Mathf.Min (JumpToWallSpeed * deltaTimeSpeed, lDestination.magnitude);

                // Attempt the move
                mActorController.Move (lVelocity);
            }
        }
    }
}
