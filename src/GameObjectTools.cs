/*
 * Searches an object and then, depth first, its children for a component of the given type,
 * returning the first found or null.
 */
using UnityEngine;

public static class GameObjectTools
{

	public static TType GetComponentInChildren<TType>(GameObject objRoot) where TType : Component
	{
		TType component = objRoot.GetComponent< TType >();
		if (null == component)
		{
			Transform parent = objRoot.transform;
			int childCount = parent.childCount;
        
			for (int i = 0; i < childCount; ++i)
			{
				component = GetComponentInChildren< TType >(parent.GetChild(i).gameObject);
				if (null != component)
				{
					break;
				}
			}
    	}
		return component;
	}

}
