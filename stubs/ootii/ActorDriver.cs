// Stand-in for ootii's Actor Controller (com.ootii.Actors): ActorDriver, the base of a driver. Awake finds the ActorController and the
// input source (on InputSourceOwner, else on this object); Update moves and turns by the input at the driver's speeds.
using UnityEngine;
using com.ootii.Input;

namespace com.ootii.Actors
{
	public class ActorDriver : MonoBehaviour
	{
		public bool _IsEnabled = true;
		public GameObject _InputSourceOwner;
		public float _MovementSpeed = 3f;
		public float _RotationSpeed = 180f;
		public float _JumpForce = 10f;

		protected ActorController mActorController;
		protected IInputSource mInputSource;
		protected float mDegreesPer60FPSTick = 1f;

		public bool IsEnabled { get { return _IsEnabled; } set { _IsEnabled = value; } }
		public float MovementSpeed { get { return _MovementSpeed; } set { _MovementSpeed = value; } }
		public float RotationSpeed { get { return _RotationSpeed; } set { _RotationSpeed = value; mDegreesPer60FPSTick = value / 60f; } }

		protected virtual void Awake()
		{
			mActorController = GetComponent<ActorController>();
			GameObject owner = _InputSourceOwner != null ? _InputSourceOwner : gameObject;
			mInputSource = owner.GetComponent<IInputSource>();
			mDegreesPer60FPSTick = _RotationSpeed / 60f;
		}

		protected virtual void Update()
		{
			if (!_IsEnabled || mActorController == null || mInputSource == null || !mInputSource.IsEnabled) return;
			mActorController.Rotate(Quaternion.Euler(0f, mInputSource.MovementX * mDegreesPer60FPSTick, 0f));
			mActorController.RelativeMove(Vector3.forward * mInputSource.MovementY * _MovementSpeed * Time.deltaTime);
		}
	}
}
