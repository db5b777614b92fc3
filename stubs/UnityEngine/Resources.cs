// Stand-in for UnityEngine's Resources: what the host registered under a path.
namespace UnityEngine {
	public static class Resources {
		public static Object Load (string path){
			Object o;
			Engine.resources.TryGetValue (path, out o);
			return o;
		}
	}
}
