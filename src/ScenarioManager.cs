using UnityEngine;

public class ScenarioManager : MonoBehaviour
{
    [SerializeField] GameObject fakeFjor;

    private Fjor _player;
    /// <summary>
    /// The player is looked up lazily from LevelManager on first use and then cached.
    /// </summary>
    private Fjor Player => _player ?? (_player = LevelManager.Player);

    private bool _active;

    public void EnterScenario()
    {
        // The real player is hidden before the fake is placed, so the two are never both visible.
        _active = true;
        HidePlayer();
        ShowFake();
    }

    public void ExitScenario()
    {
        _active = false;
        HideFake();
        ShowPlayer();
    }

    private void ShowFake()
    {
        fakeFjor.transform.position = Player.Position;
        fakeFjor.SetActive(true);
        fakeFjor.GetComponent<Flippable>().Face(Player.Flippable.FacingDirection);
        fakeFjor.transform.Face(Player.Flippable.FacingDirection);
    }

    private void HideFake()
    {
        fakeFjor.SetActive(false);
    }

    private void HidePlayer()
    {
        Player.Renderer.enabled = false;
    }

    private void ShowPlayer()
    {
        Player.SetPosition(fakeFjor.transform);
        Player.Flippable.Face(fakeFjor.GetComponent<Flippable>().FacingDirection);
        Player.Renderer.enabled = true;
    }
}
