/*
 * Runs a timed camera flight through a CameraManager. Once enabled, a repeating timer ticks
 * MagnificationUpdatesPerSecond times a second. For the first that many ticks it slides the look
 * target toward the origin, then it rotates the eye about the Y axis around the origin on every
 * tick until DisableFlight stops the timer. All state goes through the manager's current look, so
 * each tick acts on whichever camera is current then.
 */
using System.Numerics;
using timer = System.Timers.Timer;
using System.Timers;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.CameraManagement
{
    public class Flight
    {

        private readonly CameraManager cameraManager;
        private FlightState flightState;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so FlightTick calls the
        /// CameraManager off the caller's thread.
        /// </summary>
        private readonly timer flightTimer;
        private readonly double ticksMilliseconds;
        private int currentFrame;

        private float angleInRadians;
        private Vector3 axis = Vector3.UnitY;

        private Vector3 invVector = Vector3.Zero;


        public Flight(CameraManager cameraManager)
        {
            this.cameraManager = cameraManager;

            // 1000 / 60 ≈ 16.67 ms between ticks.
            ticksMilliseconds = 1000d / CameraSettings.MagnificationUpdatesPerSecond;
            flightTimer = new timer
            {

                AutoReset = true,

                // Interval in milliseconds
                Interval = ticksMilliseconds

            };


            flightTimer.Elapsed += FlightTick;

        }



        public void DisableFlight()
        {

            flightTimer.Stop();

            // Returning to Positioning makes the next EnableFlight begin with the move phase;
            // currentFrame is reset there.
            flightState = FlightState.Positioning;

        }



        public void EnableFlight(float? angleSpeed = null)
        {

            angleSpeed ??= FlightSettings.DefaultTestFlightAngleSpeed;

            // Holds angleSpeed (degrees per second, given the ToRadians below) times the tick
            // length, i.e. degrees per tick; example: 30 gives 0.5 per tick.
            float elapsedSeconds = angleSpeed.Value * (float)ticksMilliseconds / 1000f;

            // Negated, so each tick turns by the opposite sign of angleSpeed about UnitY.
            angleInRadians = -LCMath.ToRadians(elapsedSeconds);

            axis = Vector3.UnitY;

            float timeSeconds = (float)ticksMilliseconds / 1000;

            // Computed once from the target at enable time: after 60 ticks of 1/60 s the target
            // has moved by -To, to about the origin, the centre the rotation phase uses.
            invVector = -cameraManager.GetCurrentTo() * timeSeconds;

            currentFrame = 0;

            flightState = FlightState.Positioning;

            flightTimer.Start();

        }

        private void FlightTick(object? sender, ElapsedEventArgs elapsedEventArgs)
        {

            switch (flightState)
            {

                case FlightState.Positioning:

                    // The tick that reaches the frame count only switches state; rotation begins
                    // on the following tick.
                    if (currentFrame >= CameraSettings.MagnificationUpdatesPerSecond)
                    {

                        currentFrame = 0;

                        flightState = FlightState.Rotating;

                        break;

                    }

                    var look = cameraManager.GetCurrentLook();

                    var newTo = look.To + invVector;

                    // Only To changes; From, Up and ClipSize are kept.
                    look = new Look(look.From, newTo, look.Up, look.ClipSize);

                    cameraManager.SetCurrentLook(look);

                    currentFrame++;

                    break;

                case FlightState.Rotating:
                    FlyOneFrame();

                    break;

            }

        }



        private void FlyOneFrame()
        {

            var currentLook = cameraManager.GetCurrentLook();

            var rotationMatrix = Matrix4x4.CreateFromAxisAngle(axis, angleInRadians);

            // Rotates the current eye position about the Y axis through the origin, compounding
            // every tick; To is pinned to the origin, so the view circles it.
            var rotationVector = Vector3.Transform(cameraManager.GetCurrentCameraLookFrom(), rotationMatrix);

            currentLook = new Look(rotationVector, Vector3.Zero, currentLook.Up, currentLook.ClipSize);

            cameraManager.SetCurrentLook(currentLook);
        }

        public enum FlightState
        {

            Positioning,

            Rotating,

        }


    }
}
