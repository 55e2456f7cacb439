// Stand-in for Unity's Animator (Unity is not available here): the members the game calls. It
// keeps its parameters and the state set by Play; no clip is played.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorCullingMode { AlwaysAnimate, BasedOnRenderers }

	public struct AnimatorStateInfo
	{
		public int nameHash;
		public float normalizedTime;
	}

	public struct AnimatorTransitionInfo
	{
		public int nameHash;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();

		public RuntimeAnimatorController runtimeAnimatorController;
		public Avatar avatar;
		public AnimatorCullingMode cullingMode;
		public float speed = 1;

		/// <summary>Unity hashes the name; a string hash that is the same in every run does here.</summary>
		public static int StringToHash(string name)
		{
			unchecked
			{
				int hash = (int)2166136261;
				foreach (char c in name)
					hash = (hash ^ c) * 16777619;
				return hash;
			}
		}

		public bool GetBool(int id)
		{
			object value;
			return parameters.TryGetValue(id, out value) && value is bool && (bool)value;
		}

		public void SetBool(int id, bool value) { parameters[id] = value; }
		public void SetFloat(int id, float value) { parameters[id] = value; }
		public void SetInteger(int id, int value) { parameters[id] = value; }

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0)
		{
			states[layer < 0 ? 0 : layer] = new AnimatorStateInfo { nameHash = stateNameHash, normalizedTime = normalizedTime };
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo state;
			states.TryGetValue(layerIndex, out state);
			return state;
		}

		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
	}
}
