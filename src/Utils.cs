using UnityEngine;

public static class Utils
{
    /// <summary>
    /// The first transform named name among all the descendants of parent, depth-first, or null.
    /// </summary>
    public static Transform findChildRecursive(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name) return child;
            Transform found = findChildRecursive(child, name);
            if (found != null) return found;
        }
        return null;
    }
}
