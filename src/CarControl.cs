/*
 * Moves one car along a track. Forward and sideways speeds live in two fields that the action
 * methods change, and ApplyMovement turns them into a new position on each call. FollowTrack turns
 * the car toward the waypoint at the head of a queue filled from the Track object's children.
 * Three avoidance methods cast rays ahead and to each side and turn the nearest hit into caps that
 * the action methods subtract from top speed or handling. A cap only affects speed when an action
 * method runs after the avoidance method that set it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The avoidance methods also read a BoxCollider on this object to place their ray origins.
/// </summary>
[RequireComponent(typeof (Car))]
[RequireComponent (typeof (Rigidbody))]
public class CarControl : MonoBehaviour {

        /// <summary>
        /// Forward speed in Car's scaled units. The action methods keep it between 0 and the real
        /// top speed minus m_speedConstraint.
        /// </summary>
        private float m_currentSpeed;
        /// <summary>
        /// Sideways speed: positive moves along transform.right, negative moves left.
        /// </summary>
        private float m_currentLateralSpeed;
        /// <summary>
        /// Waypoints in track order, with the head used for direction and steering. Nothing in this
        /// class dequeues it; it is exposed through the waypoints property.
        /// </summary>
        private Queue<Transform> m_waypoints = new Queue<Transform>();

        /// <summary>
        /// How far below the real top speed the car is held. It is set by FrontObastacleAvoidance
        /// and is 0 when nothing is ahead.
        /// </summary>
        private float m_speedConstraint;
        /// <summary>
        /// Amount by which leftward sideways speed is held below handling, set by
        /// LeftObastacleAvoidance.
        /// </summary>
        private float m_leftSpeedConstraint;
        /// <summary>
        /// Amount by which rightward sideways speed is held below handling, set by
        /// RightObastacleAvoidance.
        /// </summary>
        private float m_rightSpeedConstraint;

        /// <summary>
        /// When true, waypoint forwards are negated for both movement direction and steering.
        /// </summary>
        public bool backwards;
        /// <summary>
        /// Until this is true, the car moves along its own forward and FollowTrack does nothing.
        /// </summary>
        public bool hitFirstNearDirectionWaypoint;
        public Transform lastWaypoint;

		/// <summary>
		/// Length of the forward rays and also the divisor in the front cap formula.
		/// </summary>
		private static float FRONT_OBSTACLE_DISTANCE = 30f;
		/// <summary>
		/// Length of the side rays and also the divisor in the side cap formulas.
		/// </summary>
		private static float LATERAL_OBSTACLE_DISTANCE = 25f;

        // Properties.
        public float currentSpeed { get { return m_currentSpeed; } }
        public float currentLateralSpeed { get { return m_currentLateralSpeed; } }
        public Queue<Transform> waypoints { get { return m_waypoints; } }

        void Awake ()
        {
                // Enqueues the direct children of the Track-tagged object in hierarchy order.
                foreach (Transform waypoint in GameObject.FindWithTag ("Track").transform)
                {
                        m_waypoints.Enqueue(waypoint);
                }
        }

        // Reverse waypoints.
        public void ReverseWaypoints ()
        {
                // Rebuilds the remaining queue in reverse order and flags backwards, so waypoint
                // forwards are flipped as well.
                backwards = true;
                // Reverse waypoints.
                List<Transform> reversed = m_waypoints.Reverse().ToList();
                m_waypoints.Clear();
                foreach (Transform item in reversed)
                {
                        m_waypoints.Enqueue(item);
                }
        }

        // Actions.
        public void Accelerate ()
        {
                // Adds one acceleration step, then clamps. With a real top speed of 25 and a cap
                // of 12.5, speed is held at 12.5. A cap above top speed gives a negative limit,
                // which the floor turns into 0.
                m_currentSpeed += this.GetComponent<Car> ().GetRealAcceleration ();
                if (m_currentSpeed > this.GetComponent<Car> ().GetRealTopSpeed () - m_speedConstraint)
                {
                        m_currentSpeed = this.GetComponent<Car> ().GetRealTopSpeed () - m_speedConstraint;
                }
                if (m_currentSpeed < 0f) {
			m_currentSpeed =0f;
		}
        }

        public void Brake ()
        {
		// Deceleration is the larger of 1% of real top speed and one acceleration step, so a top
		// speed of 25 with acceleration 0.1 brakes by 0.25 per call.
		m_currentSpeed -= Mathf.Max (this.GetComponent<Car> ().GetRealTopSpeed () * .01f, this.GetComponent<Car> ().GetRealAcceleration ());
                if (m_currentSpeed > this.GetComponent<Car> ().GetRealTopSpeed () - m_speedConstraint)
                {
                        m_currentSpeed = this.GetComponent<Car> ().GetRealTopSpeed () - m_speedConstraint;
                }
                if (m_currentSpeed < 0f) {
			m_currentSpeed = 0f;
		}
        }

        public void Rest ()
        {
                // Coasting loses one acceleration step per call, the same amount Accelerate adds.
                m_currentSpeed -= this.GetComponent<Car> ().GetRealAcceleration();
                if (m_currentSpeed > this.GetComponent<Car> ().GetRealTopSpeed () - m_speedConstraint)
                {
                        m_currentSpeed = this.GetComponent<Car> ().GetRealTopSpeed () - m_speedConstraint;
                }
                if (m_currentSpeed < 0f) {
			m_currentSpeed = 0f;
		}
        }

        public void MoveRight ()
        {
                // Sets, rather than adds, a tenth of real handling, then caps it at handling minus
                // the right cap. A real handling of 10 gives 1, and a right cap of 9.6 cuts it to
                // 0.4.
                m_currentLateralSpeed = this.GetComponent<Car> ().GetRealHandling() / 10f;
                if (m_currentLateralSpeed > this.GetComponent<Car> ().GetRealHandling () - m_rightSpeedConstraint)
                {
                        m_currentLateralSpeed = this.GetComponent<Car> ().GetRealHandling () - m_rightSpeedConstraint;
                }
                if (m_currentLateralSpeed < 0f) {
			m_currentLateralSpeed = 0f;
		}
        }
        
        public void MoveLeft ()
        {
                // Mirrors MoveRight with negative speeds: the limit is -handling plus the left
                // cap, and the ceiling is 0.
                m_currentLateralSpeed = -1f * (this.GetComponent<Car> ().GetRealHandling() / 10f);
                if (m_currentLateralSpeed < this.GetComponent<Car> ().GetRealHandling () * -1f + m_leftSpeedConstraint)
                {
                        m_currentLateralSpeed = this.GetComponent<Car> ().GetRealHandling () * -1f + m_leftSpeedConstraint;
                }
                if (m_currentLateralSpeed > 0f) {
			m_currentLateralSpeed = 0f;
		}
        }

        public void LateralRest ()
        {
                // Any nonzero sideways speed drops straight to 0 in one call.
                if (m_currentLateralSpeed > 0f)
                {
                        m_currentLateralSpeed = 0f;
                        if (m_currentLateralSpeed < 0f) {
				m_currentLateralSpeed = 0f;
			}
				} else if (m_currentLateralSpeed < 0f) {
                        m_currentLateralSpeed = 0f;
                        if (m_currentLateralSpeed > 0f) {
				m_currentLateralSpeed = 0f;
			}
                }
        }

        public void CompleteStop ()
        {
                // Zeroes both speeds but leaves the obstacle caps as they are.
                m_currentSpeed = 0;
                m_currentLateralSpeed = 0;
        }

        // Apply.
        public void ApplyMovement ()
        {
                // Apply speed.
                Vector3 nextPosition = transform.localPosition + GetMovementDirection () * m_currentSpeed * Time.deltaTime * 80f + (transform.right * m_currentLateralSpeed * Time.deltaTime * 80f);
                // ground raycast.
                RaycastHit hit;
                // Both speeds are scaled by deltaTime and 80, so a speed of 0.5 at 60 fps moves
                // about 0.67 units per frame. The ground ray starts 3 units above the car, reaches
                // 10 units and only hits the Track layer.
                if (Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 3f, transform.position.z), new Vector3 (0,-1,0), out hit, 10, LayerMask.GetMask("Track")))
                {
                        // Height eases toward the ground point plus 0.333, offset by the local
                        // rotation quaternion's x component times speed, at a rate of
                        // deltaTime*10. With no ground hit, the height is left as moved.
                        nextPosition.y = Mathf.Lerp(nextPosition.y, hit.point.y + 0.333f + (-1.75f * transform.localRotation.x * m_currentSpeed), Time.deltaTime * 10f);
                }
                transform.localPosition = nextPosition;
        }

        // Get the current movement direction.
        private Vector3 GetMovementDirection ()
        {
                // Uses the head waypoint's forward, flipped when backwards, only once
                // hitFirstNearDirectionWaypoint is set and while waypoints remain; otherwise it
                // uses the car's own forward.
                if (hitFirstNearDirectionWaypoint &&  m_waypoints.Count > 0)
                {
                        return m_waypoints.Peek().transform.forward * (backwards ? -1 : 1);
                }
                return transform.forward;
        }

        // Apply following track.
        public void FollowTrack ()
        {
                // Track following.
                if (m_waypoints.Count > 0 && hitFirstNearDirectionWaypoint)
                {
                        // The interpolation factor is deltaTime*speed*4, so a stopped car does not
                        // turn. A speed of 0.5 at 60 fps closes about 3% of the angle per frame.
                        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation (m_waypoints.Peek().transform.forward * (backwards ? -1 : 1)), Time.deltaTime * (m_currentSpeed * 4));
                }
        }

        // Wheels rotation.
        public void RotateWheels ()
        {
                // Tweens in children are switched off at standstill. Otherwise their duration is
                // 0.2 / speed, so a speed of 0.5 gives 0.4 seconds and faster cars spin their
                // wheels faster.
                if (m_currentSpeed == 0)
                {
                        foreach (TweenRotation rotation in transform.GetComponentsInChildren<TweenRotation> ())
                        {
                                rotation.enabled = false;
                        }
                } else {
                        foreach (TweenRotation rotation in transform.GetComponentsInChildren<TweenRotation> ())
                        {
                                rotation.enabled = true;
                                rotation.duration = 0.2f / m_currentSpeed;
                        }
                }
        }

        /// <summary>
        /// Casts three rays forward from the front face of the box collider (center, right corner
        /// and left corner), ignoring the Track, Waypoint and Terrain layers. It sets
        /// m_speedConstraint from the nearest hit.
        /// </summary>
        public void FrontObastacleAvoidance ()
        {		
                // Raycast
                Vector3 fPosition = GetComponent<BoxCollider>().bounds.center + transform.forward * (GetComponent<BoxCollider>().size.z / 2);
                // Corner offsets use half the collider's unscaled size along the car's right and
                // forward axes.
                Vector3 fRightPosition = GetComponent<BoxCollider>().bounds.center + transform.right * (GetComponent<BoxCollider>().size.x / 2) + transform.forward * (GetComponent<BoxCollider>().size.z / 2);
                Vector3 fLeftPosition = GetComponent<BoxCollider>().bounds.center + transform.right * (GetComponent<BoxCollider>().size.x / 2) * -1 + transform.forward * (GetComponent<BoxCollider>().size.z / 2);
                // The debug lines are 5 units long, while the rays reach 30.
                Debug.DrawLine (fPosition, fPosition + transform.forward * 5, Color.red);
                Debug.DrawLine (fRightPosition, fRightPosition + transform.forward * 5, Color.red);
                Debug.DrawLine (fLeftPosition, fLeftPosition + transform.forward * 5, Color.red);
                RaycastHit launchHit;
                RaycastHit launchR_Hit;
                RaycastHit launchL_Hit;
                List<float> distances = new List<float>();
                // Stays true only if every ray hit carries CarControl. The cars that are hit are
                // collected for the relative-speed rule.
                bool allOthers = true;
                List<Transform> othersObjs = new List<Transform>();
			if (Physics.Raycast(fPosition, transform.forward, out launchHit, FRONT_OBSTACLE_DISTANCE, ~LayerMask.GetMask("Track", "Waypoint", "Terrain")))
                {
                        distances.Add(Vector3.Distance (fPosition, launchHit.point));
                        if (launchHit.collider.gameObject.GetComponent("CarControl") as CarControl == null)
                        {
                                allOthers = false;
                        }else{
                                othersObjs.Add(launchHit.transform);
                        }
                }
                if (Physics.Raycast(fRightPosition, transform.forward, out launchR_Hit, FRONT_OBSTACLE_DISTANCE, ~LayerMask.GetMask("Track", "Waypoint", "Terrain")))
                {
                        distances.Add(Vector3.Distance (fRightPosition, launchR_Hit.point));
                        if (launchR_Hit.collider.gameObject.GetComponent("CarControl") as CarControl == null)
                        {
                                allOthers = false;
                        }else{
                                othersObjs.Add(launchR_Hit.transform);
                        }
                }
                if (Physics.Raycast(fLeftPosition, transform.forward, out launchL_Hit, FRONT_OBSTACLE_DISTANCE, ~LayerMask.GetMask("Track", "Waypoint", "Terrain")))
                {
                        distances.Add(Vector3.Distance (fLeftPosition, launchL_Hit.point));
                        if (launchL_Hit.collider.gameObject.GetComponent("CarControl") as CarControl == null)
                        {
                                allOthers = false;
                        }else{
                                othersObjs.Add(launchL_Hit.transform);
                        }
                }
                // With no hit at all, the cap is cleared to 0.
                if (distances.Count > 0) {
                        // constraint equation.
                        float minDistance = Mathf.Min(distances.ToArray());
                        float speedConstraint = 0;
                        if (allOthers)
                        {
								// When every hit is a car, the base is top speed minus the slowest
								// car's speed, counting any car angled more than 30 degrees away
								// as 0. A same-heading car ahead at 20, with a top speed of 25,
								// gives a base of 5.
								speedConstraint = this.GetComponent<Car> ().GetRealTopSpeed () - othersObjs.Min (t => Vector3.Angle(transform.forward, t.transform.forward) > 30 ? 0 : t.GetComponent<CarControl>().m_currentSpeed);
                        } else {
                                speedConstraint = this.GetComponent<Car> ().GetRealTopSpeed ();
                        }
						// The cap grows with closeness as (32 - distance) / 30 * base. With a top
						// speed of 25 and a wall at 17 the cap is 12.5, and at 2 it is 25, which
						// stops the car. For the car ahead at 20, at distance 2 the cap is 5, so
						// speed matches its 20.
						m_speedConstraint = (FRONT_OBSTACLE_DISTANCE + 2 - minDistance) / FRONT_OBSTACLE_DISTANCE * speedConstraint;
                } else {
                        m_speedConstraint = 0;
                }
        }

        /// <summary>
        /// Same scheme as the front check, with three rays cast rightward over 25 units from the
        /// right face (middle, front and rear). It sets m_rightSpeedConstraint from handling.
        /// </summary>
        public void RightObastacleAvoidance ()
        {
                // Raycast
                Vector3 fRightPosition = GetComponent<Collider>().bounds.center + transform.right * (GetComponent<BoxCollider>().size.x / 2);
                Vector3 fRightFrontPosition = GetComponent<Collider>().bounds.center + transform.right * (GetComponent<BoxCollider>().size.x / 2) + transform.forward * (GetComponent<BoxCollider>().size.z / 2);
                Vector3 fRightRearPosition = GetComponent<Collider>().bounds.center + transform.right * (GetComponent<BoxCollider>().size.x / 2) + transform.forward * -1 * (GetComponent<BoxCollider>().size.z / 2);
                Debug.DrawLine (fRightPosition, fRightPosition + transform.right * 5, Color.red);
                Debug.DrawLine (fRightFrontPosition, fRightFrontPosition + transform.right * 5, Color.red);
                Debug.DrawLine (fRightRearPosition, fRightRearPosition + transform.right * 5, Color.red);
                RaycastHit launchHit;
                RaycastHit launchFrontHit;
                RaycastHit launchRearHit;
                List<float> distances = new List<float>();
                bool allOthers = true;
			List<Transform> othersObjs = new List<Transform>();
			if (Physics.Raycast(fRightPosition, transform.right, out launchHit, LATERAL_OBSTACLE_DISTANCE, ~LayerMask.GetMask("Track", "Waypoint", "Terrain")))
			{
				distances.Add(Vector3.Distance (fRightPosition, launchHit.point));
				if (launchHit.collider.gameObject.GetComponent("CarControl") as CarControl == null)
				{
						allOthers = false;
				}else{
						othersObjs.Add(launchHit.transform);
				}
		}
		if (Physics.Raycast(fRightFrontPosition, transform.right, out launchFrontHit, LATERAL_OBSTACLE_DISTANCE, ~LayerMask.GetMask("Track", "Waypoint", "Terrain")))
                {
                        distances.Add(Vector3.Distance (fRightFrontPosition, launchFrontHit.point));
                        if (launchFrontHit.collider.gameObject.GetComponent("CarControl") as CarControl == null)
                        {
                                allOthers = false;
                        }else{
                                othersObjs.Add(launchFrontHit.transform);
                        }
		}
		if (Physics.Raycast(fRightRearPosition, transform.right, out launchRearHit, LATERAL_OBSTACLE_DISTANCE, ~LayerMask.GetMask("Track", "Waypoint", "Terrain")))
		{
			distances.Add(Vector3.Distance (fRightRearPosition, launchRearHit.point));
			if (launchRearHit.collider.gameObject.GetComponent("CarControl") as CarControl == null)
			{
				allOthers = false;
			}else{
					othersObjs.Add(launchRearHit.transform);
			}
		}
		if (distances.Count > 0) {
			// constraint equation.
			float minDistance = Mathf.Min(distances.ToArray());
			float speedConstraint = 0;
			if (allOthers)
			{
					// When only cars are hit, the base subtracts the smallest sideways speed among
					// them, so a neighbor also sliding right at 1 with handling 10 gives a base of
					// 9.
					speedConstraint = this.GetComponent<Car> ().GetRealHandling () - othersObjs.Min (t => t.GetComponent<CarControl>().m_currentLateralSpeed);
			} else {
				speedConstraint = this.GetComponent<Car> ().GetRealHandling ();
			}
			// The cap is (26 - distance) / 25 * base. With a base of 10, it only starts cutting
			// MoveRight's value of 1 once the nearest hit is closer than 3.5, and at distance 1 it
			// reaches 10, which blocks rightward movement.
			m_rightSpeedConstraint = (LATERAL_OBSTACLE_DISTANCE + 1f - minDistance) / LATERAL_OBSTACLE_DISTANCE * speedConstraint;
		} else {
			m_rightSpeedConstraint = 0;
		}
        }
        
        /// <summary>
        /// Mirrors the right-side check, casting rays toward -transform.right and setting
        /// m_leftSpeedConstraint.
        /// </summary>
        public void LeftObastacleAvoidance ()
        {
                // Raycast
                Vector3 fLeftPosition = GetComponent<Collider>().bounds.center + transform.right * -1 * (GetComponent<BoxCollider>().size.x / 2);
                Vector3 fLeftFrontPosition = GetComponent<Collider>().bounds.center + transform.right * -1 * (GetComponent<BoxCollider>().size.x / 2) + transform.forward * (GetComponent<BoxCollider>().size.z / 2);
                Vector3 fLeftRearPosition = GetComponent<Collider>().bounds.center + transform.right * -1 * (GetComponent<BoxCollider>().size.x / 2) + transform.forward * -1 * (GetComponent<BoxCollider>().size.z / 2);
                Debug.DrawLine (fLeftPosition, fLeftPosition + transform.right * -5, Color.red);
                Debug.DrawLine (fLeftFrontPosition, fLeftFrontPosition + transform.right * -5, Color.red);
                Debug.DrawLine (fLeftRearPosition, fLeftRearPosition + transform.right * -5, Color.red);
                RaycastHit launchHit;
                RaycastHit launchFrontHit;
                RaycastHit launchRearHit;
		List<float> distances = new List<float>();
        bool allOthers = true;
        List<Transform> othersObjs = new List<Transform>();
        if (Physics.Raycast(fLeftPosition, transform.right * -1, out launchHit, LATERAL_OBSTACLE_DISTANCE, ~LayerMask.GetMask("Track", "Waypoint", "Terrain")))
        {
                distances.Add(Vector3.Distance (fLeftPosition, launchHit.point));
                if (launchHit.collider.gameObject.GetComponent("CarControl") as CarControl == null)
                {
                        allOthers = false;
                }else{
                        othersObjs.Add(launchHit.transform);
                }
        }
        if(Physics.Raycast(fLeftFrontPosition, transform.right * -1, out launchFrontHit, LATERAL_OBSTACLE_DISTANCE, ~LayerMask.GetMask("Track", "Waypoint", "Terrain")))
        {
                distances.Add(Vector3.Distance (fLeftFrontPosition, launchFrontHit.point));
                if (launchFrontHit.collider.gameObject.GetComponent("CarControl") as CarControl == null)
                {
                        allOthers = false;
                }else{
                        othersObjs.Add(launchFrontHit.transform);
                }
        }
        if(Physics.Raycast(fLeftRearPosition, transform.right * -1, out launchRearHit, LATERAL_OBSTACLE_DISTANCE, ~LayerMask.GetMask("Track", "Waypoint", "Terrain")))
        {
                distances.Add(Vector3.Distance (fLeftRearPosition, launchRearHit.point));
                if (launchRearHit.collider.gameObject.GetComponent("CarControl") as CarControl == null)
                {
                        allOthers = false;
                }else{
                        othersObjs.Add(launchRearHit.transform);
                }
        }
        if (distances.Count > 0) {
                // constraint equation.
                float minDistance = Mathf.Min(distances.ToArray());
                float speedConstraint = 0;
                if (allOthers)
                {
                        // Adds the largest sideways speed of the cars hit, so a neighbor moving
                        // left at -1 with handling 10 gives a base of 9.
                        speedConstraint = this.GetComponent<Car> ().GetRealHandling () + othersObjs.Max (t => t.GetComponent<CarControl>().m_currentLateralSpeed);
                } else {
                        speedConstraint = this.GetComponent<Car> ().GetRealHandling ();
                }
                // Uses the same closeness formula as the right side; MoveLeft adds this cap to
                // -handling.
                m_leftSpeedConstraint = (LATERAL_OBSTACLE_DISTANCE + 1f - minDistance) / LATERAL_OBSTACLE_DISTANCE * speedConstraint;
        } else {
                m_leftSpeedConstraint = 0;
        }
        }
}
