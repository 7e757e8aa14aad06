// Stand-in for ootii's Actor Controller (com.ootii.Actors): ActorController moves and rotates its transform at once from the
// driver's calls (no ground, gravity or collision handling), and reports the velocity of its last frame's moves.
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
		public bool OrientToGround;
		public float OrientToGroundSpeed = 1f;
		public bool ForceGrounding = true;
		public bool InvertRotationOrder;
		public bool FreezePositionX, FreezePositionY, FreezePositionZ;
		public bool FreezeRotationX, FreezeRotationY, FreezeRotationZ;
		public ControllerState State = new ControllerState { IsGrounded = true };
		public ControllerState PrevState = new ControllerState { IsGrounded = true };

		Vector3 mVelocity;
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

		void LateUpdate()
		{
			if (mImpulse != Vector3.zero)
			{
				Apply(mImpulse * Time.deltaTime);
				mImpulse = Vector3.zero;
			}
			mVelocity = Time.deltaTime > 0f ? mMovedThisFrame / Time.deltaTime : Vector3.zero;
			mMovedThisFrame = Vector3.zero;
			PrevState = State;
		}
	}
}
