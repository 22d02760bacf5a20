/*
 * Holds four audio sources set from outside; ZombieDead plays one of them, and the rest are
 * reached through Instance.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
  public static SoundManager Instance;

  public AudioSource Night;
  public AudioSource HeadShot;
  public AudioSource FootStep;
  public AudioSource ZombieDead_Sound;

  void Awake()
  {
    Instance = this;
  }

  public void ZombieDead()
  {
    ZombieDead_Sound.Play();
  }
}
