/*
 * Shows TimeManager.GlobalTimeSinceStartup in the attached Text each frame, formatted as minutes,
 * seconds and hundredths.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class StopwatchUI : MonoBehaviour
{
    Text _text;

    void Start()
    {
        _text = GetComponent<Text>();
    }

    void Update()
    {
        // The mm format drops whole hours. For example, 3725.5 seconds shows as 02:05,50.
        TimeSpan timePassed = TimeSpan.FromSeconds(TimeManager.GlobalTimeSinceStartup);

        // Format timer: 00:00,00
        string timerString = timePassed.ToString(@"mm\:ss\,ff");
        _text.text = timerString;
    }
}
