/*
 * Keeps one shared camera that follows a GameObject (by default the player) or a fixed override
 * point, and turns its position into ScreenMatrix for drawing. UpdatePosition runs on each update
 * and does nothing while the player is grappled. Otherwise it snaps to the target plus offset and
 * vertical look offset, or glides toward it at ChangingSpeed. It then clamps to the area limits,
 * adds shake, and marks the matrix dirty if the position moved. UpdateScreenMatrix rebuilds the
 * matrix only when dirty, and Init must run first to set the centring translation and the
 * CameraArea rectangles.
 */
using LanneRia.Colliders;
using LanneRia.GameObjects;
using Microsoft.Xna.Framework;
using System;

namespace LanneRia
{
    public static class Camera
    {
        /// <summary>
        /// Added to the followed Y position; ReturnCameraToPosition eases it toward 0 by 3 per
        /// call.
        /// </summary>
        private static int HeldYLookOffset;
        private static int HeldYLookTimer;
        /// <summary>
        /// Translation by half the viewport, applied last in ScreenMatrix.
        /// </summary>
        private static Matrix DeviceSize;
        /// <summary>
        /// Shake range in world units. UpdatePosition lowers it by shakeDecay on each update until
        /// it is no longer positive.
        /// </summary>
        private static float shakeVal;
        private static float shakeDecay;
        public static Vector2 CameraPosition;
        /// <summary>
        /// Holds the position from the start of UpdatePosition. It is compared at the end to decide
        /// whether ScreenMatrix needs a rebuild.
        /// </summary>
        private static Vector2 CameraPositionOld;
        private static Vector2 CameraMinLimit;
        private static Vector2 CameraMaxLimit;
        private static Vector2 CamOverridePos;
        private static bool CamOverride;
        public static bool Locked;
        private static GameObject CameraTarget;
        private static Vector2 CameraTargetOffset;
        public static CameraArea CamArea;
        public static Rect CameraArea;
		public static Rect CameraAreaExpanded;
        /// <summary>
        /// True while gliding toward a new goal. UpdatePosition clears it once the camera is within
        /// ChangingSpeed of the goal.
        /// </summary>
        private static bool ChangingTarget;
        public static bool RoundToInt = false;
        public static Matrix ScreenMatrix;
        private static Vector2 screenMatrixAdjust = Vector2.Zero;
        private static float ChangingSpeed = 12;
        /// <summary>
        /// Set on Init or when the position changed; UpdateScreenMatrix rebuilds the matrix and
        /// clears the flag.
        /// </summary>
        private static bool DirtyMatrix;
        /// <summary>
        /// Guards the one-time creation of CameraArea and CameraAreaExpanded. Later Init calls keep
        /// the rectangles made the first time.
        /// </summary>
        private static bool Initialized = false;


        public static Vector2 getCameraMinLimit
        {
            get { return CameraMinLimit; }
        }

        public static Vector2 getCameraMaxLimit
        {
            get { return CameraMaxLimit; }
        }

        public static GameObject GetTarget
        {
            get { return CameraTarget; }
        }

        public static void SetCameraTarget(GameObject cameraTarget, Vector2 cameraTargetOffset, bool smoothChange = false, float speed = 12.0f)
        {
            ChangingSpeed = speed;
            CameraTarget = cameraTarget;
            CameraTargetOffset = cameraTargetOffset;
            ChangingTarget = smoothChange;
        }

        /// <summary>
        /// Repeated calls with the same point while the override is on leave the glide state
        /// unchanged.
        /// </summary>
        public static void SetCameraOverride(Vector2 v, bool smoothChange = true)
        {
            if (v != CamOverridePos || !CamOverride)
            {
                ChangingTarget = smoothChange;
            }
            CamOverridePos = v;
            CamOverride = true;
        }

        /// <summary>
        /// Starts a glide back to the target only when an override was actually active.
        /// </summary>
        public static void UnsetCameraOverride(bool smoothChange = true)
        {
            if (CamOverride)
            {
                ChangingTarget = smoothChange;
            }
            CamOverride = false;
        }

        public static void Init(ref GraphicsDeviceManager device)
        {
            Resolution.getVirtualScreenSize();

            DeviceSize = Matrix.CreateTranslation(new Vector3(new Vector2(device.GraphicsDevice.Viewport.Width / 2f, device.GraphicsDevice.Viewport.Height / 2f), 0));

            CamOverride = false;
            CamOverridePos = Vector2.Zero;

            // Resets to the player with offset (8, -16), the same offset TargetPlayer uses.
            CameraTarget = GameManager.GetPlayer();
            CameraTargetOffset = new Vector2(8, -16);
            if (CameraTarget != null)
            {
                UpdatePosition();
            }

            DirtyMatrix = true;
            if (!Initialized)
            {
                CameraArea = new Rect(getScreenUpperLeftCorner(), getScreenLowerRightCorner(), 0);
                CameraAreaExpanded = new Rect(getScreenUpperLeftCorner(), getScreenLowerRightCorner(), 0);
                // The expanded area sits 16 units up and left of the screen corner, half of the 32
                // passed to Enlarge. UpdatePosition keeps that same 16-unit shift.
                CameraAreaExpanded.Enlarge(32, 32);
                CameraArea.setPosition(getScreenUpperLeftCorner());
                CameraAreaExpanded.setPosition(getScreenUpperLeftCorner() - new Vector2(16, 16));
                Initialized = true;
            }
        }

