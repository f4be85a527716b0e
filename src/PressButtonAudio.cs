/*
 * Asks the shared AudioPlayer instance to play the "PressButton" clip from "Game".
 */
using UnityEngine;

public class PressButtonAudio : MonoBehaviour
{
    #region Ordinary Methods
    public void PlayPressButtonAudio()
    {
        SingletonA<AudioPlayer>.Instance.Play("Game", "PressButton", false);
    }
    #endregion Ordinary Methods
}
