/*
 * Abstract ScriptableObject base with empty overridable OnEnable and OnDisable hooks.
 */
using UnityEngine;

public abstract class ScriptableObjectBase : ScriptableObject
{
    protected virtual void OnDisable()
    {
    }

    protected virtual void OnEnable()
    {
    }
}
