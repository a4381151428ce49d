/*
 * Declares one parameterless void method; implementers decide how artifact effects are reapplied.
 */
using UnityEngine;

public interface IArtifactInfluenced
{
    void UpdateArtifactEffect();

}
