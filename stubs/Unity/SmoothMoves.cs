// Stand-in for SmoothMoves (2D skeletal animation): BoneAnimation runs named clips on the frame clock and fires their
// user triggers (the key-frame events the game's actors react to); meshes and textures are art, kept, not drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves {
	public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);

	public class UserTriggerEvent {
		public string tag;
		public string animationName;
	}

	// The state of one clip; it also holds the clip's length, loop flag and triggers (sorted by time).
	public class AnimationStateSM {
		public string name { get; private set; }
		public float speed { get; set; } = 1f;
		internal float length;
		internal bool loop;
		internal float[] times;
		internal string[] tags;

		internal AnimationStateSM(string name) {
			this.name = name;
		}
	}

	public class Sprite : MonoBehaviour {
		public Color color { get; private set; } = Color.white;

		public void SetColor(Color color) {
			this.color = color;
		}
	}

	public class BoneAnimation : MonoBehaviour {
		public bool updateColors;
		public Color meshColor { get; private set; } = Color.white;
		// "atlas/texture" -> "atlas/texture" swaps in force
		public readonly Dictionary<string, string> swappedTextures = new Dictionary<string, string>();

		readonly List<AnimationStateSM> m_clips = new List<AnimationStateSM>();
		readonly Dictionary<string, Transform> m_bones = new Dictionary<string, Transform>();
		UserTriggerDelegate m_triggerDelegates;
		AnimationStateSM m_current;
		float m_time;
		int m_nextTrigger;
		int m_playCount;

		// Setup for the prefab builders: a clip of `length` seconds; triggerTimesAndTags alternate a time in seconds
		// from the clip's start and the tag fired then, e.g. AddClip("attack0", 0.8f, false, 0.4f, "StartAttack", 0.8f, "EndAttack").
		public void AddClip(string name, float length, bool loop, params object[] triggerTimesAndTags) {
			AnimationStateSM clip = new AnimationStateSM(name);
			clip.length = length;
			clip.loop = loop;
			int n = triggerTimesAndTags.Length / 2;
			clip.times = new float[n];
			clip.tags = new string[n];
			for (int i = 0; i < n; i++) {
				float time = Convert.ToSingle(triggerTimesAndTags[i * 2]);
				int j = i;
				for (; j > 0 && clip.times[j - 1] > time; j--) {
					clip.times[j] = clip.times[j - 1];
					clip.tags[j] = clip.tags[j - 1];
				}
				clip.times[j] = time;
				clip.tags[j] = (string)triggerTimesAndTags[i * 2 + 1];
			}
			m_clips.Add(clip);
		}

		public AnimationStateSM this[string animationName] {
			get { return m_clips.Find(c => c.name == animationName); }
		}

		public AnimationStateSM this[int clipIndex] {
			get { return m_clips[clipIndex]; }
		}

		public int GetClipCount() {
			return m_clips.Count;
		}

		public void RegisterUserTriggerDelegate(UserTriggerDelegate triggerDelegate) {
			m_triggerDelegates += triggerDelegate;
		}

		public void Play(string animationName) {
			AnimationStateSM clip = this[animationName];
			if (clip == null)
				return;
			m_current = clip;
			m_time = 0f;
			m_nextTrigger = 0;
			m_playCount++;
		}

		// A blend is layered over the running clip, which goes on (and keeps its triggers); with none running it plays.
		public void Blend(string animationName) {
			if (m_current == null)
				Play(animationName);
		}

		public void Stop() {
			m_current = null;
			m_playCount++;
		}

		public void Stop(string animationName) {
			if (m_current != null && m_current.name == animationName)
				Stop();
		}

		// Runs after every script's Update, as Unity's animations do, so the state a trigger sets reaches the owner's OnGUI draw.
		void LateUpdate() {
			AnimationStateSM clip = m_current;
			if (clip == null)
				return;
			int playCount = m_playCount;
			m_time += Time.deltaTime * clip.speed;
			while (true) {
				// at the clip's end every trigger left fires
				while (m_nextTrigger < clip.times.Length && (clip.times[m_nextTrigger] <= m_time || m_time >= clip.length)) {
					UserTriggerEvent e = new UserTriggerEvent { tag = clip.tags[m_nextTrigger], animationName = clip.name };
					m_nextTrigger++;
					if (m_triggerDelegates != null)
						m_triggerDelegates(e);
					// a handler may have changed the clip, or deactivated or destroyed the object
					if (playCount != m_playCount || this == null || !gameObject.activeSelf)
						return;
				}
				if (m_time < clip.length)
					return;
				if (!clip.loop || clip.length <= 0f) {
					m_current = null;
					return;
				}
				m_time -= clip.length;
				m_nextTrigger = 0;
			}
		}

		// A child transform named boneName; made as a child object on first request if the prefab has none.
		public Transform GetBoneTransform(string boneName) {
			Transform bone;
			if (m_bones.TryGetValue(boneName, out bone) && bone != null)
				return bone;
			bone = null;
			foreach (Transform t in GetComponentsInChildren<Transform>()) {
				if (t != transform && t.name == boneName) {
					bone = t;
					break;
				}
			}
			if (bone == null) {
				bone = new GameObject(boneName).transform;
				bone.parent = transform;
				bone.localPosition = Vector3.zero;
			}
			m_bones[boneName] = bone;
			return bone;
		}

		public void SetMeshColor(Color meshColor) {
			this.meshColor = meshColor;
		}

		public void SwapTexture(string originalTextureAtlasName, string originalTextureName, string newTextureAtlasName, string newTextureName) {
			swappedTextures[originalTextureAtlasName + "/" + originalTextureName] = newTextureAtlasName + "/" + newTextureName;
		}

		public void RestoreTextures() {
			swappedTextures.Clear();
		}
	}
}
