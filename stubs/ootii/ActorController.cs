// Stand-in for ootii's Actor Controller (com.ootii.Actors): ActorController moves and rotates its transform at once from the
// driver's calls (no collision handling), with gravity on falls until its collider rests on the solid collider below it (the
// ground, a skin's width under it) and, with OrientToGround, stands upright on it, and reports the velocity of its last
// frame's moves.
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
		Vector3 mTargetGroundNormal = Vector3.up;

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
			transform.position += movement;
			mMovedThisFrame += movement;
		}

		/// Falls at the speed that gravity has built up, no lower than the top of the nearest solid collider below its own, and
		/// comes up onto it if sunk in it (no gravity while it orients to a wall, which it holds on to).
		void Fall()
		{
			Collider body = GetComponent<Collider>();
			if (body == null || mTargetGroundNormal != Vector3.zero && mTargetGroundNormal.y < 0.5f) return;
			Bounds bounds = body.bounds;
			float gap = Mathf.Infinity;
			foreach (RaycastHit hit in Physics.RaycastAll(new Ray(bounds.center, Vector3.down), Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
				if (!hit.collider.transform.IsChildOf(transform)) { gap = hit.distance - bounds.extents.y - SkinWidth; break; }
			mFallSpeed -= Gravity.y * Time.deltaTime;
			State.IsGrounded = gap <= mFallSpeed * Time.deltaTime;
			if (State.IsGrounded) mFallSpeed = 0f;
			if (State.IsGrounded && OrientToGround) transform.rotation = Quaternion.FromToRotation(transform.up, Vector3.up) * transform.rotation;
			float drop = Mathf.Min(gap, mFallSpeed * Time.deltaTime);
			if (Mathf.Abs(drop) > 0.0001f) Apply(Vector3.down * drop); // resting, it stays put
		}

		void LateUpdate()
		{
			if (mImpulse != Vector3.zero)
			{
				Apply(mImpulse * Time.deltaTime);
				mImpulse = Vector3.zero;
			}
			if (IsGravityEnabled) Fall();
			mVelocity = Time.deltaTime > 0f ? mMovedThisFrame / Time.deltaTime : Vector3.zero;
			mMovedThisFrame = Vector3.zero;
			PrevState = State;
		}
	}
}
