/*
 * Changes background music when kimo enters its trigger, playing the named track or fading out the
 * current one.
 */
using UnityEngine;

public class MusicTrigger : MonoBehaviour, ITriggerWithKimo
{
    public MusicAction action;
    public enum MusicAction { None, Play, Pause, Stop }
    public string musicName;
    public float fadeDuration;
   
    SoundManager sound;

    private void Awake()
    {
        sound = ServiceLocator.Resolve<SoundManager>();
    }

    public void Action()
    {
        // Only Play and Stop act here; None and Pause leave the music as it is.
        switch (action)
        {
            case MusicAction.Play:
                sound.PlayBGM(musicName, true);
                break;
           
            case MusicAction.Stop:
                sound.StopBGM(fadeDuration);
                break;
        }
    }

    void ITriggerWithKimo.OnTriggerEnter(KimoController kimo, Vector2 sourcePoint)
    {
        Action();
    }

    void ITriggerWithKimo.OnTriggerStay(KimoController kimo, Vector2 sourcePoint)
    {
       
    }

    void ITriggerWithKimo.OnTriggerExit(KimoController kimo)
    {
      
    }
}
