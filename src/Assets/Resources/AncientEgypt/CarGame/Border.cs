/*
 * Obstacle or pickup that slides along a fixed diagonal while the car-game controller ticks it.
 * Its UnityEvent Effect is wired to one of the public handlers and reports a hit to the
 * CarGameController two levels up the hierarchy.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CarGame
{
    public class Border : MonoBehaviour
    {
        public bool isHit;
        public bool isNegative;
        public float speed;
        /// <summary>
        /// The vector is divided by the length of its own x and y components, so its x–y part has
        /// unit length and scaling it by speed sets the x–y distance per second.
        /// </summary>
        private Vector3 direction = new Vector3(-19.51863f, -10.59405f, -16.39346f)/ new Vector2(-19.51863f, -10.59405f).magnitude;
        private bool isActive;

        public UnityEvent Effect;

        CarGameController controller;

        void Start()
        {
            direction *= speed;
            controller = transform.parent.parent.GetComponent<CarGameController>();
        }

        public void ControllerUpdate(float deltaTime)
        {
            if (!isActive)
                return;
            // Nothing moves until setActiv turns the border on. A negative deltaTime moves it
            // backwards, which the controller uses to offset new borders.
            transform.position += direction * deltaTime;
        }

        public void setActiv(float _speed, bool _isActiv)
        {
            direction *= _speed;
            isActive = _isActiv;
            isHit = false;
        }

        public void AddScore()
        {
            controller.ChangeScore(1);
        }

        public void SubScore()
        {
            controller.ChangeScore(-1);
            // Sound 0 plays only when the shield did not absorb the hit, matching ChangeScore,
            // which ignores penalties while shielded.
            if(controller.dragon.Shield == false)
                    GetComponent<AnimationHelper>().StartSound(0);
        }

        public void FreezeTimer()
        {
            controller.PauseTimer(this.transform.position);
        }

        public void ActivateShield()
        {
            controller.ActivateShield();
        }

        public void DestroyBorders()
        {
            controller.destroyBorders();
        }
    }
}
