using UnityEngine;

public static class Hierarchy
{
    /// <summary>
    /// The T on the GameObject tagged with T's type name.
    /// </summary>
    public static T GetComponentWithTag<T>()
    {
        return GameObject.FindWithTag(typeof(T).Name).GetComponent<T>();
    }
}
