/*
 * Holds audio clips and subtitle assets. Because of ExecuteInEditMode, Update also runs in the
 * editor, where it calls SyncSubtitles only while not in play mode.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

[ExecuteInEditMode]
public class AudioTracks : MonoBehaviour
{
    public AudioClip[] Tracks;
    public SubtitlesAudio[] Subtitles;


    public void Update()
    {
        if (Application.isEditor && !Application.isPlaying)
            SyncSubtitles();
    }

    void SyncSubtitles()
    {
    }
}
