// Stand-in for spine-unity: SkeletonAnimation, the world-space Spine component. On Awake it makes
// its Skeleton and AnimationState from its SkeletonDataAsset (a placeholder asset when none is
// set), then every Update moves the state by Time.deltaTime times timeScale and poses the
// skeleton. Nothing is drawn. As the game's build of it does, it can switch itself on and off as it
// becomes visible or not (the engine's OnBecameVisible/OnBecameInvisible), unless a script that
// switches it itself turns that check off.
using System;
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonAnimation : MonoBehaviour {
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;
		[SerializeField] protected string _animationName;
		public bool loop;
		public float timeScale = 1;

		[NonSerialized] public Skeleton skeleton;
		[NonSerialized] public AnimationState state;
		[NonSerialized] protected bool valid;
		[NonSerialized] bool autoCheckEnable = true;

		public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }
		public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
		public AnimationState AnimationState { get { Initialize(false); return state; } }

		/// <summary>The animation on track 0. Setting it plays that animation with the loop setting,
		/// unless it is already playing with that setting; null or empty clears track 0.</summary>
		public string AnimationName {
			get {
				if (!valid) return _animationName;
				TrackEntry entry = state.GetCurrent(0);
				return entry == null ? null : entry.Animation.Name;
			}
			set {
				if (_animationName == value && valid) {
					TrackEntry current = state.GetCurrent(0);
					if (current != null && current.loop == loop) return;
				}
				_animationName = value;
				if (!valid) return;
				if (string.IsNullOrEmpty(value)) {
					state.ClearTrack(0);
				} else {
					Animation animation = skeleton.Data.FindAnimation(value);
					if (animation != null) state.SetAnimation(0, animation, loop);
				}
			}
		}

		/// <summary>Whether the component switches itself with its visibility.</summary>
		public void CheckEnable (bool check) {
			autoCheckEnable = check;
		}

		public void CloseAutoCheck () {
			CheckEnable(false);
		}

		void OnBecameVisible () {
			if (autoCheckEnable) enabled = true;
		}

		void OnBecameInvisible () {
			if (autoCheckEnable) enabled = false;
		}

		public virtual void Awake () {
			Initialize(false);
		}

		/// <summary>Makes the skeleton and the animation state, with the initial skin and the
		/// starting animation; again from scratch when overwrite is set.</summary>
		public virtual void Initialize (bool overwrite) {
			if (valid && !overwrite) return;
			valid = false;
			skeleton = null;
			state = null;
			if (skeletonDataAsset == null) skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			SkeletonData skeletonData = skeletonDataAsset.GetSkeletonData(false);
			if (skeletonData == null) return;
			skeleton = new Skeleton(skeletonData);
			if (!string.IsNullOrEmpty(initialSkinName)) skeleton.SetSkin(initialSkinName);
			state = new AnimationState(skeletonDataAsset.GetAnimationStateData());
			valid = true;
			if (!string.IsNullOrEmpty(_animationName)) {
				Animation animation = skeletonData.FindAnimation(_animationName);
				if (animation != null) {
					state.SetAnimation(0, animation, loop);
					Update(0);
				}
			}
		}

		public virtual void Update () {
			Update(Time.deltaTime);
		}

		public virtual void Update (float deltaTime) {
			if (!valid) return;
			state.Update(deltaTime * timeScale);
			state.Apply(skeleton);
		}

		/// <summary>The mesh would be rebuilt from the pose here; nothing is drawn.</summary>
		public virtual void LateUpdate () {
		}
	}
}
