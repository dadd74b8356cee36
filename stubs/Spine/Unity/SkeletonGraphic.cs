// Stand-in for spine-unity: SkeletonGraphic, the UI (canvas) Spine component. On Awake it makes its
// Skeleton and AnimationState from its SkeletonDataAsset (a placeholder asset when none is set),
// with the initial skin and the starting animation; then every Update moves the state by
// Time.deltaTime times timeScale and poses the skeleton. Nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity {
	public class SkeletonGraphic : MaskableGraphic {
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;
		public string startingAnimation;
		public bool startingLoop;
		public float timeScale = 1f;

		[NonSerialized] protected Skeleton skeleton;
		[NonSerialized] protected AnimationState state;

		public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }
		public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
		public SkeletonData SkeletonData { get { Initialize(false); return skeleton == null ? null : skeleton.Data; } }
		public AnimationState AnimationState { get { Initialize(false); return state; } }

		/// <summary>True once the skeleton and the animation state are made.</summary>
		public bool IsValid { get { return skeleton != null; } }

		protected override void Awake () {
			base.Awake();
			Initialize(false);
		}

		/// <summary>Makes the skeleton and the animation state, with the initial skin and the
		/// starting animation; again from scratch when overwrite is set.</summary>
		public void Initialize (bool overwrite) {
			if (IsValid && !overwrite) return;
			skeleton = null;
			state = null;
			if (skeletonDataAsset == null) skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			SkeletonData skeletonData = skeletonDataAsset.GetSkeletonData(false);
			if (skeletonData == null) return;
			Skeleton made = new Skeleton(skeletonData);
			if (!string.IsNullOrEmpty(initialSkinName)) made.SetSkin(initialSkinName);
			state = new AnimationState(skeletonDataAsset.GetAnimationStateData());
			skeleton = made;
			if (!string.IsNullOrEmpty(startingAnimation)) {
				Animation animation = skeletonData.FindAnimation(startingAnimation);
				if (animation != null) {
					state.SetAnimation(0, animation, startingLoop);
					Update(0);
				}
			}
		}

		public virtual void Update () {
			Update(Time.deltaTime);
		}

		public virtual void Update (float deltaTime) {
			if (!IsValid) return;
			state.Update(deltaTime * timeScale);
			state.Apply(skeleton);
		}

		/// <summary>The mesh would be rebuilt from the pose here; nothing is drawn.</summary>
		public virtual void LateUpdate () {
		}
	}
}
