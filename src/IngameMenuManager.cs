/*
 * Shows and hides the in-game menu by switching its CanvasGroup's alpha, interactivity and raycast
 * blocking. SetActive ignores requests during level transitions, runs the switch on the singleton
 * and broadcasts full-screen menu opened or closed events. The static Active mirrors the latest
 * requested state. Start hides the menu and fires onClose once, and OpenMap opens mapMenu only if
 * one is assigned.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[RequireComponent(typeof(CanvasGroup))]
public class IngameMenuManager : Singleton<IngameMenuManager>
{
    private CanvasGroup _canvasGroup;

    public UnityEvent onOpen;
    public UnityEvent onClose;

    public UIMenu mapMenu;
    public GameObject abandonButton;

    public static bool Active { get; private set; }

    /// <summary>
    /// These accessors read through Instance, so they need the singleton to exist.
    /// </summary>
    public static UnityEvent OnOpen => Instance.onOpen;
    public static UnityEvent OnClose => Instance.onClose;
    
    public static void SetActive(bool active)
    {
        if (LevelManager.IsTransitioning)
            return;
        
        // The coroutine's body runs up to its first yield inside this call, so the state has
        // already changed by the time the events are broadcast.
        Instance.StartCoroutine(Instance.SetActiveInternal(active));
        if (active)
            EventCenter.Invoke<FullScreenMenuOpenedEvent>();
        else
            EventCenter.Invoke<FullScreenMenuClosedEvent>();
    }
    
    public static void SetAbandonButtonActive(bool active)
    {
        Instance.abandonButton.SetActive(active);
    }
    
    public static void OpenMap()
    {
        if (LevelManager.IsTransitioning)
            return;
        
        if (Instance.mapMenu)
            Instance.mapMenu.Open();
    }
    
    private IEnumerator SetActiveInternal(bool active)
    {
        Active = active;
        if (active) 
            onOpen.Invoke();
        else
        {
            // Clearing the selection on close leaves no button in the hidden menu focused.
            EventSystem.current.SetSelectedGameObject(null);
            onClose.Invoke();
        }
        
        _canvasGroup.alpha = active ? 1 : 0;
        _canvasGroup.interactable = active;
        _canvasGroup.blocksRaycasts = active;

        StopAllCoroutines();
        // The bottom-left controls display is held off while the menu is open.
        IngameControlsDisplay.CanBotLeftBeShown = !active;

        yield return null;
    }

    private void Awake()
    {
        Active = false;
    }

    private void Start()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        onClose?.Invoke();
        EventSystem.current.SetSelectedGameObject(null);
        _canvasGroup.alpha = 0;
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
    }

    private void OnDestroy()
    {
        // When destroyed, the bottom-left display is allowed again through the silent setter.
        IngameControlsDisplay.CanBotLeftBeShownSilent = true;
    }
}