        public static void UpdateScreenMatrix()
        {
            if (DirtyMatrix)
            {
                DirtyMatrix = false;

                float screenAspect = Resolution.getRealAspectRatio();

                // Only Y gets an adjustment, and only for these aspect ratio bands. Any other
                // ratio resets the adjustment to zero.
                if (screenAspect > 0.99f && screenAspect < 1.01f) //1.0
                {
                    screenMatrixAdjust.Y = 100;
                }
                else if (screenAspect > 1.24f && screenAspect < 1.26f) //1.25
                {
                    screenMatrixAdjust.Y = 53;
                }
                else if (screenAspect > 1.32f && screenAspect < 1.34f) //1.333
                {
                    screenMatrixAdjust.Y = 42;
                }
                else if (screenAspect > 1.59f && screenAspect < 1.61f) //1.6
                {
                    screenMatrixAdjust.Y = 14;
                }
                else
                {
                    screenMatrixAdjust = Vector2.Zero;
                }

                // Subtracts CameraPosition and the adjustment, then applies Resolution's
                // transform, then DeviceSize's half-viewport shift. As a result, the point
                // CameraPosition + adjustment is at the origin when Resolution's transform is
                // applied.
                ScreenMatrix = Matrix.CreateTranslation(new Vector3(-CameraPosition - screenMatrixAdjust, 0))* Resolution.getTransformationMatrix() * DeviceSize;
            }
        }

        /// <summary>
        /// With a 320 by 180 virtual screen and the camera at (200, 100), this gives (40, 10), and
        /// the lower right corner gives (360, 190).
        /// </summary>
        public static Vector2 getScreenUpperLeftCorner()
        {
            return CameraPosition - Resolution.getVirtualScreenSize() * 0.5f;

        }
        public static Vector2 getScreenLowerRightCorner()
        {
            return CameraPosition + Resolution.getVirtualScreenSize() * 0.5f;

        }

        public static void SetCameraLimits(Vector2 cameraMin, Vector2 cameraMax)
        {
            CameraMinLimit = cameraMin;
            CameraMaxLimit = cameraMax;
        }

        /// <summary>
        /// Keeps the stronger intensity and the smaller positive decay. For example, ShakeCamera(5,
        /// 0.1) followed by ShakeCamera(3, 0.05) leaves intensity 5 and decay 0.05.
        /// </summary>
        public static void ShakeCamera(float intensity, float decay = 0.1f)
        {
            if (shakeVal < intensity)
            {
                shakeVal = intensity;
            }
            if (shakeDecay > decay || shakeDecay <= 0)
            {
                shakeDecay = decay;
            }
        }

        public static void UpdatePosition()
        {
            // While the player is grappled, the camera keeps its position and areas.
            // GameManager.GetPlayer() must return a player here.
            if (!GameManager.GetPlayer().attackProcessor.Grappled)
            {
                CameraPositionOld = CameraPosition;
                if (CameraTarget != null)
                {
                    Vector2 TargetPos = CamOverride ? CamOverridePos : CameraTarget.Position;
                    if (!Locked)
                    {
                        if (!ChangingTarget)
                        {
                            // LookUpOrDown runs and HeldYLookOffset is added only in this snapping
                            // path, so a glide aims at the target without the look offset.
                            LookUpOrDown();
                            CameraPosition = TargetPos + CameraTargetOffset;
                            CameraPosition.Y += HeldYLookOffset;
                        }
                        else
                        {
                            Vector2 dist = (TargetPos + CameraTargetOffset) - CameraPosition;
                            float distL = dist.Length();
                            if (dist != Vector2.Zero)
                            {
                                dist.Normalize();
                            }
                            // Example at speed 12 and distance 30: the camera moves 12, then 12,
                            // then the remaining 6 is within speed, so it snaps and ends the
                            // glide.
                            if (distL <= ChangingSpeed)
                            {
                                ChangingTarget = false;
                                CameraPosition = TargetPos + CameraTargetOffset;
                            }
                            else
                            {
                                CameraPosition += dist * ChangingSpeed;
                            }
                        }
                        ClampCameraPositionBetweenLimits();
                    }
                    else
                    {
                        // A locked area pins the camera to CameraMinLimit and skips clamping.
                        CameraPosition = CameraMinLimit;
                    }

                    // Shake is added after clamping, so it can push the view past the limits for
                    // that update. Each axis gets a random offset between -shakeVal and shakeVal.
                    if (shakeVal > 0)
                    {
                        CameraPosition.X += RNG.GetF(-shakeVal, shakeVal);
                        CameraPosition.Y += RNG.GetF(-shakeVal, shakeVal);
                        shakeVal -= shakeDecay;
                    }

                    if (Initialized)
                    {
                        CameraArea.setPosition(getScreenUpperLeftCorner());
                        CameraAreaExpanded.setPosition(getScreenUpperLeftCorner() - new Vector2(16));
                    }
                    if (CameraPositionOld != CameraPosition)
                    {
                        DirtyMatrix = true;
                    }
                }
            }
        }

