using System;
using UnityEngine;

/// <summary>
/// Entity representing a line of conversation spoken by a character..
/// </summary>
[Serializable()]
public class ConversationLine
{
    /// <summary>
    /// The text that is being spoken.
    /// </summary>
    public string Text;

    /// <summary>
    /// The audio that is being played.
    /// </summary>
    public AudioClip Audio;

    /// <summary>
    /// Whether Diggy is speaking (purely visual).
    /// </summary>
    public bool IsDiggy;

    /// <summary>
    /// The delay the speech.
    /// </summary>
    public float Delay = 0.2f;

    private void Start()
    {
    }

    private void Update()
    {
    }
}
