/*
 * Ties a MiniGameControl on the same object to global mini-game events while enabled: OnEnable
 * points the finished event at GameController and the pause and start events at the control, and
 * OnDisable removes them.
 */
using UnityEngine;

[ScriptOrder(100)]
public class MiniGameEvents : MonoBehaviour
{
    private MiniGameControl miniGameControl;
    
    private void OnEnable()
    {
        miniGameControl = GetComponent<MiniGameControl>();
        // With no MiniGameControl nothing is subscribed, and OnDisable removes nothing either.
        if(miniGameControl)
        {
            GlitchDebug.Log("********************************** AddedEvents", "GUI");
            EventController.Instance.OnMiniGameFinished += GameController.Instance.MiniGameEnded;
            EventController.Instance.OnMiniGamePaused += miniGameControl.PauseMiniGame;
            EventController.Instance.OnMiniGameStarted += miniGameControl.StartMiniGame;
        }
    }
    
    private void OnDisable()
    {
        GlitchDebug.Log("********************************** RemovedEvents", "GUI");
        // Removing here what OnEnable added keeps repeated enable and disable cycles from stacking
        // handlers; the IsInstantiated checks skip removal when those controllers no longer exist.
        if(miniGameControl && EventController.IsInstantiated() && GameController.IsInstantiated())
        {
            EventController.Instance.OnMiniGameFinished -= GameController.Instance.MiniGameEnded;
        }
        
        if(miniGameControl && EventController.IsInstantiated())
        {
            EventController.Instance.OnMiniGamePaused -= miniGameControl.PauseMiniGame;
        }
        
        if(miniGameControl && EventController.IsInstantiated())
        {
            EventController.Instance.OnMiniGameStarted -= miniGameControl.StartMiniGame;
        }
    }
}
