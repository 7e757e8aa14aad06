// Stand-in for ootii's Actor Controller (com.ootii.Actors): ActorController moves and rotates its transform at once from the
// driver's calls, its collider stopping a skin's width short of the scenery's solid colliders (those no rigidbody carries),
// never going deeper into one it has come to overlap, and sliding along them, with gravity on falls until its collider rests
// on the solid collider below it (the ground, a skin's width under it) or holds on to the one under its own bottom (a wall
// it has jumped onto), turns its up toward its target ground normal, else with OrientToGround toward the face it rests on,
// at OrientToGroundSpeed turns a second, and reports the velocity of its last frame's moves.
using UnityEngine;

namespace com.ootii.Actors
{
	public struct ControllerState
	{
		public bool IsGrounded;
	}

	public class ActorController : MonoBehaviour
	{
		public bool IsGravityEnabled = true;
		public Vector3 Gravity = new Vector3(0f, -9.81f, 0f);
		public float SkinWidth = 0.01f;
		public bool OrientToGround;
		public float OrientToGroundSpeed = 1f;
		public bool ForceGrounding = true;
		public bool InvertRotationOrder;
		public bool FreezePositionX, FreezePositionY, FreezePositionZ;
		public bool FreezeRotationX, FreezeRotationY, FreezeRotationZ;
		public ControllerState State = new ControllerState { IsGrounded = true };
		public ControllerState PrevState = new ControllerState { IsGrounded = true };

		Vector3 mVelocity;
		float mFallSpeed;
		Vector3 mMovedThisFrame;
		Vector3 mImpulse;
		Vector3 mRotationVelocity;
		Vector3 mTargetGroundNormal;
		Vector3 mGroundNormal = Vector3.up;

		public Vector3 Velocity { get { return mVelocity; } }

		public bool CanOrientTo(ControllerState state)
		{
			return true;
		}

		public void Move(Vector3 movement)
		{
			Apply(movement);
		}

		public void RelativeMove(Vector3 movement)
		{
			Apply(transform.rotation * movement);
		}

		public void AddImpulse(Vector3 impulse)
		{
			mImpulse += impulse;
		}

		public void Rotate(Quaternion rotation)
		{
			if (!FreezeRotationY) transform.rotation = transform.rotation * rotation;
		}

		public void Rotate(Quaternion yaw, Quaternion pitch)
		{
			if (FreezeRotationX && FreezeRotationY) return;
			transform.rotation = InvertRotationOrder ? transform.rotation * pitch * yaw : transform.rotation * yaw * pitch;
		}

		public void SetTargetGroundNormal(Vector3 normal)
		{
			mTargetGroundNormal = normal;
		}

		public void SetPosition(Vector3 position)
		{
			transform.position = position;
		}

		public void SetRotation(Quaternion rotation)
		{
			transform.rotation = rotation;
		}

		public void SetVelocity(Vector3 velocity)
		{
			mVelocity = velocity;
		}

		public void SetRotationVelocity(Vector3 velocity)
		{
			mRotationVelocity = velocity;
		}

		void Apply(Vector3 movement)
		{
			if (FreezePositionX) movement.x = 0f;
			if (FreezePositionY) movement.y = 0f;
			if (FreezePositionZ) movement.z = 0f;
			Collider body = GetComponent<Collider>();
			if (body != null)
			{
				Bounds bounds = body.bounds;
				Collider[] scenery = Physics.OverlapSphere(bounds.center, bounds.extents.magnitude + movement.magnitude + SkinWidth, Physics.AllLayers, QueryTriggerInteraction.Ignore);
				for (int i = 0; i < 3; i++)
				{
					int j = (i + 1) % 3, k = (i + 2) % 3;
					foreach (Collider other in scenery)
					{
						Bounds o = other.bounds;
						if (other.attachedRigidbody != null || bounds.min[j] >= o.max[j] || bounds.max[j] <= o.min[j] || bounds.min[k] >= o.max[k] || bounds.max[k] <= o.min[k]) continue; // not in the way
						if (bounds.max[i] > o.min[i] && bounds.min[i] < o.max[i]) // already in it: no deeper along the axis it is least deep in
						{
							if (Depth(bounds, o, i) <= Mathf.Min(Depth(bounds, o, j), Depth(bounds, o, k)) && movement[i] * (bounds.center[i] - o.center[i]) < 0f) movement[i] = 0f;
							continue;
						}
						if (movement[i] > 0f && bounds.max[i] <= o.min[i]) movement[i] = Mathf.Max(0f, Mathf.Min(movement[i], o.min[i] - bounds.max[i] - SkinWidth));
						if (movement[i] < 0f && bounds.min[i] >= o.max[i]) movement[i] = Mathf.Min(0f, Mathf.Max(movement[i], o.max[i] - bounds.min[i] + SkinWidth));
					}
					bounds.center[i] += movement[i];
				}
			}
			transform.position += movement;
			mMovedThisFrame += movement;
		}

		static float Depth(Bounds a, Bounds b, int i) => Mathf.Min(a.max[i] - b.min[i], b.max[i] - a.min[i]);

		/// Falls at the speed that gravity has built up, no lower than the top of the nearest solid collider below its own, and
		/// comes up onto it if sunk in it, unless it holds on to what is under its own bottom (no gravity while it orients to a
		/// wall, which it holds on to).
		void Fall()
		{
			Collider body = GetComponent<Collider>();
			if (body == null || mTargetGroundNormal != Vector3.zero && mTargetGroundNormal.y < 0.5f) return;
			mFallSpeed -= Gravity.y * Time.deltaTime;
			RaycastHit ground, under;
			float gap = Gap(body, Vector3.down, out ground);
			if (Gap(body, -transform.up, out under) <= SkinWidth && under.normal.y < 0.5f) { gap = 0f; ground = under; } // a wall
			State.IsGrounded = gap <= mFallSpeed * Time.deltaTime;
			if (State.IsGrounded) { mFallSpeed = 0f; mGroundNormal = ground.normal; }
			float drop = Mathf.Min(gap, mFallSpeed * Time.deltaTime);
			if (Mathf.Abs(drop) > 0.0001f) Apply(Vector3.down * drop); // resting, it stays put
		}

		/// How far its collider is from the nearest solid collider in that direction, less a skin's width.
		float Gap(Collider body, Vector3 direction, out RaycastHit ground)
		{
			Bounds bounds = body.bounds;
			foreach (RaycastHit hit in Physics.RaycastAll(new Ray(bounds.center, direction), Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
				if (!hit.collider.transform.IsChildOf(transform)) { ground = hit; return hit.distance - Vector3.Dot(new Vector3(Mathf.Abs(direction.x), Mathf.Abs(direction.y), Mathf.Abs(direction.z)), bounds.extents) - SkinWidth; }
			ground = default(RaycastHit);
			return Mathf.Infinity;
		}

		void LateUpdate()
		{
			if (mImpulse != Vector3.zero)
			{
				Apply(mImpulse * Time.deltaTime);
				mImpulse = Vector3.zero;
			}
			if (IsGravityEnabled) Fall();
			if (OrientToGround && (mTargetGroundNormal != Vector3.zero || State.IsGrounded))
			{
				Vector3 normal = mTargetGroundNormal != Vector3.zero ? mTargetGroundNormal : mGroundNormal;
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.FromToRotation(transform.up, normal) * transform.rotation, OrientToGroundSpeed * 360f * Time.deltaTime);
			}
			mVelocity = Time.deltaTime > 0f ? mMovedThisFrame / Time.deltaTime : Vector3.zero;
			mMovedThisFrame = Vector3.zero;
			PrevState = State;
		}
	}
}
