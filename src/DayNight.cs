/*
 * Fades the scene between day and night whenever DefenceMode's Night flag changes, once the
 * player's room step reaches 3. Each fade is a 20-step coroutine that stops moving the lights if
 * the flag flips back, then snaps to its end values. The day fade also updates the day counter
 * and, on the master client, ends the game after day 10.
 */
using UnityEngine;
using System.Collections;

public class DayNight : MonoBehaviour 
{
  public static DayNight Instance;
  public GameObject MainLight;
  public GameObject MainCamera;


  void Awake()
  {
    Instance = this;
  }
  void Start()
  {

  }
  void Update()
  {
    if(PlayerController_Z.Instance.Step_InRoom < 3)
    {
      return;
    }
    // Night_Before is synced before the fade starts, so each change triggers one coroutine.
    if(DefenceMode.Instance.Night != DefenceMode.Instance.Night_Before)
    {
      DefenceMode.Instance.Night_Before = DefenceMode.Instance.Night;
      if(DefenceMode.Instance.Night)
      {
        StartCoroutine(Do_Night());
      }
      else
      {
        StartCoroutine(Do_Day());
      }
    }
  }
  public IEnumerator Do_Night()
  {
    // The warning and sound play only at step 3 exactly; at later steps the fade runs silently.
    if(PlayerController_Z.Instance.Step_InRoom == 3)
    {
      UI_HUDCombat.Instance.Do_CenterMassage_Normal("Night is Coming.. Zombie will be stronger",
                                        5, Color.red);
      SoundManager.Instance.Night.Play();
    }

    // Twenty steps of 0.05 every 0.15 seconds lower the intensities by 1.0 over about 3 seconds;
    // if day returns midway, the remaining iterations skip without waiting.
    for(int i = 0; i < 20; i++)
    {
      
      if(DefenceMode.Instance.Night)
      {
        MainLight.GetComponent<Light>().intensity -= 0.05f;
        RenderSettings.ambientIntensity -= 0.05f;
        RenderSettings.reflectionIntensity -= 0.05f;
        yield return new WaitForSeconds(0.15f);
      }
    }
    // Snapping to exact values removes float drift from the repeated subtraction, and it is
    // skipped if night has already ended.
    if(DefenceMode.Instance.Night)
    {
      MainLight.GetComponent<Light>().intensity = 0.0f;
      RenderSettings.ambientIntensity = 0f;
      RenderSettings.reflectionIntensity = 0f;
      MainCamera.GetComponent<Camera>().farClipPlane = 30f;
      PlayerController_Z.Instance.PointLight_Weapon.SetActive(true);
      PlayerController_Z.Instance.PointLight_Character.SetActive(true);
    }
  }
  public IEnumerator Do_Day()
  {
    if(PlayerController_Z.Instance.Step_InRoom == 3)
    {
      UI_HUDCombat.Instance.Do_CenterMassage_Normal("The Sun is Raising..", 5, Color.white);
    }
    if(!DefenceMode.Instance.Night)
    {
      MainCamera.GetComponent<Camera>().farClipPlane = 1000f;
    }
    for(int i = 0; i < 20; i++)
    {
      if(!DefenceMode.Instance.Night)
      {
        MainLight.GetComponent<Light>().intensity += 0.05f;
        RenderSettings.ambientIntensity += 0.05f;
        RenderSettings.reflectionIntensity += 0.05f;
        yield return new WaitForSeconds(0.15f);
      }
    }
    DefenceMode.Instance.Dayz_T.text = string.Format("{0}", DefenceMode.Instance.dayz);
    // For example, on day 11 the master client sends GameClear to every client.
    if(DefenceMode.Instance.dayz > 10 && Room_Property.Instance.isMaster)
    {
      DefenceMode.Instance.PV.RPC("GameClear", PhotonTargets.All);
    }

    if(!DefenceMode.Instance.Night)
    {
      MainLight.GetComponent<Light>().intensity = 1.0f;
      RenderSettings.ambientIntensity = 1f;
      RenderSettings.reflectionIntensity = 1f;
      PlayerController_Z.Instance.PointLight_Weapon.SetActive(false);
      PlayerController_Z.Instance.PointLight_Character.SetActive(false);
    }

  }
}
