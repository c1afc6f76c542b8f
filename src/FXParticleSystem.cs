/*
 * Adapts a serialized ParticleSystem to FXWrapper by playing it on Activate and stopping it on
 * Deactivate.
 */
using UnityEngine;

public class FXParticleSystem : FXWrapper
{
    // Fields
    [SerializeField] private ParticleSystem _particleSystem;

    // Methods
    public override void Activate() => _particleSystem.Play();

    public override void Deactivate() => _particleSystem.Stop();
}
