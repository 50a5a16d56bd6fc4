/*
 * Menu button for one checkpoint, labelled with the name of its parent object; visiting it toggles
 * the whole button on or off.
 */
using TMPro;
using UnityEngine;


public class CheckpointUI : MenuButton
{
    [SerializeField] TMP_Text wpIdText;
    
    GameObject _currentEffect = null;
    
    public string SceneID => transform.parent.name;
    
    protected override void Awake()
    {
        // InitCp runs whether or not the application is playing.
        if (Application.isPlaying)
        {
            base.Awake();
        }
        InitCp();
    }

    void InitCp()
    {
        image.color = image.color.WithA(1);

        // When no text is assigned, the first TMP_Text in the children is used.
        if (wpIdText is null)
        {
            wpIdText = GetComponentInChildren<TMP_Text>();
        }

        wpIdText.text = SceneID;
    }
    
    public void SetVisited(bool value)
    {
        gameObject.SetActive(value);
    }

    public void ShowAsDefault()
    {
    }
}
