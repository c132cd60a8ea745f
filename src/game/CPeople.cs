/*
 * Moves a character along waypoint paths from CWaypoins, one straight segment at a time, in three
 * modes: following a planned road, chasing another CPeople, or wandering among safe neighbouring
 * points. The entry points moveTo, moveMaxTo, moveFromTo, FollowTo and RandomMove fill the road
 * list, reset state through startMoving and start the first segment with goToNextPoint. After
 * that, Update advances the position each frame through move, which calls goToNextPoint again
 * whenever a segment ends. While walking, searchColliders watches the dangerous waypoints ahead
 * and reports them to problemOnRoad, and Update resumes the walk once the place is safe again.
 * Depth z is derived from height y.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace game
{
	public class CPeople : MonoBehaviour
	{
		public bool isMoving {
			get;
			private set;
		}
		public bool isArrived {
			get;
			private set;
		}
		public int home_point {
			get;
			protected set;
		}

		private float max_update_timer = 0.02f;
		private float update_timer;
		/// <summary>
		/// Seconds left on the current segment; move counts it down and asks for the next segment
		/// when it runs out.
		/// </summary>
		private float moveProgress;
		/// <summary>
		/// Velocity per second for the current segment, set by goToNextPoint so that the segment is
		/// covered in exactly moveProgress seconds.
		/// </summary>
		private Vector3 deltaProgress;
		/// <summary>
		/// Waypoint numbers of the planned path; an entry of -1 stands for finish_point_offset
		/// instead of a waypoint. In random mode only road[0] is used, holding the point being
		/// walked to.
		/// </summary>
		private List<int> road = new List<int> ();
		private int lastRoadPoint;
		private int nextRoadPoint;
		/// <summary>
		/// Index into road of the waypoint being walked to; it is -1 before the first segment so
		/// that the first NextTargetRoad call moves to index 0.
		/// </summary>
		private int currentRoadIndex = -1;
		/// <summary>
		/// Reported as nextRoadPoint once road holds -1 or has run out; -1 when the walk ends at
		/// finish_point_offset.
		/// </summary>
		private int targetRoadIndex;
		protected Vector3 finish_point_offset;
		private Quaternion startRotation;
		protected Vector3 home;
		protected CPeople peopleTarget;
		private bool isRandomMove;
		public float speed = 0.03f;

		/// <summary>
		/// A point's z is its y times this ratio, so higher points get larger depth.
		/// </summary>
		private static float depthPerHeight = 1f / Mathf.Tan (0.6230826f);

		protected void Start ()
		{
			// This facing becomes the base for every later direction in nextDirection.
			startRotation = transform.rotation;
			isMoving = false;
			isArrived = true;
			setHomePoint (transform.position);

			GameObject person_image = CommonIncludes.getChildGameObject (gameObject, "image");
			// setVisible and isVisible work on the renderers gathered here.
			AllRenderer.AddRange (person_image.GetComponentsInChildren<Renderer>());
			Renderer image_renderer = person_image.GetComponent<Renderer>();
			if (image_renderer) {
				AllRenderer.Add (image_renderer);
			}
			setCurrentPosition (transform.position);
		}

		public void setHomePoint (Vector3 _new_point_offset)
		{
			home = _new_point_offset;
			// lastRoadPoint starts at the waypoint nearest home, so the first moveTo plans from
			// there.
			home_point = CWaypoins.Instance.getNearPoint (home);
			lastRoadPoint = home_point;
		}
			
		protected virtual void Update ()
		{
			if (isMoving) {
				move ();
				searchColliders ();
			} else if (current_problem_object && !CWaypoins.Instance.getPoint (current_problem_object.place_pos).isDanger ()) {
				problemIsSolved ();
			}
		}

		public void setCurrentPosition (Vector3 _position)
		{
			// For example, y = 2 gives z = 2 * depthPerHeight.
			_position.z = _position.y * depthPerHeight;
			transform.position = _position;
		}

		private void move ()
		{
			// For example, with 0.05 s left and a 0.02 s frame, the person moves 0.02 s worth.
			// With only 0.01 s left, the last step uses just that 0.01 s, so the point is hit
			// exactly, and the next segment is chosen in the same frame.
			if (moveProgress > Time.deltaTime) {
				transform.position += deltaProgress * Time.deltaTime;
				moveProgress -= Time.deltaTime;
			} else {
				transform.position += deltaProgress * moveProgress;
				moveProgress = 0;
				goToNextPoint ();
			}
		}

		private void startMoving ()
		{
			currentRoadIndex = -1;
			isMoving = true;
			isArrived = false;
			peopleTarget = null;
			isRandomMove = false;
			// If the person is already walking from road[0] to road[1], the index becomes 0, so
			// the next step continues to road[1] instead of turning back to road[0].
			if (road.Count > 1 && lastRoadPoint == road [0] && nextRoadPoint == road [1]) {
				currentRoadIndex++;
			}
		}

		private void goToNextPoint ()
		{
			var next_point_position = new Vector3 ();
			if (peopleTarget != null) {
				next_point_position = NextTargetFollow ();
			} else if (isRandomMove){
				next_point_position = NextTargetRandom ();
			} else{
				next_point_position = NextTargetRoad ();
			}
			// Waypoint depth is added here; finish_point_offset has z zeroed beforehand, so it
			// gets the same y-based depth.
			next_point_position.z += next_point_position.y * depthPerHeight;
			// An unchanged target leaves moveProgress at zero, so the next move call asks for a
			// new target again.
			if (next_point_position == transform.position) {
				return;
			}
			deltaProgress = next_point_position - (transform.position);
			float distance = deltaProgress.magnitude;
			if (distance <= float.Epsilon) {
				goToNextPoint ();
			}
			// For example, distance 0.6 and speed 0.03 give moveProgress 20 seconds, and
			// deltaProgress becomes the direction scaled to 0.03 units per second.
			moveProgress = distance / speed;
			deltaProgress /= moveProgress;
			nextDirection (next_point_position);
		}

		private Vector3 NextTargetRoad ()
		{
			// The waypoint just reached becomes lastRoadPoint only from index 1 on, and never for
			// the -1 marker, so later plans start from a real waypoint.
			if (currentRoadIndex > 0) {
				if(road [currentRoadIndex] >= 0) {
					lastRoadPoint = road [currentRoadIndex]; 
				}
			}
			currentRoadIndex++;
			if (currentRoadIndex < road.Count && road [currentRoadIndex] >= 0) {
				nextRoadPoint = road [currentRoadIndex];
			} else {
				nextRoadPoint = targetRoadIndex;
			}
			// Past the end of road, the walk finishes: the problem and the follow target are
			// cleared, and Arrived lets subclasses react. Setting isMoving to false keeps move
			// from running any further segment.
			if (currentRoadIndex >= road.Count) {
				isMoving = false;
				isArrived = true;
				current_problem_object = null;
				peopleTarget = null;
				Arrived ();
				return transform.position;
			}	
			Point target = CWaypoins.Instance.getPoint (road [currentRoadIndex]); 
			// When no point is found, the walk heads to finish_point_offset.
			var target_position=target!=null? target.position:finish_point_offset;

			// The person does not walk between two consecutive waypoints with negative z; it jumps
			// to the second one and the next entry is chosen at once.
			if (currentRoadIndex > 0 && 
				CWaypoins.Instance.getPoint (road [currentRoadIndex-1]).position.z < 0 &&
				target_position.z < 0) {
				transform.position = target_position;
				return NextTargetRoad ();
			}
			return target_position;
		}

		/// <summary>
		/// road[0] holds the point just reached, and a random non-dangerous child becomes the next
		/// road[0]. If every child is dangerous, the current point's own position is returned, so
		/// the person stays put and the choice is tried again.
		/// </summary>
		private Vector3 NextTargetRandom ()
		{
			var current_point = CWaypoins.Instance.getPoint (road [0]);
			if(road [0] >= 0) {
				lastRoadPoint = road [0]; 
			}
			var list_of_normal_points = new List<int> ();
			for(int i = 0; i < current_point.childs.Count; i++) { 
				if (!current_point.childs[i].isDanger ()) {
					list_of_normal_points.Add (i);
				}
			}
			if (list_of_normal_points.Count == 0) {
				return current_point.position;
			}
			var next_random_index = list_of_normal_points[Random.Range (0, list_of_normal_points.Count)];
			road [0] = current_point.childs[next_random_index].point_number;
			nextRoadPoint = road [0];
			return current_point.childs[next_random_index].position;
		}	

		public void moveFromTo (int from, int to)
		{
			road.Clear ();
			road = CWaypoins.Instance.getPath (from, to);
			// An empty path returns without starting a walk.
			if (road.Count == 0) {
				return;
			}
			startMoving ();
			goToNextPoint ();
		}

		public void moveTo (int to)
		{
			road.Clear ();
			// Plans from the last reached waypoint if it is safe, otherwise from the waypoint
			// being headed to, otherwise from the point nearest the current position.
			if (!CWaypoins.Instance.getPoint (lastRoadPoint).isDanger ()) {
				road = CWaypoins.Instance.getPath (lastRoadPoint, to);
			} else if (nextRoadPoint >= 0 && !CWaypoins.Instance.getPoint (nextRoadPoint).isDanger ()) {
				road = CWaypoins.Instance.getPath (nextRoadPoint, to);
			} else {
				road = CWaypoins.Instance.getPath (transform.position, to);
			}
			if (road.Count == 0) {
				return;
			}
			targetRoadIndex = to;
			startMoving ();
			goToNextPoint ();
		}

		public void moveTo (int to, Vector3 _offset)
		{
			moveTo (to);
			if (road.Count == 0) {
				return;
			}
			// If the final waypoint sits exactly on the requested spot, the spot is replaced by a
			// collider hit from getOffset. The line runs from that waypoint to the one before it,
			// or to the person when the path has one entry. With no hit, the path keeps ending on
			// the waypoint itself.
			if (CWaypoins.Instance.getPoint (road [road.Count - 1]).position == _offset) {
				if (road.Count >= 2) {
					_offset = getOffset (road [road.Count - 1], road [road.Count - 2]);
				} else {
					_offset = getOffset (_offset, transform.position);
				}
				if (float.IsNaN (_offset.x)) {
					return;
				}
			}
			// The last entry becomes -1, so the walk ends at finish_point_offset.
			road [road.Count - 1] = -1;
			finish_point_offset = _offset;
			finish_point_offset.z = 0;
			targetRoadIndex = -1;
			// With one entry, the first segment was already aimed at that waypoint, so the walk
			// restarts toward the offset. Longer paths reach the -1 entry later on their own.
			if (road.Count == 1) {
				startMoving ();
				goToNextPoint ();
			}
		}

		/// <summary>
		/// Walks toward to but stops at the first dangerous waypoint. The path is cut after it and
		/// its entry becomes -1. The stop spot is the collider hit between it and the previous
		/// waypoint, and targetRoadIndex keeps the dangerous waypoint's number.
		/// </summary>
		public void moveMaxTo (int to)
		{
			road = CWaypoins.Instance.getPath (lastRoadPoint, to);

			int dangerIndex = CWaypoins.Instance.isRoadDangerIndex (road);

			if (dangerIndex >= 0) {
				finish_point_offset = getOffset (road [dangerIndex-1], road [dangerIndex]);
				finish_point_offset.z = 0;
				road.RemoveRange (dangerIndex+1, road.Count - dangerIndex-1);
				targetRoadIndex = road [dangerIndex];
				road [dangerIndex] = -1;
			}

			startMoving ();
			goToNextPoint ();
		}

		private Vector3 getOffset (Vector3 inPoint, Vector3 outPoint)
		{
			// Casts from outPoint toward inPoint and returns the point of the last hit in the
			// result, with z 0. A vector of NaN signals that nothing was hit.
			RaycastHit2D[] hits = Physics2D.LinecastAll(outPoint, inPoint);
			if (hits.Length <= 0) {
				return new Vector3 (float.NaN, float.NaN, float.NaN);
			}
			Vector2 hitPoint2d = hits [hits.Length - 1].point;
			return hitPoint2d;
		}

		private Vector3 getOffset (int penult, int last)
		{
			Vector3 inPoint = CWaypoins.Instance.getPoint (penult).position;
			Vector3 outPoint = CWaypoins.Instance.getPoint (last).position;
			return getOffset (inPoint, outPoint);
		}

		public void nextDirection (Vector3 p_next_position, bool immediately = false)
		{
			Vector2 move_speed = p_next_position - (transform.position);
			if (move_speed.sqrMagnitude <= float.Epsilon) {
				return;
			}
			// Headings are relative to the rotation captured in Start. A running turn is stopped
			// first, so two coroutines never drive the rotation at once.
			Quaternion new_direction = startRotation * CommonIncludes.DirectionByVector2 (move_speed);
			if (last_rotation_coroutine != null) {
				StopCoroutine (last_rotation_coroutine);
			}
			if (immediately) {
				transform.rotation = new_direction;
				return;
			}
			last_rotation_coroutine = StartCoroutine (smoothlyRotation (transform.rotation, new_direction));
		}

		private Coroutine last_rotation_coroutine;
		/// <summary>
		/// Interpolates over 0.15 s, then snaps to the final rotation to absorb the last frame's
		/// overshoot.
		/// </summary>
		private IEnumerator smoothlyRotation (Quaternion from_rot, Quaternion to_rot)
		{
			var elapsed_time = 0f;
			var rot_time = 0.15f;
			while (elapsed_time < rot_time) {
				elapsed_time += Time.deltaTime;
				transform.rotation = Quaternion.Lerp (from_rot, to_rot, elapsed_time / rot_time);
				yield return null;
			}
			transform.rotation = to_rot;
		}

		/// <summary>
		/// Plans a path to the waypoint the target is heading to, or to the one nearest it when the
		/// target's index is out of range. peopleTarget is set last because startMoving clears it,
		/// so the first segment is chosen by NextTargetRoad and later ones by NextTargetFollow.
		/// </summary>
		public void FollowTo (CPeople _target)
		{
			int currentIndex = _target.currentRoadIndex;
			int _next_road_point = 0;
			if (currentIndex >= 0 && currentIndex < _target.road.Count) {
				_next_road_point = _target.road [currentIndex];
			} else {
				_next_road_point = CWaypoins.Instance.getNearPoint (_target.transform.position);
			}
			road.Clear ();
			road = CWaypoins.Instance.getPath (lastRoadPoint, _next_road_point);
			startMoving ();
			goToNextPoint ();
			peopleTarget = _target;
		}

		private Vector3 NextTargetFollow ()
		{
			// Once the current path is used up, a new path is planned from the person's own
			// position to the target's current waypoint. If this person already stands on that
			// waypoint, the path goes to the one before it instead. If the target has no valid
			// index, NextTargetRoad runs out of road and the follow ends as an arrival.
			if (currentRoadIndex + 1 >= road.Count) {
				int currentIndex = peopleTarget.currentRoadIndex;
				int _next_road_point = 0;
				if (currentIndex >= 0 && currentIndex < peopleTarget.road.Count) {
					if (road [currentRoadIndex] == peopleTarget.road [currentIndex] && currentIndex != 0) {
						_next_road_point = peopleTarget.road [currentIndex - 1];
					} else {
						_next_road_point = peopleTarget.road [currentIndex];
					}
					road.Clear ();
					road = CWaypoins.Instance.getPath (transform.position, _next_road_point);
					targetRoadIndex = _next_road_point;
					currentRoadIndex = -1;
				}
			}
			return NextTargetRoad ();
		}

		/// <summary>
		/// The first segment walks to lastRoadPoint through NextTargetRoad. isRandomMove is set
		/// afterward because startMoving clears it, and from then on NextTargetRandom picks each
		/// next point.
		/// </summary>
		protected void RandomMove ()
		{
			int _next_road_point = lastRoadPoint;
			road.Clear ();
			road.Add(_next_road_point);
			startMoving ();
			goToNextPoint ();
			isRandomMove = true;
		}

		private List<Renderer> AllRenderer = new List<Renderer> ();

		public virtual void setVisible (bool b)
		{
			foreach (Renderer render in AllRenderer) {
				render.enabled = b;
			}
			GameObject _fast_particle = CommonIncludes.getChildGameObject (gameObject, "fast_particle");
			if (_fast_particle) {
				ParticleSystem ps = _fast_particle.GetComponent <ParticleSystem> ();
				if (b) {
					ps.Play ();
				} else {
					ps.Stop ();
				}
			}
		}

		public bool isVisible ()
		{
			// Reads only the first renderer, so it needs at least one renderer gathered in Start.
			return AllRenderer [0].enabled;
		}

		public void setEffectByName (string _name, bool b)
		{
			GameObject _effect = CommonIncludes.getChildGameObject (gameObject, _name);
			if (!_effect) {
				return;
			}
			_effect.SetActive (b);
			// A hidden person keeps the effect object active but stops its particles.
			if (!isVisible ()) {
				_effect.GetComponent <ParticleSystem> ().Stop ();
			}
		}

		public void pauseMove (bool b)
		{
			// Ignored after arrival; resuming turns the person toward the waypoint or finish spot
			// of the current segment.
			if (isArrived)
				return;
			isMoving = !b;
			if (isMoving) {
				var next_position = road [currentRoadIndex] >= 0 ? CWaypoins.Instance.getPoint (road [currentRoadIndex]).position : finish_point_offset;
				nextDirection (next_position);
			}
		}

		public void goHome ()
		{
			moveTo (home_point, home);
			// Replaces the -1 set by moveTo, so nextRoadPoint reports the home waypoint at the end
			// of the walk.
			targetRoadIndex = home_point;
			string _road="Worker road: ";
			for (int i = 0; i < road.Count; i++) {
				_road += road [i].ToString () + "; ";
			}
			Debug.Log (_road);
		}

		public bool isInHome ()
		{
			// True within about 0.32 units of home, since the squared distance must be below 0.1.
			return (transform.position - home).sqrMagnitude < 0.1f;
		}

		protected virtual void Arrived ()
		{
		}

		/// <summary>
		/// Scans from the current index up to, but not including, the last entry, and stops at the
		/// first dangerous waypoint. problemOnRoad fires once per object, when the person is inside
		/// that object's collider zone. With no dangerous waypoint ahead, the recorded problem is
		/// cleared.
		/// </summary>
		private void searchColliders ()
		{
			if (road.Count == 0) {
				return;
			}
			if (currentRoadIndex < 0 || currentRoadIndex >= road.Count)
				return;
		
			for (int i = currentRoadIndex; i < road.Count-1; i++) {
				if (CWaypoins.Instance.getPoint (road [i]).isDanger ()) {
					CUniversalObject _universalObject = CLevelController.Instance.getObjectByPlacePos (road [i]);
					if (_universalObject.pointInObjectColliderZone (transform.position) && _universalObject != current_problem_object) {
						current_problem_object = _universalObject;
						problemOnRoad (current_problem_object);
					}
					return;
				}
			}
			current_problem_object = null;
		}

		private CUniversalObject current_problem_object;
		/// <summary>
		/// Hook for subclasses; the base only logs.
		/// </summary>
		protected virtual void problemOnRoad (CUniversalObject problem)
		{
			print ("PEOPLE IN PROBLEM ZONE!!!!!!");
		}

		/// <summary>
		/// Runs from Update when the place is safe again; it clears the problem and resumes
		/// walking.
		/// </summary>
		protected virtual void problemIsSolved ()
		{
			print ("PROBLEM IS SOLVED!!!!!!");
			current_problem_object = null;
			pauseMove (false);
		}

		public int getLastRoadPoint ()
		{
			return lastRoadPoint;
		}
	}
}
