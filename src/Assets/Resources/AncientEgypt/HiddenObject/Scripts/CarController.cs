/*
 * Moves the car along the straight segment between its Left and Right child markers toward a
 * target point chosen with the mouse. While the button is held, the origin of the pointer ray
 * defines a line of fixed slope MouseA, and the point where it crosses the segment becomes the
 * target. The car then steps Speed units per second toward it and snaps into place once within one
 * step. The Shield property also drives the shield visuals that the game controller reads.
 */
using UnityEngine;

namespace game
{
    public class CarController : MonoBehaviour
    {
        public Transform CarTransform;
        public float Speed;
        public GameObject dragon,shield_obj;

        private bool shield_enabled;

        public ParticleSystem damage_dust;

        public bool Shield
        {
            get { return shield_enabled; }
            set
            {
                // shield_obj is optional, and the flag is stored either way. On enabling, the
                // object is scaled from zero up to its current local scale over 0.3 seconds.
                if (shield_obj)
                {
                    shield_obj.SetActive(value);
                    if (value) {
                        var ScaleTo = shield_obj.transform.localScale;
                        StartCoroutine(CommonIncludes.universalLerp(new Vector3(0, 0, 0), ScaleTo,0.3f,(obj) => {
                        shield_obj.transform.localScale = (Vector3)obj;
                        }));
                    }
                }
                shield_enabled = value;
            }
        }

        private Vector3 Left, Right;
        private Vector3 MoveDirection;
        private Vector3 targetPosition;
        private Transform target;
        private float MouseA = 0.54276610138f;

        // Start is called before the first frame update
        void Start()
        {
            Left = transform.Find("Left").position;
            Right = transform.Find("Right").position;
            target = transform.Find("target");
            // The car only ever moves along this axis, and Left is the first target.
            MoveDirection = (Left - Right).normalized;
            targetPosition = Left;
            target.position = targetPosition;
            dragon.GetComponent<Animator>().Play("flying");
        }

        public void showDamage() {
            damage_dust.Play();
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetMouseButton(0))
            {
                var mousePos = Input.mousePosition;
                var Ray = Camera.main.ScreenPointToRay(mousePos);
                var ray_origin = Ray.origin;

                float A = MouseA;
                float B = ray_origin.y - A * ray_origin.x;
                // Solves Right.y + t(Left.y-Right.y) = A(Right.x + t(Left.x-Right.x)) + B for t,
                // the fraction of the way from Right to Left. Clamping keeps the target on the
                // segment.
                float t = (Right.y - A * Right.x - B) / (A * (Left.x - Right.x) + Right.y - Left.y);
                if (t < 0) t = 0;
                if (t > 1) t = 1;
                targetPosition = Vector3.Lerp(Right, Left, t);
                target.position = targetPosition;
            }

            float Dist = Speed * Time.deltaTime;
            // Snapping once the remaining distance is under one frame's step keeps the car from
            // stepping past the target. The target marker hides on arrival.
            if ((CarTransform.position - targetPosition).sqrMagnitude < Dist * Dist)
            {
                CarTransform.position = targetPosition;
                target.gameObject.SetActive(false);
            }
            else {
                // The direction along the axis comes from which side of the target the car lies on
                // in x.
                CarTransform.position += MoveDirection * Dist * Mathf.Sign(-targetPosition.x + CarTransform.position.x);
                target.gameObject.SetActive(true);
            }
        }

        void OnMouseDown()
        {
            Debug.Log("Drag start!");
        }

        void OnMouseUp()
        {
            Debug.Log("Drag ended!");
        }
    }
}
