/*
 * Pans a map of room UIs inside a scroll view with analog input, showing only the rooms, map
 * chunks, trials and icons that the current player profile has reached. On enable it hides
 * unvisited rooms and centres the player mark, and LoadMap rebuilds player-placed markers and goal
 * arrows from saved data. Update then toggles markers, points edge arrows at offscreen goal icons
 * and scrolls with acceleration. It also refreshes the region name under the crosshair on a timer
 * and picks a nearby checkpoint. Checkpoint selection goes through the static SelectionUI and the
 * EventSystem, and runs only when the "CPTeleport" skill is unlocked.
 */
using System.Collections.Generic;
using System.Linq;
using Coffee.UISoftMask;
using Zalvavia;
using Zalvavia.Input;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class MapScrollHandler : Singleton<MapScrollHandler>
{
    [SerializeField] private RectTransform content;

    [SerializeField] private RectTransform viewport;

    /// <summary>
    /// Index i pairs with _instancedGoalArrows[i], because LoadMap adds to both lists in the same
    /// step, and Update relies on that pairing.
    /// </summary>
    private readonly List<RectTransform> _activeGoalMarks = new List<RectTransform>();
    [SerializeField] private GameObject currentCPfx;
    [SerializeField] private GameObject travelTooltip;
    [SerializeField] private GameObject crucibleIcon;
    [SerializeField] private TMP_Text crucibleWave;
    [SerializeField] private RectTransform goalArrowPrefab;

    [SerializeField] private RectTransform playerMark;

    /// <summary>
    /// Each name must read "Icon_&lt;id&gt;.&lt;number&gt;"; LoadMap shows an icon only when the
    /// profile's mapIconPositions maps its id to that number.
    /// </summary>
    [SerializeField] private RectTransform[] otherMarks;

    /// <summary>
    /// Placed markers are inserted as the sibling right after this transform, which fixes their
    /// draw order among content's children.
    /// </summary>
    [SerializeField] private RectTransform markerChildIndex;
    [SerializeField] private GameObject marker1Prefab;
    [SerializeField] private GameObject marker2Prefab;

    /// <summary>
    /// Relies on room UIs under content being named with the lowercased scene ID; the found
    /// Transform converts to true when such a child exists.
    /// </summary>
    public static bool MapExistsForActiveScene =>
        Instance.content.Find(LevelManager.ActiveSceneID.ToLowerInvariant());

    /// <summary>
    /// Markers the player placed, keyed in the profile by their anchored position; OnMarkerPressed
    /// caps them at 30.
    /// </summary>
    private readonly List<RectTransform> _instancedMarkers = new List<RectTransform>();

    [SerializeField] private AnimatedGraphicDisplay crosshair;
    [SerializeField] private TMP_Text regionNameField;
    [SerializeField] private CanvasGroup regionNameGroup;

    [SerializeField] private float scrollAccelModifier=1;
    [SerializeField] private float scrollTotalModified=1;

    /// <summary>
    /// Negative start values mean no scroll has happened yet; Update treats _timeMoveBegan &lt;= 0
    /// as the start of a new scroll.
    /// </summary>
    private float _timeMoveBegan = -100;
    private float _timeLastMoved = -100;

    private readonly List<RectTransform> _instancedGoalArrows = new List<RectTransform>();
    
    private Transform[] _allRoomUIs;
    private RectTransform _curRoomUI;

    private readonly List<CheckpointUI> _allCPUIs = new List<CheckpointUI>();
    private CheckpointUI _lastClosestCP;

    private const float _scrollSpeed = 80;
    private const float _scrollSpeedMaxMulti = 4.4f;
    private const float _selectionDetectDistance = 16;
    private const float _playerProximityIgnore = 16;
    /// <summary>
    /// Until a fresh horizontal or vertical press trigger arrives after enabling, Update returns
    /// before scrolling, so analog input already present when the map opens does not pan it.
    /// </summary>
    private bool _shouldIgnoreScrollInput = false;

    private Color _completeColor = new Color(0.05f, 0.80f, 0.20f, 1f);
    private Color _incompleteColor = new Color(0.20f, 0.20f, 0.20f, 1f);

    /// <summary>
    /// Stays false until the first scroll, so CanSelectCP offers no checkpoint while the map is
    /// still centred on the player.
    /// </summary>
    private bool _movedMapAtAll = false;
    private float _regionFieldUpdateInterval = 0.15f;
    private float _regionSearchRadius = 8;
    private float _regionFieldTimeSinceUpdate = 0;


    private void Awake()
    {
        // Caches every direct child of content as a room, and collects CheckpointUI components
        // from the rooms' direct children only; deeper descendants are not searched.
        _allRoomUIs = new Transform[content.childCount];
        for (int i = 0; i < content.childCount; i++)
        {
            _allRoomUIs[i] = content.GetChild(i);
            for (int j = 0; j < _allRoomUIs[i].childCount; j++)
            {
                CheckpointUI checkpoint = _allRoomUIs[i].GetChild(j).GetComponent<CheckpointUI>();
                if (checkpoint)
                {
                    _allCPUIs.Add(checkpoint);
                }
            }
        }
    }

    private void OnEnable()
    {
        // Consuming pending triggers stops a press made before the map opened from scrolling it or
        // placing a marker on the first Update.
        InputProvider.Horizontal.ConsumePressedTrigger();
        InputProvider.Vertical.ConsumePressedTrigger();
        InputProvider.Skill1.ConsumePressedTrigger();
        InputProvider.PrimaryAttack.ConsumePressedTrigger();
        
        _shouldIgnoreScrollInput = true;
        _movedMapAtAll = false;
        _lastClosestCP = null;
        travelTooltip.SetActive(false);
        crosshair.Hide(0f, 0f);

        // A room is shown only when visitedScenes contains the child's name.
        foreach (Transform roomUI in _allRoomUIs)
        {
            if (roomUI == playerMark) continue;

            roomUI.gameObject.SetActive(PlayerProfile.Current.visitedScenes.Contains(roomUI.name));
            
        }
        
        _curRoomUI = content.Find(LevelManager.ActiveSceneID.ToLowerInvariant()) as RectTransform;

        // With no room for the active scene, everything below is skipped: no centring, no rebuild
        // of markers and icons, and no region name.
        if (!_curRoomUI) return;
        
        // Shifts content by the gap between the player mark and a point 10 units above the
        // viewport centre. Example: viewport at (0,0) and mark at (50,-30) give a shift of
        // (-50,40), which leaves the mark at (0,10).
        Vector3 curRoomUIPos = playerMark.transform.position;
        Vector3 diffToViewport = viewport.position.PlusY(10) - curRoomUIPos;

        content.transform.position += diffToViewport;
        
        currentCPfx.SetActive(false);

        if(SkillTree.IsUnlocked("CPTeleport")) UpdateSelectedCP();

        LoadMap();

        // Sets the region name at once instead of waiting for the first 0.15 s interval in Update.
        UpdateRegionField();
        _regionFieldTimeSinceUpdate = 0;
    }

    private void LoadMap()
    {
        // Destroy takes effect only at the end of the frame, so each old arrow and marker is
        // detached first; that takes it out of the hierarchy before the rebuild.
        _activeGoalMarks.Clear();
        foreach (RectTransform t in _instancedGoalArrows)
        {
            t.SetParent(null);
            Destroy(t.gameObject);
        }
        _instancedGoalArrows.Clear();
        
        foreach (RectTransform t in _instancedMarkers)
        {
            t.SetParent(null);
            Destroy(t.gameObject);
        }
        _instancedMarkers.Clear();

        foreach (KeyValuePair<Vector2, int> pair in PlayerProfile.Current.mapMarkers)
        {
            InstantiateMarker(pair.Key, pair.Value);
        }

        foreach (RectTransform t in otherMarks)
        {
            // Example: "Icon_abc.2" gives id "abc" and is shown when mapIconPositions["abc"] is 2.
            // The number is parsed only after the key is found, and a name without an integer
            // after the dot throws at that point.
            string markerId = t.name.Split('.')[0].Replace("Icon_", null);
            
            if (PlayerProfile.Current.mapIconPositions.ContainsKey(markerId) && PlayerProfile.Current.mapIconPositions[markerId] == int.Parse(t.name.Split('.')[1]))
            {
                t.gameObject.SetActive(true);
                _activeGoalMarks.Add(t);

                // Each arrow starts inactive under transform.parent.parent; Update places it and
                // shows it while its icon is offscreen.
                RectTransform arrow = Instantiate(goalArrowPrefab, transform.parent.parent);
                arrow.gameObject.SetActive(false);
                _instancedGoalArrows.Add(arrow);
                
                // The icon is copied into the arrow with maskable off, so masks above the arrow do
                // not clip it.
                RectTransform arrowIcon = Instantiate(t, arrow.GetChild(0));
                arrowIcon.transform.localPosition = Vector3.down * 10;
                arrowIcon.GetComponent<Image>().maskable = false;
            }
            else
            {
                t.gameObject.SetActive(false);
            }
        }
        
        crucibleIcon.SetActive(PlayerProfile.HasWorldFlag("cataarena2.t" + 1));
        if (PlayerProfile.Current.crucibleIdAndWaveSetsReached.Count > 0)
        {
            // Shows the first crucibleIdAndWaveSetsReached entry minus one, or "0" when the list
            // is empty.
            crucibleWave.text = (PlayerProfile.Current.crucibleIdAndWaveSetsReached[0] - 1).ToString();
        }
        else
        {
            crucibleWave.text = "0";
        }
        
        // Classifies each room child by name prefix. "trial" is tested before "d", and any other
        // child counts as a map chunk only if it has a MaskingShape.
        foreach (Transform roomUI in _allRoomUIs)
        {
            for (int i = 0; i < roomUI.childCount; i++)
            {
                RectTransform childTransform = (RectTransform)roomUI.GetChild(i);
                if (childTransform.name.StartsWith("trial"))
                {
                    // Example: child "trial2" in room "abc" is shown when world flag "abc.t2" is
                    // set. Each of its children j stands for battle j, and the Image on that
                    // child's first child turns _completeColor when combatTrialsCompleted holds
                    // scene "abc", group 2, battle j. A non-integer suffix throws.
                    int val = int.Parse(childTransform.name.Replace("trial",string.Empty));
                    childTransform.gameObject.SetActive(PlayerProfile.HasWorldFlag(roomUI.name + ".t" + val));
                    for (int j = 0; j < childTransform.childCount; j++)
                    {
                        Component c = childTransform.GetChild(j);
                        c.gameObject.SetActive(true);
                        bool completed = PlayerProfile.Current.combatTrialsCompleted.Exists(x => x.sceneID == roomUI.name && x.trialGroupID == val && x.battleID == j);
                        Image img = c.transform.GetChild(0).GetComponent<Image>();
                        if (img)
                        {
                            img.color = completed ? _completeColor : _incompleteColor;
                        }
                    }
                }
                else if (childTransform.name.StartsWith("d"))
                {
                    childTransform.gameObject.SetActive(!PlayerProfile.HasWorldFlag(roomUI.name + "." + childTransform.name));
                }
                else
                {
                    MaskingShape shapeForChunk = childTransform.GetComponent<MaskingShape>();

                    if (shapeForChunk)
                    {
                        shapeForChunk.graphic.color = Color.white;
                        shapeForChunk.showMaskGraphic = false;
                        // A chunk is shown once visitedMapChunks holds "<room>.<chunk name>".
                        shapeForChunk.gameObject.SetActive(PlayerProfile.Current.visitedMapChunks.Contains(roomUI.name + "." + shapeForChunk.name));
                        
                        
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rounds this transform's world position to whole units and shifts it by (-0.5, +0.5). It then
    /// converts the point into content's local space and rounds again, so the same screen spot
    /// always yields the same integer dictionary key. DestroyMarker's exact match depends on this.
    /// </summary>
    private Vector2 ScreenCenterToAnchoredPositionOnMap()
    {
        Vector3 posAtMapCenter = content.InverseTransformPoint(new Vector2(Mathf.RoundToInt(transform.position.x) - 0.5f, Mathf.RoundToInt(transform.position.y) + 0.5f));
        return new Vector2(Mathf.RoundToInt(posAtMapCenter.x), Mathf.RoundToInt(posAtMapCenter.y));
    }

    /// <summary>
    /// Toggles a marker at the screen centre. An existing marker at the centre, or at x and y
    /// offsets from -6 to +5 of it, is removed; if several match, the last found in loop order
    /// wins. Otherwise a marker of the given type is added, unless 30 are already placed.
    /// </summary>
    private void OnMarkerPressed(int type)
    {
        Vector2 posAtMapCenter = ScreenCenterToAnchoredPositionOnMap();
        
        bool doesNearbyMarkerExist = PlayerProfile.Current.mapMarkers.ContainsKey(posAtMapCenter);
        for (int x = Mathf.RoundToInt(posAtMapCenter.x) - 6; x < Mathf.RoundToInt(posAtMapCenter.x) + 6; x++)
        {
            for (int y = Mathf.RoundToInt(posAtMapCenter.y) - 6; y < Mathf.RoundToInt(posAtMapCenter.y) + 6; y++)
            {
                Vector2 nearbyPos = new Vector2(x, y);
                if (PlayerProfile.Current.mapMarkers.ContainsKey(nearbyPos))
                {
                    doesNearbyMarkerExist = true;
                    posAtMapCenter = nearbyPos;
                }
            }
        }
        
        if (!doesNearbyMarkerExist)
        {
            if (_instancedMarkers.Count < 30)
            {
                PlayerProfile.Current.mapMarkers.Add(posAtMapCenter, type);
                InstantiateMarker(posAtMapCenter, type);
                Audio.AudioManager.PlaySubmit();
            }
            else
            {
                Audio.AudioManager.PlaySubmitFail();
            }
        }
        else
        {
            PlayerProfile.Current.mapMarkers.Remove(posAtMapCenter);
            DestroyMarker(posAtMapCenter);
            Audio.AudioManager.PlaySubmitFail();
        }
    }

    private void InstantiateMarker(Vector2 pos, int type)
    {
        // Type 1 picks marker1Prefab; any other value picks marker2Prefab.
        var rt = Instantiate(type == 1 ? marker1Prefab : marker2Prefab, content).GetComponent<RectTransform>();
        rt.anchoredPosition = pos;
        rt.SetSiblingIndex(markerChildIndex.GetSiblingIndex() + 1);
        _instancedMarkers.Add(rt);
    }

    private void DestroyMarker(Vector2 pos)
    {
        // An exact anchoredPosition match works because keys come from rounded positions.
        RectTransform instantiatedMarker = _instancedMarkers.Find(x => x.anchoredPosition == pos);
        if (instantiatedMarker)
        {
            Destroy(instantiatedMarker.gameObject);
            _instancedMarkers.Remove(instantiatedMarker);
        }
    }


    private void Update()
    {
        // Marker input runs before the scroll-ignore check, so it works right after the map opens.
        if (InputProvider.Skill1.ConsumePressedTrigger())
        {
            OnMarkerPressed(1);
        }
        if (InputProvider.PrimaryAttack.ConsumePressedTrigger())
        {
            OnMarkerPressed(2);
        }

        //handle goal markers
        if (_activeGoalMarks.Count > 0)
        {
            // markerX and markerY are the half-width and half-height of the box, in this
            // transform's local space, outside which a goal icon counts as offscreen; edgeBuffer
            // keeps the arrow that far inside the box.
            float markerX = 192f;
            float markerY = 108f;
            float edgeBuffer = 25;
            for (int i = 0; i < _activeGoalMarks.Count; i++)
            {
                //determine if offscreen
                Vector3 posRelativeToPlayer = transform.InverseTransformPoint(_activeGoalMarks[i].position);
                bool isOffscreen = Mathf.Abs(posRelativeToPlayer.x) > markerX || Mathf.Abs(posRelativeToPlayer.y) > markerY;

                Vector2 dir = _activeGoalMarks[i].position - transform.position;
                
                //update state
                _instancedGoalArrows[i].gameObject.SetActive(isOffscreen);
                if (isOffscreen)
                {
                    // Scales dir by the largest factor that keeps both axes inside the shrunk box;
                    // an axis with zero distance divides to infinity and leaves the other axis to
                    // decide. Example: dir (400, 50) gives factors 167/400 = 0.4175 and 83/50 =
                    // 1.66, so posOnEdge is (167, about 20.9).
                    float fitMarkerX = Mathf.Min((markerX - edgeBuffer) / (Mathf.Abs(dir.x)), (markerY - edgeBuffer) / Mathf.Abs(dir.y));
                    Vector2 posOnEdge = dir * fitMarkerX;

                    _instancedGoalArrows[i].anchoredPosition = posOnEdge;
                    // When x reaches the side limit (allowing 0.01 for rounding) the arrow turns
                    // sideways, -90 for right and 90 for left; otherwise it turns 0 for the top
                    // and 180 for the bottom. The inner icon is counter-rotated so it stays
                    // upright. In the example x is 167, so the arrow turns -90.
                    if (Mathf.Abs(posOnEdge.x) >= markerX-edgeBuffer - 0.01f)
                    {
                        Vector3 rot = new Vector3(0, 0, posOnEdge.x > 0 ? -90 : 90);
                        _instancedGoalArrows[i].localEulerAngles = rot;
                        _instancedGoalArrows[i].GetChild(0).GetChild(0).localEulerAngles = -rot;
                    }
                    else
                    {
                        Vector3 rot = new Vector3(0, 0, posOnEdge.y > 0 ? 0 : 180);
                        _instancedGoalArrows[i].localEulerAngles = rot;
                        _instancedGoalArrows[i].GetChild(0).GetChild(0).localEulerAngles = -rot;
                    }
                }
            }
        }

        if (_shouldIgnoreScrollInput)
        {
            if (InputProvider.Horizontal.ConsumePressedTrigger() || InputProvider.Vertical.ConsumePressedTrigger()) _shouldIgnoreScrollInput = false;
            else return;
        }

        Vector2 inputDir = new Vector2(InputProvider.Horizontal.AnalogValue, InputProvider.Vertical.AnalogValue);

        // Hides the crosshair 0.1 s after the last scroll input.
        if (_timeLastMoved + 0.1f < Time.unscaledTime && crosshair.Showing) crosshair.Hide(1f, 0.5f);

        _regionFieldTimeSinceUpdate += Time.unscaledDeltaTime;
        // The region lookup probes up to five points, so it runs only every 0.15 s of unscaled
        // time.
        if (_regionFieldTimeSinceUpdate > _regionFieldUpdateInterval)
        {
            _regionFieldTimeSinceUpdate = 0;
            UpdateRegionField();
        }
        
        if (inputDir == Vector2.zero)
        {
            // Resetting the timer makes the next scroll start again at base speed.
            _timeMoveBegan = 0;
            return;
        }

        _movedMapAtAll = true;
        
        if (_timeMoveBegan <= 0)
        {
            _timeMoveBegan = Time.unscaledTime;
        }
        _timeLastMoved = Time.unscaledTime;

        if (!crosshair.Showing)
        {
            crosshair.Show(0.2f);
        }
        
        //update map position
        float finalScrollSpeed = _scrollSpeed * scrollTotalModified;
        // The multiplier grows from 1 by 2.5 × scrollAccelModifier per second up to 4.4, and input
        // with squared magnitude below 1 scales speed down. Example with both modifiers at 1 and
        // full stick, 0.5 s in: 80 × 2.25 = 180 units per second; the cap is reached after 1.36 s.
        finalScrollSpeed *= Mathf.Min(1f + (scrollAccelModifier * (Time.unscaledTime - _timeMoveBegan)) * 2.5f, _scrollSpeedMaxMulti);
        finalScrollSpeed *= Mathf.Min(1f, inputDir.sqrMagnitude);
        
        // Content moves against the input so the view pans toward it; unscaled time keeps panning
        // working while game time is stopped.
        content.transform.position = (Vector2)content.transform.position - inputDir * finalScrollSpeed * Time.unscaledDeltaTime;

        //check if new CP should be highlighted
        if(SkillTree.IsUnlocked("CPTeleport")) UpdateSelectedCP();
    }

    /// <summary>
    /// Takes the first non-empty scene ID found at the crosshair, then 8 units above, below, left
    /// and right. With none found, the text is cleared and its group made transparent.
    /// </summary>
    private void UpdateRegionField()
    {
        string sceneID = MapRevealer.GetSelectedSceneID(crosshair.transform.position);
        if (string.IsNullOrEmpty(sceneID))
        {
            sceneID = MapRevealer.GetSelectedSceneID(crosshair.transform.position.PlusY(_regionSearchRadius));
        }
        if (string.IsNullOrEmpty(sceneID))
        {
            sceneID = MapRevealer.GetSelectedSceneID(crosshair.transform.position.PlusY(-_regionSearchRadius));
        }
        if (string.IsNullOrEmpty(sceneID))
        {
            sceneID = MapRevealer.GetSelectedSceneID(crosshair.transform.position.PlusX(-_regionSearchRadius));
        }
        if (string.IsNullOrEmpty(sceneID))
        {
            sceneID = MapRevealer.GetSelectedSceneID(crosshair.transform.position.PlusX(_regionSearchRadius));
        }

        if (string.IsNullOrEmpty(sceneID))
        {
            regionNameField.text = string.Empty;
            regionNameGroup.alpha = 0;
        }
        else
        {
            regionNameField.text = AreaTitleUI.GetRegionDisplayNameOfScene(sceneID);
            regionNameGroup.alpha = 1;
        }
    }

    /// <summary>
    /// Skips checkpoints that are not active in the hierarchy, such as those in hidden rooms, and
    /// returns the one nearest the viewport centre by squared distance, or null when none remain.
    /// </summary>
    private CheckpointUI FindClosestUI()
    {
        return _allCPUIs
            .Where(t => t.gameObject.activeInHierarchy)
            .OrderBy(t => (t.transform.position - viewport.position).sqrMagnitude)
            .FirstOrDefault();
    }

    /// <summary>
    /// A checkpoint is selectable only after the map has been scrolled, within 16 units of the
    /// viewport centre and at least 16 units from the player mark. Squared distances avoid square
    /// roots.
    /// </summary>
    private bool CanSelectCP(CheckpointUI cp)
    {
        if (!cp) return false;
        if (!_movedMapAtAll) return false;
        if ((cp.transform.position - viewport.position).sqrMagnitude > _selectionDetectDistance * _selectionDetectDistance) return false;
        if ((cp.transform.position - playerMark.position).sqrMagnitude < _playerProximityIgnore * _playerProximityIgnore) return false;

        return true; 
    }

    /// <summary>
    /// When nothing is selectable, this hides the indicator and clears the EventSystem selection.
    /// Otherwise it places the indicator when first showing it, and calls Select only when the
    /// closest checkpoint changes, so the same one is not selected again every frame.
    /// </summary>
    private void UpdateSelectedCP()
    {
        CheckpointUI closestCP = FindClosestUI();

        if (!CanSelectCP(closestCP))
        {
            if (SelectionUI.Shown)
            {
                EventSystem.current.SetSelectedGameObject(null);
                SelectionUI.Shown = false;
                _lastClosestCP = null;
                travelTooltip.SetActive(false);
            }
            return;
        }

        if (!SelectionUI.Shown)
        {
            travelTooltip.SetActive(SkillTree.IsUnlocked("CPTeleport"));
            SelectionUI.Shown = true;
            SelectionUI.InitToPosition((RectTransform)closestCP.transform);
        }
        
        if (_lastClosestCP == closestCP) return;

        _lastClosestCP = closestCP;
        closestCP.Select();
    }
}