        private static void LookUpOrDown()
        {
            // Nothing happens while paused. Otherwise every branch eases the look offset back,
            // with one exception. The offset is kept when all of these hold: the player is the
            // target without override, is on the ground and still, holds none of the listed
            // inputs, and is either attacking or holding down.
            if (!GameManager.pause)
            {
                if (!PlayerInput.left.held && !PlayerInput.right.held && !PlayerInput.attackHeavy.held && !PlayerInput.attackLight.held && !PlayerInput.dashR.held && !PlayerInput.sub.held)
                {
                    if (CameraTarget == GameManager.GetPlayer() && !CamOverride)
                    {
                        Creature player = GameManager.GetPlayer();
                        if (player.getAirTime <= 0)
                        {
                            if (player.Velocity == Vector2.Zero)
                            {
                                if (!player.attackProcessor.Active && !PlayerInput.down.held)
                                {
                                    ReturnCameraToPosition();
                                }
                            }
                            else
                            {
                                ReturnCameraToPosition();
                            }
                        }
                        else
                        {
                            ReturnCameraToPosition();
                        }
                    }
                    else
                    {
                        ReturnCameraToPosition();
                    }
                }
                else
                {
                    ReturnCameraToPosition();
                }
            }
        }

        private static void ReturnCameraToPosition()
        {
            HeldYLookTimer = 0;
            // Steps 3 units toward zero and snaps to 0 below 3, so 7 becomes 4, then 1, then 0.
            if (Math.Abs(HeldYLookOffset) >= 3)
            {
                if (HeldYLookOffset > 0)
                {
                    HeldYLookOffset -= 3;
                }
                else if (HeldYLookOffset < 0)
                {
                    HeldYLookOffset += 3;
                }
            }
            else
            {
                HeldYLookOffset = 0;
            }
        }

        /// <summary>
        /// The two axes are handled differently. CameraMinLimit.X and CameraMaxLimit.Y bound the
        /// centre directly, while CameraMaxLimit.X and CameraMinLimit.Y are pulled in by half the
        /// virtual screen. With a 320 by 180 screen, a max X of 1000 keeps the centre at most 840,
        /// and a min Y of 0 keeps it at least 90.
        /// </summary>
        private static void ClampCameraPositionBetweenLimits()
        {
            if (CameraPosition.X < CameraMinLimit.X)
            {
                CameraPosition.X = CameraMinLimit.X;
            }
            else if (CameraPosition.X > CameraMaxLimit.X - Resolution.getVirtualScreenSize().X / 2)
            {
                CameraPosition.X = CameraMaxLimit.X - Resolution.getVirtualScreenSize().X / 2;
            }
            if (CameraPosition.Y < CameraMinLimit.Y + Resolution.getVirtualScreenSize().Y / 2)
            {
                CameraPosition.Y = CameraMinLimit.Y + Resolution.getVirtualScreenSize().Y / 2;
            }
            else if (CameraPosition.Y > CameraMaxLimit.Y)
            {
                CameraPosition.Y = CameraMaxLimit.Y;
            }
        }

        /// <summary>
        /// Does nothing when the player is already the target, so speed and smoothing stay
        /// unchanged in that case.
        /// </summary>
        public static void TargetPlayer(bool smooth = true, float speed = 12.0f)
        {
            if (CameraTarget != GameManager.GetPlayer())
            {
                ChangingSpeed = speed;
                SetCameraTarget(GameManager.GetPlayer(), new Vector2(8, -16), smooth, speed);
            }
        }

        /// <summary>
        /// Only copies the limits and lock flag. UpdatePosition applies them when it next runs.
        /// </summary>
        public static void SetArea(CameraArea area)
        {
            CameraMinLimit = area.CameraMin;
            CameraMaxLimit = area.CameraMax;
            Locked = area.CameraLocked;
            CamArea = area;
        }
    }
}
