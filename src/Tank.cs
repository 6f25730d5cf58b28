using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace GameFinder {
    /// <summary>
    /// A tank that either follows local thumbstick input or mirrors a remote player's packets,
    /// predicting movement and smoothing corrections.
    /// </summary>
    class Tank {
        public Vector2 Position {
            // Returns the displayed position, which can lag behind simulationState while
            // smoothing.
            get { return displayState.Position; }
        }

        /// <summary>
        /// A struct, so assignments such as previousState = simulationState copy every field rather
        /// than sharing it.
        /// </summary>
        struct TankState {
            public Vector2 Position;
            public Vector2 Velocity;
            public float TankRotation;
            public float TurretRotation;
        }

        /// <summary>
        /// All four rates are amounts per UpdateState call, not per second.
        /// </summary>
        private const float TankTurnRate = 0.010f;
        private const float TurretTurnRate = 0.030f;
        private const float TankSpeed = 0.300f;
        /// <summary>
        /// Velocity keeps 90% each update. With full aligned stick the speed settles where v = 0.9
        /// * (v + 0.3), so v = 2.7, and the position moves 3.0 per update.
        /// </summary>
        private const float TankFriction = 0.900f;

        // The simulation state is whatever the authoritative simulation says it is.
        // On a local machine this changes immediately in response to user input.
        // On a remote machine it only updates when a network packet is received.
        // The display state is what is actually rendered onto the screen.
        // When we have a networked prediction, the display state can temporarily diverge
        // from the simulation state while applying rubber banding corrections.
        private TankState simulationState;
        /// <summary>
        /// The state we were showing when the last packet arrived; smoothing blends away from it.
        /// </summary>
        private TankState previousState;
        private TankState displayState;
        private float currentSmoothing;

        // Player local variables.
        private Vector2 tankInput;
        /// <summary>
        /// The most recent stick values. UpdateState reads these fields rather than parameters, so
        /// remote prediction reuses the sender's input.
        /// </summary>
        private Vector2 turretInput;

        // Graphics data.
        private Texture2D tankTexture;
        private Texture2D turretTexture;

        // The screen size. Used to prevent tank moving off the edges.
        private Vector2 screenSize;

        // We use a rolling average to work out what the local clock drift is
        // when receiving network packets.
        RollingAverage clockDelta = new RollingAverage(100);


        /// <summary>
        /// Constructs a new tank.
        /// </summary>
        public Tank(int gamerIndex, ContentManager content, int screenWidth, int screenHeight) {
            // Use the gamer index to put each tank in a different location.
            float x = screenWidth / 4 + gamerIndex % 5 * screenWidth / 8;
            // Gamer index % 5 picks the column and / 5 picks the row. For example, at 1280x720,
            // index 7 gives x = 320 + 2*1280/8 = 640 and y = 180 + 1*720/5 = 324.
            float y = screenHeight / 4 + gamerIndex / 5 * screenHeight / 5;

            // Set up our initial state.
            simulationState.Position = new Vector2(x, y);
            // Minus pi/2 faces (0, -1), which is up on screen because screen Y grows downward.
            simulationState.TankRotation = -MathHelper.PiOver2;
            simulationState.TurretRotation = -MathHelper.PiOver2;

            // Both start equal to the spawn state, so the first draw and the first smoothing start
            // from the spawn point.
            previousState = simulationState;
            displayState = simulationState;

            // Load the tank graphics.
            tankTexture = content.Load<Texture2D>("Tank");
            turretTexture = content.Load<Texture2D>("Turret");

            // Store the screen size so we can prevent the tank moving off the edges.
            screenSize = new Vector2(screenWidth, screenHeight);
        }


        /// <summary>
        /// Updates the local tank.
        /// </summary>
        public void UpdateLocal(Vector2 tankInput, Vector2 turretInput) {
            // These must be stored before UpdateState runs, because it reads the fields.
            // WriteNetworkPacket also sends them.
            this.tankInput = tankInput;
            this.turretInput = turretInput;

            UpdateState(ref simulationState);

            // In the local case our display and simulation states are always identical.
            displayState = simulationState;
        }


        /// <summary>
        /// Updates the tank position used for display on remote machines.
        /// </summary>
        public void UpdateRemote(int framesBetweenPackets, bool enablePrediction) {
            // Rolling smoothing back towards the true simulation state.
            float deltaT = 1.0f / framesBetweenPackets;

            // Smoothing falls from 1 to 0 over framesBetweenPackets frames; for example, 4 gives
            // 0.75, 0.5, 0.25, 0. A value of 0 makes deltaT infinite, so smoothing ends at once.
            currentSmoothing -= deltaT;

            if (currentSmoothing < 0)
                currentSmoothing = 0;

            // Both states advance with the same input, so the blend between them stays consistent
            // while the tank moves.
            if (enablePrediction) {
                // Predict how the tank will move forward based on local input.
                UpdateState(ref simulationState);

                // Keep the previousState in sync, so when we eventually get the
                // next network packet, we'll have an accurate state to smooth
                // away from.
                if (currentSmoothing > 0)
                    UpdateState(ref previousState);
            }

            // Either smoothly interpolate to reduce any previous prediction error,
            // or snap directly to the new state if we aren't using prediction.
            if (currentSmoothing > 0)
                ApplySmoothing();
            else
                displayState = simulationState;
        }


        /// <summary>
        /// Calculates an adjusted displayState which is partway between
        /// the newly received simulationState and a previous simulationState.
        /// </summary>
        private void ApplySmoothing() {
            // A smoothing value of 1 shows previousState and 0 shows simulationState; values in
            // between blend the two linearly.
            displayState.Position = Vector2.Lerp(
                                        simulationState.Position,
                                        previousState.Position,
                                        currentSmoothing);

            displayState.Velocity = Vector2.Lerp(
                                        simulationState.Velocity,
                                        previousState.Velocity,
                                        currentSmoothing);

            displayState.TankRotation = MathHelper.Lerp(
                                            simulationState.TankRotation,
                                            previousState.TankRotation,
                                            currentSmoothing);

            displayState.TurretRotation = MathHelper.Lerp(
                                              simulationState.TurretRotation,
                                              previousState.TurretRotation,
                                              currentSmoothing);
        }


        /// <summary>
        /// Writes the current tank time, position, and orientation into
        /// a network packet. The packet will later be read by ReadNetworkPacket
        /// on a remote machine.
        /// </summary>
        public void WriteNetworkPacket(PacketWriter packetWriter, GameTime gameTime) {
            // The sender's clock goes first, as a float. ApplyPrediction compares it with the
            // receiver's clock.
            packetWriter.Write((float)gameTime.TotalGameTime.TotalSeconds);

            // This order must match ReadNetworkPacket exactly: time, position, velocity, two
            // rotations, two inputs.
            packetWriter.Write(simulationState.Position);
            packetWriter.Write(simulationState.Velocity);
            packetWriter.Write(simulationState.TankRotation);
            packetWriter.Write(simulationState.TurretRotation);

            packetWriter.Write(tankInput);
            packetWriter.Write(turretInput);
        }


        /// <summary>
        /// Reads a new tank time, position, and orientation from a network packet.
        /// This is the opposite of WriteNetworkPacket: whatever that method wrote,
        /// this one reads.
        /// </summary>
        public void ReadNetworkPacket(PacketReader packetReader, GameTime gameTime, TimeSpan latency, bool enablePrediction, bool enableSmoothing) {
            // If we are going to be smoothing, save our old state before updating.
            if (enableSmoothing) {
                // The blend starts from what is on screen, not the old simulation state, so a
                // correction never causes a visible jump.
                previousState = displayState;
                currentSmoothing = 1;
            } else
                currentSmoothing = 0;


            // Read the new state from the network packet.
            float packetSendTime = packetReader.ReadSingle();

            // Read in the same order WriteNetworkPacket writes.
            simulationState.Position = packetReader.ReadVector2();
            simulationState.Velocity = packetReader.ReadVector2();
            simulationState.TankRotation = packetReader.ReadSingle();
            simulationState.TurretRotation = packetReader.ReadSingle();

            tankInput = packetReader.ReadVector2();
            turretInput = packetReader.ReadVector2();

            // Apply however much time passed while the packet was in flight.
            if (enablePrediction)
                ApplyPrediction(gameTime, latency, packetSendTime);
        }


        /// <summary>
        /// Applies however much time passed while the packet was in flight.
        /// </summary>
        private void ApplyPrediction(GameTime gameTime,
                                     TimeSpan latency,
                                     float packetSendTime) {
            // Our latency estimate may be higher or lower than the real value.
            // The difference between the sender's packet time and our current
            // time includes both network latency and the difference between the
            // two clocks, so we track the average of that difference and correct
            // the latency by how far this packet deviates from it.
            float currentTime = (float)gameTime.TotalGameTime.TotalSeconds;
            // This includes both transit time and the offset between the two machines' clocks.
            float timeDelta = currentTime - packetSendTime;

            // The value is added before reading the average, so this packet counts toward it.
            clockDelta.AddValue(timeDelta);

            // Only this packet's deviation from the usual offset adjusts the latency, which
            // cancels the constant clock difference.
            float clockAdjustment = timeDelta - clockDelta.AverageValue;

            latency += TimeSpan.FromSeconds(clockAdjustment);

            // Our simple prediction algorithm assumes the input we just
            // received will remain unchanged for the duration of the lag
            // time.

            TimeSpan updateInterval = TimeSpan.FromSeconds(1.0 / 60.0);

            // Runs one fixed step per whole update interval; the leftover fraction is dropped. For
            // example, 40 ms gives two steps. A negative adjusted latency gives no steps.
            while (latency >= updateInterval) {
                UpdateState(ref simulationState);

                latency -= updateInterval;
            }
        }


        /// <summary>
        /// Applies the current thumbstick positions to move a TankState around.
        /// This helper works both for the local tank, and on remote
        /// machines for applying prediction.
        /// </summary>
        private void UpdateState(ref TankState state) {
            // Turn towards the direction where we are pointing the thumb stick.
            state.TankRotation = TurnToFace(state.TankRotation,
                                            tankInput,
                                            TankTurnRate);

            // The turret turns three times faster than the hull.
            state.TurretRotation = TurnToFace(state.TurretRotation,
                                              turretInput,
                                              TurretTurnRate);


            // Work out our facing direction.
            Vector2 tankOrientation = new Vector2((float)Math.Cos(state.TankRotation),
                                             (float)Math.Sin(state.TankRotation));


            // Check for acceleration.
            Vector2 direction = new Vector2(tankInput.X, -tankInput.Y);

            // Only the part of the stick along the hull's facing counts. Stick Y is negated
            // because stick up is positive while screen Y points down.
            float acceleration = Vector2.Dot(tankOrientation, direction);

            // Pushing sideways or backwards gives no thrust; the tank only coasts and slows.
            if (acceleration > 0) {
                // Apply quadratic acceleration.
                acceleration *= acceleration;

                // A fully aligned stick adds 1 * 1 * 0.3 = 0.3 to velocity per update.
                acceleration *= TankSpeed;

                state.Velocity += tankOrientation * acceleration;
            }


            // Apply our velocity.
            state.Position += state.Velocity;

            // Apply friction.
            state.Velocity *= TankFriction;

            // Don't allow the tank to drive off the edge of the screen.
            state.Position = Vector2.Clamp(state.Position, Vector2.Zero, screenSize);
        }


        /// <summary>
        /// Helper for computing how much our tank should rotate to face the
        /// direction given by a thumbstick, based on which way it is already facing.
        /// </summary>
        private static float TurnToFace(float rotation, Vector2 target, float turnRate) {
            // Stick at rest keeps the current heading instead of turning toward angle 0.
            if (target == Vector2.Zero)
                return rotation;

            // Work out which way we want to turn
            float angle = (float)Math.Atan2(-target.Y, target.X);

            // The sign of the difference picks the turn direction after wrapping.
            float difference = rotation - angle;


            // Wrap within the range [-Pi,  Pi].
            while (difference > MathHelper.Pi)
                difference -= MathHelper.TwoPi;

            // After wrapping, the difference never exceeds pi, so the tank always turns the short
            // way round.
            while (difference < -MathHelper.Pi)
                difference += MathHelper.TwoPi;


            // Turn faster if we need to turn a long way around.
            turnRate *= Math.Abs(difference);


            // Choose the fastest way to turn towards the new direction.
            if (difference < 0)
                return rotation + Math.Min(turnRate, -difference);
            else
                return rotation - Math.Min(turnRate, difference);
        }


        /// <summary>
        /// The draws tank in its correct position and orientation. Note that
        /// for a networked game we should never draw predicted positions,
        /// so this method uses displayState, not simulationState.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch) {
            // Rotation is about the texture centre, so the sprite spins in place around Position.
            Vector2 center = new Vector2(tankTexture.Width / 2,
                                         tankTexture.Height / 2);

            // Hull first, then turret, so the turret is drawn on top.
            spriteBatch.Draw(tankTexture, displayState.Position, null, Color.White, displayState.TankRotation, center, 1.0f, SpriteEffects.None, 0);
            spriteBatch.Draw(turretTexture, displayState.Position, null, Color.White, displayState.TurretRotation, center, 1.0f, SpriteEffects.None, 0);
        }
    }
}
