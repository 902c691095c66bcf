using UnityEngine;

namespace Mirevik.Utilities
{
	public abstract class ScriptableObjectInstance
	{
		protected ScriptableObjectInstance()
		{

		}

		/// <summary>
		/// Start by initializing in your ScriptableObject class
		/// </summary>
		/// <param name="_instance">The local copy of the ScriptableObject</param>
		/// <param name="instanceName">The name of the ScriptableObject in your resources folder</param>
		/// <param name="subFolderName"> The subfolder within your resources folder</param>
		public static void InitSOInstance<T>(out T _instance, string instanceName, string subFolderName = null) where T : ScriptableObject
		{
			// Resources.Load returns null when nothing matches, so _instance can be null without
			// reaching the catch.
			try
			{
				if (!string.IsNullOrEmpty(subFolderName))
				{
					// The path is relative to a Resources folder, uses '/' and has no file
					// extension.
					_instance = (T)Resources.Load(subFolderName + "/" + instanceName, typeof(T));
				}
				else
				{
					_instance = (T)Resources.Load(instanceName, typeof(T));
				}
			}
			catch (System.Exception e)
			{
				Debug.Log("Error getting Scriptable  Object in InitAPI: " + e.Message);
				_instance = null;
			}
		}
	}
}
