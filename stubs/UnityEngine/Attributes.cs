// Stand-in for UnityEngine's script attributes: SerializeField (copied by Instantiate), HideInInspector, RequireComponent (honoured by AddComponent).
using System;

namespace UnityEngine {
	[AttributeUsage (AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {
	}

	[AttributeUsage (AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute {
	}

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		/// <summary>
		/// This takes one type, unlike Unity, which takes up to three.
		/// </summary>
		public Type m_Type0;
		public RequireComponent (Type requiredComponent){ m_Type0 = requiredComponent; }
	}
}
