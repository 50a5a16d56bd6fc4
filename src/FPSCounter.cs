/*
 * Counts rendered frames and, every 0.4 seconds of real time, writes the rate as "N FPS" into the
 * Text on the same object. The static Enabled property turns both this component and that Text on
 * or off through the singleton instance.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FPSCounter : Singleton<FPSCounter>
{
    private const float fpsMeasurePeriod = 0.4f;
    private int _fpsAccumulator = 0;
    private float _fpsNextPeriod;
    private int _currentFps;
    private const string display = "{0} FPS";

    public static bool Enabled
    {
        get => Instance.enabled; 
        set
        {
            Instance.enabled = value;
            Instance.Text.enabled = value;
        }
    }

    private Text _text;
    private Text Text => _text ?? (_text = GetComponent<Text>());

    void Start()
    {
        _fpsNextPeriod = Time.realtimeSinceStartup + fpsMeasurePeriod;
    }

    void Update()
    {
        _fpsAccumulator++;
        if (Time.realtimeSinceStartup > _fpsNextPeriod)
        {
            // The frame count is scaled from the window to one second and truncated. For example,
            // 24 frames in 0.4 s gives 24 / 0.4 = 60.
            _currentFps = (int)(_fpsAccumulator /fpsMeasurePeriod);
            _fpsAccumulator = 0;
            // Adding the period to the previous deadline, rather than to the current time, keeps
            // the windows on a fixed grid.
            _fpsNextPeriod += fpsMeasurePeriod;
            Text.text = string.Format(display, _currentFps);
        }
    }
}
