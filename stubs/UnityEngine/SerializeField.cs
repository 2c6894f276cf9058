// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {
	}
}
