// Stand-in for the Spine Unity components (Spine.Unity): SkeletonAnimation and SkeletonGraphic (a UI
// graphic) hold an animation state that runs on the engine's frames; nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity {
	public class SkeletonAnimation : MonoBehaviour {
		public string initialSkinName = "";
		public float timeScale = 1f;
		[NonSerialized] Spine.AnimationState m_State;
		[NonSerialized] Skeleton m_Skeleton;

		public Spine.AnimationState state { get { if (m_State == null) m_State = new Spine.AnimationState(); return m_State; } }
		public Skeleton skeleton { get { if (m_Skeleton == null) m_Skeleton = new Skeleton(); return m_Skeleton; } }

		// A fresh state (a clone must not share its original's), the initial skin, and the setup pose
		// (an unnamed, zero-length entry) on track 0.
		void Awake() {
			m_State = null;
			m_Skeleton = null;
			if (!string.IsNullOrEmpty(initialSkinName)) skeleton.SetSkin(initialSkinName);
			if (state.GetCurrent(0) == null) state.SetAnimation(0, "", false);
		}

		void Update() { state.Update(Time.deltaTime * timeScale); }
	}

	public class SkeletonGraphic : MaskableGraphic {
		public string initialSkinName = "";
		public string startingAnimation = "";
		public bool startingLoop;
		public float timeScale = 1f;
		[NonSerialized] Spine.AnimationState m_State;
		[NonSerialized] Skeleton m_Skeleton;

		public Spine.AnimationState AnimationState { get { if (m_State == null) m_State = new Spine.AnimationState(); return m_State; } }
		public Skeleton Skeleton { get { if (m_Skeleton == null) m_Skeleton = new Skeleton(); return m_Skeleton; } }

		// A fresh state: a clone must not share its original's.
		protected override void Awake() {
			base.Awake();
			m_State = null;
			Initialize(false);
		}

		// Applies the initial skin and puts the starting animation on track 0 (the setup pose when none is named).
		public void Initialize(bool overwrite) {
			if (overwrite || m_State == null) {
				m_State = new Spine.AnimationState();
				m_Skeleton = new Skeleton();
			}
			if (!string.IsNullOrEmpty(initialSkinName)) Skeleton.SetSkin(initialSkinName);
			if (AnimationState.GetCurrent(0) == null || overwrite) AnimationState.SetAnimation(0, startingAnimation, startingLoop);
		}

		public void Update(float deltaTime) { AnimationState.Update(deltaTime * timeScale); }

		void LateUpdate() { Update(Time.deltaTime); }
	}
}
