/*
 * Plays the assigned particle system; does nothing when none is set.
 */
using UnityEngine;

public class FXParticle : MonoBehaviour 
{
  public ParticleSystem FXparticlesystem;

  private void FXParticleInit()
  {
    if (FXparticlesystem == null)
    return;

    FXparticlesystem.Play();
  }
}
