/*
 * Shows an options panel that pauses the game by setting Time.timeScale to 0 in Start and restores
 * the saved scale when it closes. Closing returns to play, or goes to the main scene after
 * clearing the score and the continue flag.
 */
using UnityEngine;

public class Option : MonoBehaviour
{
    [HideInInspector]
    public GameObject overlay;
    
    private Transform thisTr;
    private float timeScale;

    // Use this for initialization
    void Awake()
    {
        thisTr = transform;
    }

    void Start()
    {
        timeScale = Time.timeScale;
        Time.timeScale = 0;
    }

    void CloseOption()
    {
        CloseOverlay();
        PrefabControl.RemoveObject(gameObject);
        Time.timeScale = timeScale;
    }

    void CloseOverlay()
    {
        if (overlay != null)
        {
            PrefabControl.RemoveObject(overlay);
        }
    }

    public void OnClickCloseButton()
    {
        CloseOption();
    }

    public void OnClickLobbyButton()
    {
        CloseOption();
        DataControl.Score = 0;
        DataControl.IsContinue = false;

        SceneControl.MoveMainScene(thisTr.parent);
    }
}
