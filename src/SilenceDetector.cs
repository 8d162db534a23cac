using UnityEngine;

/// <summary>
/// Flags silence once enough consecutive quiet samples build up on this object's audio.
/// </summary>
public class SilenceDetector : MonoBehaviour
{
    [SerializeField]
    public bool silence;

    public float avg;

    public float silenceThreshold = 0.0125f; // a good starting point if the dynamics of the audio are unknown
    private int consecutiveSamples = 0;
    public int consecutiveSamplesLimit = 11025; // 0.25seconds assuming the output sample-rate is 44100Hz (this is a bit high but can be lowered if the average dynamics of the audio are higher)

    //These data values are filled automatically
    public void OnAudioFilterRead(float[] data, int channels)
    {
        // Samples of every channel are interleaved in data, so the count covers all channels
        // together; stereo reaches the limit twice as fast.
        for (int i = 0; i < data.Length; i++)
        {
            // if any returned"amp" value is above the detection threshold, set back to no silence
            if (Mathf.Abs(data[i]) < silenceThreshold)
                consecutiveSamples++;
            else
                consecutiveSamples = 0;
        }

        // The run count carries across buffers, so silence can be declared partway through a later
        // buffer.
        silence = consecutiveSamples > consecutiveSamplesLimit;
    }
}
