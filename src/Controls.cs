/*
 * Maps each game action to one or more gamepad buttons in a static table and answers held,
 * released and newly pressed queries for an action against GamePadState snapshots. Init must run
 * before any query, because the table is null until it does.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace GameFinder {
    public class Controls {
        public static Dictionary<ControlActions, Buttons[]> controls;

        public static PlayerIndex controllingPlayer;

        public static void Init() {
            controls = new Dictionary<ControlActions, Buttons[]>();

            AddControl(ControlActions.MoveForwards, Buttons.LeftThumbstickUp);
            AddControl(ControlActions.MoveBackwards, Buttons.LeftThumbstickDown);
            AddControl(ControlActions.MoveLeft, Buttons.LeftThumbstickLeft);
            AddControl(ControlActions.MoveRight, Buttons.LeftThumbstickRight);
            AddControl(ControlActions.PickUpGame, Buttons.A);
            AddControl(ControlActions.ReviewGameWhileWalking, Buttons.X);
            AddControl(ControlActions.TurnOverGame, Buttons.B);
            AddControl(ControlActions.BringUpMainMenu, Buttons.Y, Buttons.Start);
        }
        /// <summary>
        /// Dictionary.Add throws if the same action is registered twice, so each action may be
        /// added only once, with all of its buttons passed together.
        /// </summary>
        public static void AddControl(ControlActions a, params Buttons[] b) {
            controls.Add(a, b);
        }

        /// <summary>
        /// Returns true as soon as any button mapped to the action is down; an action with no
        /// mapping returns false.
        /// </summary>
        public static bool IsButtonDown(ControlActions a, GamePadState gamePad) {
            foreach (KeyValuePair<ControlActions, Buttons[]> b in controls) {
                if (b.Key == a) {
                    foreach (Buttons but in b.Value) {
                        if (gamePad.IsButtonDown(but)) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only when none of the action's buttons is down, so for BringUpMainMenu
        /// holding either Y or Start makes it false.
        /// </summary>
        public static bool IsButtonUp(ControlActions a, GamePadState gamePad) {
            foreach (KeyValuePair<ControlActions, Buttons[]> b in controls) {
                if (b.Key == a) {
                    foreach (Buttons but in b.Value) {
                        if (gamePad.IsButtonDown(but)) {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Counts as a hit only when some mapped button is down now and no mapped button was down
        /// in the previous state; for example, holding Y and then pressing Start is not a hit.
        /// </summary>
        public static bool IsButtonHit(ControlActions a, GamePadState gamePad, GamePadState prevGamePadState) {
            bool ret = false;
			foreach(KeyValuePair<ControlActions, Buttons[]> b in controls) {
				if(b.Key == a) {
                    foreach (Buttons but in b.Value) {
                        if (gamePad.IsButtonDown(but)) {
							ret = true;
						}
					}
				}
			}
			
			foreach(KeyValuePair<ControlActions, Buttons[]> b in controls) {
				if(b.Key == a) {
                    foreach (Buttons but in b.Value) {
                        if (prevGamePadState.IsButtonDown(but)) {
							ret = false;
						}
					}
				}
			}
			
			return ret;
        }
    }
}
