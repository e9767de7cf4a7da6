/*
 * A person that walks along the waypoint graph. At start it registers its position, takes the
 * nearest waypoint as its last road point and faces the StartRotate object, or downward when there
 * is none. MoveTo triggers walking toward the waypoint nearest the target, and Arrived restores
 * the same facing and triggers Stop.
 */
using UnityEngine;

namespace game
{
    public class CWalkingUnit : CPeople
    {
        [SerializeField]
        private Animator StateMashine;
        [SerializeField]
        private GameObject StartRotate;

        void Start()
        {
            base.Start();
            setCurrentPosition(transform.position);
            LastRoadPoint = CWaypoins.Instance.getNearPoint(transform.position);
            if (StartRotate != null)
                nextDirection(StartRotate.transform.position, true);
            else
                nextDirection(transform.position - new Vector3(0,1), true);
        }

        public void StayAnimation(string animationName)
        {
            // Plays the named state on animator layer 1.
            StateMashine.Play(animationName, 1);
        }

        public void RotateTo(GameObject t)
        {
            nextDirection(t.transform.position);
        }

        public void MoveTo(GameObject to)
        {
            // The working layer is reset before Move, so a walk can begin straight from a work
            // animation.
            StateMashine.SetTrigger("ResetWorkingLayer");
            StateMashine.SetTrigger("Move");
            moveTo(CWaypoins.Instance.getNearPoint(to.transform.position));
        }

        protected override void Arrived()
        {
            if (StartRotate != null)
                nextDirection(StartRotate.transform.position);
            else
                nextDirection(transform.position - new Vector3(0, 1));
            StateMashine.SetTrigger("Stop");
        }

        /// <summary>
        /// Road problems are ignored for this unit.
        /// </summary>
        protected override void problemOnRoad(CUniversalObject problem)
        {
        }
    }
}
