/*
 * Serializable clip-and-volume pairs; the fade variant adds fade-in and fade-out durations and a
 * flag to start at random and loop.
 */
using System;
using UnityEngine;
using Assets.Code.BuildTools;

namespace Assets.Code.Utils {
  [Serializable] public struct Audio {
    public AudioClip clip;
    public float volume;
  }

  [Serializable] public struct AudioWithFade {
    public AudioClip clip;
    public float volume, fadeInDuration, fadeOutDuration;
    public bool startAtRandomAndLoop;
  }
}
