/*
 * Runs a one-time swing tutorial: during gameplay it watches the player's tilt and a ray check,
 * then shows a swing or release prompt in slow motion. Each touch press or release that answers a
 * shown prompt counts one step. Once enough steps are counted, it saves the tutorial as passed,
 * hides the prompt, restores normal time and removes itself.
 */
using RopeSwinger.Scripts.Misc;
using RopeSwinger.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace RopeSwinger {
    public class TutorialController : MonoBehaviour {
        [SerializeField] private Transform player;
        [SerializeField] private float distanceToTrigger;
        [SerializeField] private float slowMotionTimeScale;
        [SerializeField] private int stepsToPassTutorial;
        [SerializeField] private string swingText;
        [SerializeField] private string releaseText;

        /// <summary>
        /// Tracks whether a touch is held, which picks the next prompt: swing while released,
        /// release while held.
        /// </summary>
        private bool touchDown;
        private int counter;
        /// <summary>
        /// True while a prompt is on screen; it blocks new prompts until the next touch change
        /// clears it.
        /// </summary>
        private bool isShown;
        
        private void FixedUpdate() {
            if(GameController.GameState == GameState.Gameplay && !touchDown && !isShown) {
                // Checks the sign of the rotation quaternion's z component, not an Euler angle, so
                // it only tells which way the player is tilted.
                if(player.localRotation.z < 0) {
                    if(Rays.GetHitPoint(player.position, -90, distanceToTrigger).Target != null) {
                        GameEvents.TutorialSignal.Invoke(true, swingText);
                        isShown = true;
                        SetSlowMotionActive(true);
                    }
                }
            }
            
            if(GameController.GameState == GameState.Gameplay && touchDown && !isShown) {
                if(player.localRotation.z > 0) {
                    if(Rays.GetHitPoint(player.position, 90, distanceToTrigger).Target != null) {
                        GameEvents.TutorialSignal.Invoke(true, releaseText);
                        isShown = true;
                        SetSlowMotionActive(true);
                    }
                }
            }

            // Time.timeScale is global, so it is reset before Destroy, which removes only this
            // component; otherwise the game would stay slowed.
            if(counter >= stepsToPassTutorial) {
                SaveController.SetTutorialPassed(true);
                GameEvents.TutorialSignal.Invoke(false, null);
                SetSlowMotionActive(false);
                Destroy(this);
            }
        }

        private void OnEnable() {
            GameEvents.TouchDown.AddListener(OnTouchDown);
            GameEvents.TouchUp.AddListener(OnTouchUp);
            // The listeners are added before this check; destroying the component runs OnDisable,
            // which removes them again.
            if(SaveController.IsTutorialPassed()) {
                Destroy(this);
            }
        }

        private void OnDisable() {
            GameEvents.TouchDown.RemoveListener(OnTouchDown);
            GameEvents.TouchUp.RemoveListener(OnTouchUp);
        }

        private void OnTouchDown() {
            touchDown = true;
            OnTouchStateChanged();
        }

        private void OnTouchUp() {
            touchDown = false;
            OnTouchStateChanged();
        }

        private void OnTouchStateChanged() {
            // Touch changes with no prompt shown count nothing, so only answered prompts move the
            // counter toward stepsToPassTutorial.
            if(isShown) {
                isShown = false;
                counter++;
                SetSlowMotionActive(isShown);
                GameEvents.TutorialSignal.Invoke(isShown, null);
            }
        }

        private void SetSlowMotionActive(bool active) {
            if(active) {
                Time.timeScale = slowMotionTimeScale;
                // fixedDeltaTime scales with timeScale so physics steps just as often per real
                // second; a 0.25 scale gives 0.005.
                Time.fixedDeltaTime = 0.02f * Time.timeScale;
            }
            else {
                Time.timeScale = 1;
                Time.fixedDeltaTime = 0.02f * Time.timeScale;
            }
        }
    }
}
