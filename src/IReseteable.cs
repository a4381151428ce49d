/*
 * If an implementer is a MonoBehaviour, Unity's editor also invokes this Reset.
 */
using UnityEngine;

public interface IReseteable
{
    void Reset();
}
